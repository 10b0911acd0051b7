/*
 * Lets the hero summon twice. After the leader pays SP, red aura effects play on the caster and on
 * each filled hand slot, and then gm.hero.canDualSummon is set. canDoAction requires at least one
 * of the first two hand slots to hold a piece. The whole map is both the valid area and the
 * highlighted area, so the chosen point makes no difference.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpDualSummon : ComponentImplement {
    /// <summary>
    /// This default is overridden by "actionSP" in init.
    /// </summary>
    private int costSP = 6;

    public ImpDualSummon() : base() {
    }

    #region implements
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("actionSP"))
                costSP = int.Parse(param["actionSP"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_dual_summon_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_dual_summon_desc");
    }

    public override string descriptionForCannotPlayDialog() {
        return DCLocalization.instance.Get("bf_need_chesspieces_in_hand");
    }

    public override string getIconSpriteName() {
        return "action dual summon";
    }

    public override int getActionSP() {
        return costSP;
    }

    public override bool canDoAction() {
        GamePlayManager gm = GamePlayManager.instance;
        int i = 0;
        // Only slots 0 and 1 of the hero's hand are checked, and it is the hero's hand even when
        // the caster belongs to another camp. One filled slot is enough.
        if (gm.hero.hand[0] != null)
            i++;
        if (gm.hero.hand[1] != null)
            i++;
        return i > 0;
    }

    public override List<Vector3> getValidPoints() {
        return GamePlayManager.instance.bf.unitController.getFullMapPoints();
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        return this.getValidPoints();
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
            _chessman.sp -= cost;
        }

        GameObject fx = gm.resourcePool.getNextObject("magic aura c red");
        // All three effects use the same pooled prefab, and the caster's appears 0.5 s before the
        // hand slots' effects.
        fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));

        yield return new WaitForSeconds(0.5f);

        if (gm.hero.hand[0] != null) {
            Vector3 pos = gm.bf.getLocalPositionByChessman(gm.hero.hand[0]);
            GameObject fx1 = gm.resourcePool.getNextObject("magic aura c red");
            fx1.placeIn(gm.bf.effectFolder, pos);
        }
        if (gm.hero.hand[1] != null) {
            Vector3 pos = gm.bf.getLocalPositionByChessman(gm.hero.hand[1]);
            GameObject fx1 = gm.resourcePool.getNextObject("magic aura c red");
            fx1.placeIn(gm.bf.effectFolder, pos);
        }

        yield return new WaitForSeconds(1.5f);

        // The flag is set only after the 2 s of effects, so nothing changes if the coroutine is
        // stopped earlier.
        gm.hero.canDualSummon = true;
    }
    #endregion
}
