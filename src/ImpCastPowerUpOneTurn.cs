/*
 * Buffs one chosen piece for a turn. The leader pays SP, the inherited power-up animation runs,
 * and then the piece gets a PowerUpOneTurn condition that carries additionPower. Cost, targeting
 * and additionPower come from the ImpPowerUp base, and this class overrides only the texts, the
 * icon and the confirm step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ImpCastPowerUpOneTurn : ImpPowerUp {

    public ImpCastPowerUpOneTurn() : base() {
    }

    #region implements
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_cast_power_up_oneturn_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_cast_power_up_oneturn_desc").Replace("{num}", additionPower.ToString());
    }

    public override string getIconSpriteName() {
        return "action cast power up one turn";
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
            _chessman.sp -= cost;
        }

        Chessman target = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
        if (isChessmanGot == true) {
            // yield waits on the animation coroutine, so the condition is added only after it
            // finishes.
            yield return gm.StartCoroutine(powerUpAnimation(gm, target));

            ConditionData powerUpOneTurnData = new ConditionData();
            powerUpOneTurnData.name = "PowerUpOneTurn";
            powerUpOneTurnData.param = new Dictionary<string, string>();
            // Add cannot hit a duplicate key here because the dictionary was created on the line
            // above.
            powerUpOneTurnData.param.Add("additionPower", additionPower.ToString());

            target.cm.addCondition(powerUpOneTurnData, _chessman);
        }
        else {
            // With no piece at the point, only an error is logged, and SP has already been spent.
            Debug.LogError("[ImpCastPowerUpOneTurn] Cannot find any chessman on " + placeOn.ToString());
            yield return null;
        }
    }

    #endregion
}
