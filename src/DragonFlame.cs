/*
 * A Diffusion variant with weight 101, so it outranks a plain Diffusion when ConditionManager
 * picks the last entry of the Diffusion list. It returns -1 for any target carrying its immune tag
 * and leaves the power unchanged for others. Its description inserts the localized tag name
 * through the tag_format pattern.
 */
using System;
using UnityEngine;

public class DragonFlame : Diffusion
{
    #region Local Static Variables
    // Constants

    // Static Readonly

    // Static Variables
    #endregion

    #region Instance Variables
    protected string immuneTagName = "tag_dragon";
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
        return 101;
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dragon_flame_title").Replace("{num}", diffusionPower.ToString());
    }

    public override string getBattleDescription()
    {
        var localization = DCLocalization.instance;
        string tagDescription = string.Format(localization.Get("tag_format"), localization.Get(immuneTagName));
        return localization.Get("battleinfo_dragon_flame_desc").Replace("{num}", diffusionPower.ToString()).Replace("{tag_dragon}", tagDescription);
    }

    public override float updateDiffusionPower(Chessman target, float oldPower)
    {
        if (target.hasTag(immuneTagName))
        {
            return -1f;
        }
        else
        {
            return oldPower;
        }
    }
    #endregion
}
