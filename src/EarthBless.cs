/*
 * This WaterBless variant supplies a "Defense" condition whose reduceAmount is the inherited
 * amount, and no addon component. Its description nests the defense title, filled with that same
 * amount.
 */
using System.Collections.Generic;

public class EarthBless : WaterBless {
    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_earth_bless_title");
    }

    public override string getBattleDescription()
    {
        var l = DCLocalization.instance;
        var defenseText = l.Get("battleinfo_defense_title").Replace("{num}", this.amount.ToString());
        return l.Get("battleinfo_earth_bless_desc").Replace("{defense}", defenseText);
    }

    protected override ConditionData getAddonCondition()
    {
        var data = new ConditionData();
        data.name = "Defense";
        data.param = new Dictionary<string, string>();
        data.param["reduceAmount"] = this.amount.ToString();
        return data;
    }

    /// <summary>
    /// Returning null means this variant adds no component, only the condition.
    /// </summary>
    protected override ChessmanComponentData getAddonComponent()
    {
        return null;
    }
}
