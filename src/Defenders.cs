/*
 * Disables its chessman's combat unless the chessman stands on a castle whose style is not None,
 * or on a point that holds an enchantment. The check is made live, from the chessman's current
 * point, each time combatDisabled is asked. While active, it listens for the enchantment-change
 * notification and refreshes the addon icon, which is shown only when combat is disabled.
 */
using System.Collections.Generic;
using Quaritix;

public class Defenders : Condition, IDisableCombat
{
    #region Local Static Variables
    // Constants

    // Static Readonly

    // Static Variables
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
        // Weight 103 places it after Intermittent (weight 100) in the shared DisableCombat list,
        // so the two never form one equal-weight run.
        return 103;
    }

    public override Category getCategory()
    {
        return Category.DisableCombat;
    }

    public override List<Condition> mergeSameWeight (List<Condition> conditionWithSameWeight)
    {
        return _mergeByFirst(conditionWithSameWeight);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_defenders_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_defenders_desc");
    }

    public override string getAddonIconName()
    {
        GamePlayManager gm = GamePlayManager.instance;
        if (isInCastleOrEnchantment(gm))
        {
            return null;
        }
        else
        {
            return "state intermittent";
        }
    }

    protected override void _activate()
    {
        NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
    }

    protected override void _deactivate()
    {
        NotificationCenter.DefaultCenter().offNotification("on enchantment change", null, onEnchantmentChange);
    }

    public bool combatDisabled()
    {
        GamePlayManager gm = GamePlayManager.instance;
        return !isInCastleOrEnchantment(gm);
    }

    /// <summary>
    /// Without a GamePlayManager this returns false, so the chessman counts as combat-disabled and
    /// shows the icon.
    /// </summary>
    private bool isInCastleOrEnchantment(GamePlayManager gm)
    {
        if (gm == null)
        {
            return false;
        }

        UnityEngine.Vector3 point = _chessman.point;

        GamePlayCastle castle;
        if (gm.bf.castleController.tryGetCastle(point, out castle))
        {
            if (castle.getStyle() != GamePlayCastle.Style.None)
            {
                return true;
            }
        }

        if (gm.bf.enchantmentController.getEnchantment(point) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refreshes the icon because an enchantment under the chessman may have appeared or gone.
    /// </summary>
    private bool onEnchantmentChange(string notification, object sender, Dictionary<string, object> moreInfo)
    {
        _chessman.updateAddonIcon();
        return true;
    }
    #endregion
}
