/*
 * Grants a flat power bonus to its chessman whenever any unit left on the battlefield after
 * zero-hp units are filtered out carries a configured tag. It builds on ExtraPower, which supplies
 * additionPower and its parsing, and adds only the tag test. On activation it subscribes to units
 * entering and leaving the battlefield and to the unit position change notification. Each trigger
 * reruns checkUnits and then asks the chessman to update its power, which reads the flag through
 * updatePower.
 */
using System.Collections;
using System.Collections.Generic;

public class ArchenemyPower : ExtraPower, IGPEventHandler {
    protected bool targetTagExist = false;
    protected string targetTagName = "tag";

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        // Without a "tag" param the placeholder name "tag" stays in use as the tag to look for.
        if (_conditionData.param != null && _conditionData.param.ContainsKey("tag")) {
            targetTagName = _conditionData.param["tag"];
        }
    }

    public override string getBattleTitle() {
        return null;
    }

    public override string getBattleDescription() {
        return null;
    }

    public override int getWeight() {
        return 110;
    }

    public override float updatePower(float oldPower) {
        if (targetTagExist) {
            return oldPower + additionPower;
        }
        return oldPower;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;

        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
        gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, this.onUnitPositionChange);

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

    public bool shouldExecuteEvent(GPEvent e) {
        return true;
    }

    public IEnumerator onReceiveEvent(GPEvent e) {
        // Events are ignored once the owner has no hp left; the position notification handler has
        // no such check.
        if (_chessman.hp > 0) {
            checkUnits();
            _chessman.updatePower();
        }
        yield return null;
    }

    public bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
        checkUnits();
        _chessman.updatePower();
        return true;
    }

    private void checkUnits() {
        GamePlayManager gm = GamePlayManager.instance;

        // Reset first so that the early return on a null list leaves the bonus off.
        targetTagExist = false;
        List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        chessmanList = gm.bf.unitController.filterZeroHp(chessmanList);
        if (chessmanList == null) {
            return;
        }

        // The loop does not stop at the first match; the result is the same, since the flag only
        // goes from false to true here.
        for (int i = 0; i < chessmanList.Count; ++i) {
            if (chessmanList[i].hasTag(targetTagName)) {
                targetTagExist = true;
            }
        }
    }
}
