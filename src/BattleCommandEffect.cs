/*
 * Lowers a chessman's morale keep score by a configurable amount without pushing it below a floor,
 * shows both numbers in its localized title and description, and cannot be dispelled.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleCommandEffect : AuraCondition, IModifyMorale {
    private float amount = 2f;
    private float min = 1;

    protected override void initParam(Dictionary<string, string> param) {
        if (param != null) {
            if (param.ContainsKey("amount")) {
                amount = float.Parse(param["amount"]);
            }

            if (param.ContainsKey("min")) {
                min = float.Parse(param["min"]);
            }
        }
    }

    public override int getWeight() {
        return 100;
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyMorale;
    }

    public override bool canBeDispelled() {
        return false;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_battlecommand_aura_effect_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_battlecommand_aura_effect_desc").Replace("{num}", amount.ToString()).Replace("{min}", min.ToString());
    }
    
    /// <summary>
    /// Scores already at or below min pass through unchanged; otherwise the result is clamped to
    /// the range min to score. With amount 2 and min 1: score 5 gives 3, score 2 gives 1 rather
    /// than 0, and score 0.5 stays 0.5. originalScore is not used.
    /// </summary>
    public float modifyKeepScore(float originalScore, float score) {
        if (score <= min) {
            return score;
        }

        return Mathf.Clamp(score - amount, min, score);
    }
}
