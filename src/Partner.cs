/*
 * Adds extra power to its chessman while a nearby unit, after zero-hp units are filtered out,
 * carries a configured tag, optionally counting only allies of its own camp. It reuses ExtraPower
 * for parsing additionPower and for refreshing power on activation and deactivation. Entering and
 * leaving battlefield events and the unit position change notification each rerun checkUnits and
 * then refresh power, which reads the flag through updatePower.
 */
using System.Collections;
using System.Collections.Generic;

public class Partner : ExtraPower, IGPEventHandler {
    protected bool targetTagExist;
    protected bool limitCamp = false;
    protected string targetTagName = "tag_may_jasmine_cocoa";
    protected string descType = "1";

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_partner_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization dc = DCLocalization.instance;
        // The tag name is itself localized and then fills slot {0} of the "tag_format" pattern
        // through string.Format.
        string tagWord = string.Format(dc.Get("tag_format"), dc.Get(targetTagName));

        string desc;
        if (limitCamp) {
            // Key example: limitCamp true with descType "2" reads
            // "battleinfo_partner_camp_desc_2".
            desc = dc.Get("battleinfo_partner_camp_desc_" + descType);
        } else {
            desc = dc.Get("battleinfo_partner_desc_" + descType);
        }
        return desc.Replace("{num}", additionPower.ToString()).Replace("{tag}", tagWord);
    }

    public override int getWeight() {
        return 106;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);

        if (_conditionData.param != null) {
            if (_conditionData.param.ContainsKey("tag")) {
                targetTagName = _conditionData.param["tag"];
            }

            if (_conditionData.param.ContainsKey("descType")) {
                descType = _conditionData.param["descType"];
            }

            if (_conditionData.param.ContainsKey("limitCamp")) {
                // limitCamp switches checkUnits from getNearChessman to getNearAllies for this
                // chessman's camp.
                limitCamp = bool.Parse(_conditionData.param["limitCamp"]);
            }
        }
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;

        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, this.onUnitPositionChange);

        // The flag is set before base._activate so the power refresh there sees it.
        checkUnits();
        base._activate();
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;

        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on unit position change", this.onUnitPositionChange);

        base._deactivate();
    }

    public override float updatePower(float oldPower) {
        if (targetTagExist) {
            return oldPower + additionPower;
        }
        return oldPower;
    }

    public bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
        // This handler has no hp check, unlike onReceiveEvent; its true return value goes back to
        // the notification center.
        checkUnits();
        _chessman.updatePower();
        return true;
    }

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        if (_chessman.hp > 0) {
            checkUnits();
            _chessman.updatePower();
        }
        yield return null;
    }

    private void checkUnits() {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> checkUnits;
        if (limitCamp) {
            checkUnits = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        } else {
            checkUnits = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        // Units go through filterZeroHp before the tag test; a null list or no tagged unit leaves
        // the flag false.
        checkUnits = gm.bf.unitController.filterZeroHp(checkUnits);
        
        if (checkUnits != null) {
            for (int i = 0; i < checkUnits.Count; ++i) {
                // Returns at the first tagged unit; the false assignment below runs only when none
                // matched.
                if (checkUnits[i].hasTag(targetTagName)) {
                    targetTagExist = true;
                    return;
                }
            }
        }
        targetTagExist = false;
    }
}
