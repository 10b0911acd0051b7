/*
 * Randomly adds extra critical value to an attack, using a higher chance when the target's rarity
 * is above its own chessman's. modifyDamageData rolls against percent or percentHigh, and on
 * success raises "critical", sets "hasCritical" and starts a short delayed aura effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrumpKiller : Condition, IModifyDamage {
    private float percent = 25;
    private float percentHigh = 100;
    private float power = 3;

    public override int getWeight() {
        return 103;
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyDamage;
    }

    protected override void initParam(Dictionary<string, string> param) {
        if (param != null) {
            if (param.ContainsKey("power")) {
                power = float.Parse(param["power"]);
            }

            if (param.ContainsKey("percent")) {
                percent = float.Parse(param["percent"]);
            }

            if (param.ContainsKey("percentHigh")) {
                percentHigh = float.Parse(param["percentHigh"]);
            }
        }
    }

    public override string getBattleTitle() {
        string title = DCLocalization.instance.Get("battleinfo_trump_killer_title");
        return title.Replace("{num}", power.ToString());
    }

    public override string getBattleDescription() {
        string desc = DCLocalization.instance.Get("battleinfo_trump_killer_desc");
        return desc.Replace("{percent}", percent.ToString()).Replace("{num}", power.ToString()).Replace("{percentHigh}", percentHigh.ToString());
    }

    public Hashtable modifyDamageData(Hashtable willTakeDamageData) {
        Chessman target = null;
        // A missing or non-Chessman "target" falls back to the normal chance.
        if (willTakeDamageData.Contains("target")) {
            target = willTakeDamageData["target"] as Chessman;
        }
        
        float p;
        if (target != null && target.rarity > _chessman.rarity) {
            p = percentHigh;
        } else {
            p = percent;
        }

        // Success when the chance exceeds the draw: with percent 25, a draw of 10 passes and 30
        // fails; with percentHigh 100, any draw below 100 passes.
        bool ok = p > DCUtility.RandomRange(0, 100);
        if (ok) {
            GamePlayManager gm = GamePlayManager.instance;
            // The effect coroutine runs on GamePlayManager and does not delay the returned data.
            gm.StartCoroutine(showEffect());

            // "critical" must already hold a boxed float; with power 3, a critical of 0 becomes 3.
            float y = (float)willTakeDamageData["critical"];
            willTakeDamageData["critical"] = y + power;
            willTakeDamageData["hasCritical"] = true;
        }

        return willTakeDamageData;
    }

    private IEnumerator showEffect() {
        GamePlayManager gm = GamePlayManager.instance;
        yield return new WaitForSeconds(0.3f);
        GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
    }
}
