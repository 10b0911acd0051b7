/*
 * Gives its chessman extra power once a unit carrying the target tag is found in either graveyard
 * or is seen leaving the battlefield. Activation searches both graveyard stacks; on a match it
 * refreshes power at once and never subscribes, otherwise it waits for LeaveBattlefield events.
 * Nothing in this class sets the flag back to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeelungLovePower : Condition, IModifyPower, IGPEventHandler {
    protected bool isTargetInGraveyard = false;
    protected string targetTagName = "tag_rainy_keelung_lead_actor";
    protected float additionPower = 1;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        ConditionData conditionData = data as ConditionData;
        if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
            additionPower = float.Parse(conditionData.param["additionPower"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_keelung_love_power_title");
    }

    public override string getBattleDescription() {
        DCLocalization dc = DCLocalization.instance;
        // The description uses the fixed key "tag_rainy_keelung_lead_actor", the same value as
        // targetTagName's default.
        string tagWord = string.Format(dc.Get("tag_format"), dc.Get("tag_rainy_keelung_lead_actor"));
        return dc.Get("battleinfo_keelung_love_power_desc").Replace("{tag_rainy_keelung_lead_actor}", tagWord)
            .Replace("{num}", additionPower.ToString());
    }

    public override Condition.Category getCategory() {
        return Condition.Category.ModifyPower;
    }

    public override int getWeight() {
        return 105;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        isTargetInGraveyard = findTargetInGraveyard(gm);

        if (isTargetInGraveyard) {
            _chessman.updatePower();
        } else {
            gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
        }
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        // Unsubscribing runs even when activation found a match and never subscribed.
        gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
        _chessman.updatePower();
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        Chessman c = e.sender as Chessman;
        // The event sender is taken as the leaving chessman; this chessman's own departure does
        // not count, and nothing happens once it has no hp.
        if (c != _chessman && _chessman.hp > 0 && c.hasTag(targetTagName)) {
            isTargetInGraveyard = true;
            _chessman.updatePower();
        }
        yield return null;
    }

    public float updatePower(float oldPower) {
        if (isTargetInGraveyard) {
            return oldPower + additionPower;
        }
        return oldPower;
    }

    private bool findTargetInGraveyard(GamePlayManager gm) {
        // Short-circuits: the dungeon graveyard is searched only when the hero graveyard has no
        // match.
        return findTargetInTransform(gm.heroGraveyardStack.transform) ||
            findTargetInTransform(gm.dungeonGraveyardStack.transform);
    }

    private bool findTargetInTransform(Transform t) {
        // Passing true includes inactive children, so chessmen under disabled objects in the stack
        // are still found.
        Chessman[] chessmans = t.GetComponentsInChildren<Chessman>(true);
        if (chessmans != null) {
            for (int i = 0; i < chessmans.Length; ++i) {
                if (chessmans[i].hasTag(targetTagName)) {
                    return true;
                }
            }
        }

        return false;
    }
}
