/*
 * A Diffusion-category condition that carries a diffusion power, 1 by default, optionally read
 * from the "diffusionPower" param when the condition is added to a chessman. ConditionManager uses
 * the last, highest-weight Diffusion condition for both its getDiffusionPower and
 * updateDiffusionPower queries.
 */
using System;
using UnityEngine;

public class Diffusion : Condition, IDiffusion
{
    #region Local Static Variables
    // Constants

    // Static Readonly

    // Static Variables
    #endregion

    #region Instance Variables
    protected float diffusionPower = 1f;
    #endregion

    #region Properties
    #endregion

    #region Local Static Methods
    #endregion

    #region Static Methods
    #endregion

    #region Methods
    public override int getWeight ()
    {
        return 100;
    }

    public override Category getCategory()
    {
        return Category.Diffusion;
    }

    public override string getAddonIconName ()
    {
        return null;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_diffusion_title").Replace("{num}", diffusionPower.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_diffusion_desc").Replace("{num}", diffusionPower.ToString());
    }

    public float getDiffusionPower()
    {
        return diffusionPower;
    }

    /// <summary>
    /// This base version returns oldPower unchanged for every target; subclasses override it to
    /// adjust the power per target.
    /// </summary>
    public virtual float updateDiffusionPower(Chessman target, float oldPower)
    {
        return oldPower;
    }

    public override void onAddToChessman(Chessman chessman, System.Object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);

        if (_conditionData.param != null && _conditionData.param.ContainsKey("diffusionPower"))
        {
            // float.Parse uses the current culture and throws FormatException on a non-numeric
            // value.
            diffusionPower = float.Parse(_conditionData.param["diffusionPower"]);
        }
    }
    #endregion
}
