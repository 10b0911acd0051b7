/*
 * This WaterBless variant supplies no condition. Instead it supplies a "Detonation" component
 * whose power is the inherited amount, and its description nests the detonation title filled with
 * that amount.
 */
using System.Collections.Generic;

public class FireBless : WaterBless {
    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_fire_bless_title");
    }

    public override string getBattleDescription()
    {
        var l = DCLocalization.instance;
        var detonationText = l.Get("battleinfo_detonation_title").Replace("{num}", this.amount.ToString());
        return l.Get("battleinfo_fire_bless_desc").Replace("{detonation}", detonationText);
    }

    protected override ConditionData getAddonCondition()
    {
        return null;
    }

    protected override ChessmanComponentData getAddonComponent()
    {
        var data = new ChessmanComponentData();
        // The added component is typed DidDie, unlike the DidEnterBattlefield components around
        // it.
        data.type = ChessmanComponent.Type.DidDie;
        data.name = "Detonation";
        data.param = new Dictionary<string, string>();
        data.param["power"] = this.amount.ToString();
        return data;
    }

}
