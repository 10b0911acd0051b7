/*
 * Boosts one chosen piece. A beam effect plays on its cell, and after half a second the piece gets
 * a FirstAttack condition and gains power hp, shown by a floating heal number. Availability, valid
 * points and the confirm lookup share the camp-dependent filter. A final half-second pause follows
 * whether or not a piece was found.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpEncourage : ComponentImplement {
    /// <summary>
    /// The defaults are 3 SP and 1 hp, and init overrides them from "actionSP" and "power".
    /// </summary>
    private int costSP = 3;
    private float power = 1f;

    public ImpEncourage() : base() {
    }

    #region implements
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("actionSP"))
                costSP = int.Parse(param["actionSP"]);
            if (param.ContainsKey("power"))
                power = float.Parse(param["power"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_encourage_title");
    }

    public override string getBattleDescription() {
        // {num} shows the heal amount, so power 2 appears as "2".
        return DCLocalization.instance.Get("battleinfo_encourage_desc").Replace("{num}", power.ToString());
    }

    public override string getIconSpriteName() {
        return "action encourage";
    }

    public override int getActionSP() {
        return costSP;
    }

    public override bool canDoAction() {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
        else
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
    }

    public override List<Vector3> getValidPoints() {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.Regular);
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        List<Vector3> result = new List<Vector3>();
        result.Add(fromPoint);
        return result;
    }

    public override string descriptionForCannotPlayDialog() {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        // Leaders pay only a positive cost. SP is spent before the target lookup, so it is taken
        // even when the cell is empty.
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
            _chessman.sp -= cost;
        }

        GameObject fx = gm.resourcePool.getNextObject("beam");
        // The beam plays on the cell at once, before the 0.5 s wait and the lookup.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(placeOn));

        yield return new WaitForSeconds(0.5f);

        Chessman target = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
        if (isChessmanGot == true) {
            // 先攻
            ConditionData firstAttack = new ConditionData();
            // FirstAttack takes no parameters, so only the name is set.
            firstAttack.name = "FirstAttack";
            target.cm.addCondition(firstAttack, _chessman);
            // 回復
            target.hp += power;
            // The Heal-style number is placed on the target's cell and shows power, for example 1
            // with the default, rather than the hp reached.
            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
            number.transform.localPosition = gm.bf.pointToLocalPosition(target.point);
            number.label.text = string.Format("{0}", power);
            number.jump();
        }

        yield return new WaitForSeconds(0.5f);
    }
    #endregion
}
