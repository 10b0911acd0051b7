/*
 * Forces its chessman's morale keep score to 0 whatever the input, cannot be dispelled, and can
 * hide its title and description through the showDescription param.
 */
using System.Collections.Generic;

public class NoMorale : Condition, IModifyMorale {
    private bool showDescription = true;

    public override int getWeight() {
        return 500;
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyMorale;
    }

    public override bool canBeDispelled() {
        return false;
    }

    public override string getBattleTitle() {
        if (showDescription) {
            return DCLocalization.instance.Get("battleinfo_no_morale_title");
        }
        // With showDescription false both title and description are null.
        return null;
    }

    public override string getBattleDescription() {
        if (showDescription) {
            return DCLocalization.instance.Get("battleinfo_no_morale_desc");
        }
        return null;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);

        if (_conditionData.param != null && _conditionData.param.ContainsKey("showDescription")) {
            // The param must be "true" or "false" in any letter case; bool.Parse throws otherwise.
            showDescription = bool.Parse(_conditionData.param["showDescription"]);
        }
    }

    public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
        return _mergeByFirst(conditionWithSameWeight);
    }

    public float modifyKeepScore(float originalScore, float score) {
        // Both inputs are ignored: a score of 7 or of 0.5 gives 0 alike.
        return 0;
    }
}
