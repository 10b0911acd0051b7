/*
 * Summon condition that allows a summon only when the given chessman, or the given chessman data,
 * carries a configured tag. The tag defaults to "tag_sea" and is replaced by the "tag" parameter
 * when the condition is added to a container. The battle description wraps the localized tag name
 * in the tag_format string and uses player or enemy wording by the owner's camp.
 */
using System;

public class CanSummonByTag : Condition, ICanSummon
{
    string tagName = "tag_sea";

    public override void onAddToContainer(IComponentContainer componentContainer, object data, IAddonSender sender)
    {
        base.onAddToContainer(componentContainer, data, sender);

        if (_conditionData.param != null)
        {
            if (_conditionData.param.ContainsKey("tag"))
            {
                // A present "tag" key replaces the default whatever its value.
                tagName = _conditionData.param["tag"];
            }
        }
    }

    #region override
    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        string format = loc.Get("tag_format");
        string tag = string.Format(format, loc.Get(tagName));
        if (_componentContainer.camp == DCPlayer.Camp.Hero)
        {
            return loc.Get("battleinfo_can_summon_by_tag_player").Replace("{tag}", tag);
        }

        return loc.Get("battleinfo_can_summon_by_tag_enemy").Replace("{tag}", tag);
    }

    public override Category getCategory()
    {
        return Condition.Category.CanSummon;
    }

    /// <summary>
    /// Returns 101, one more than the weight Obstruction returns.
    /// </summary>
    public override int getWeight()
    {
        return 101;
    }

    public bool canSummonOnTerrain(Chessman target)
    {
        if (target == null)
        {
            return false;
        }

        return target.hasTag(tagName);
    }

    /// <summary>
    /// A null tag array never matches; otherwise Array.IndexOf does an exact string match against
    /// tagName.
    /// </summary>
    public bool canSummonOnTerrain(ChessmanData data, DCPlayer.Camp camp)
    {
        if (data.tag == null)
        {
            return false;
        }
        return Array.IndexOf(data.tag, tagName) >= 0;
    }
    #endregion override
}
