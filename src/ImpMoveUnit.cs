/*
 * Implements a two-step action: first select a unit of the caster's own camp, then an empty point
 * to move it to. getSelectablePoints lists the movable units, filtered by ImmuneLeaderSkill for a
 * Dungeon caster. getValidPoints lists empty cells, and canDoAction needs both lists to be
 * non-empty. The selected point is read back from the action, which must be a
 * SelectThenActionOnPoint, both for the preview area and for the move itself. The move plays an
 * aura, then flies the unit to the destination and updates the board.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class ImpMoveUnit : SelectActionImplement
{
    /// <summary>
    /// Subtracted only from a Leader and only when positive; set by actionSP when that parameter is
    /// given.
    /// </summary>
    private int costSP = 1;
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null && param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_move_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_move_desc");
    }

    public override string getIconSpriteName()
    {
        return "action shuffle";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Vector3> emptyPoints = getValidPoints();
        // With no empty cell there is no destination, so the action is unavailable whatever units
        // exist.
        if (emptyPoints == null || emptyPoints.Count == 0) { return false; }
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
        }
        else
        {
            return gm.bf.unitController.getChessmanList(_chessman.camp).Count > 0;
        }
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        return gm.bf.unitController.getEmptyPoints();
    }

    public override List<Vector3> getSelectablePoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> chessmanList = null;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            chessmanList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            chessmanList = gm.bf.unitController.getChessmanList(_chessman.camp);
        }
        return gm.bf.unitController.pointListFromChessmanList(chessmanList);
    }

    /// <summary>
    /// Previews what the selected unit could hit from the destination: the union of the action
    /// areas of all its IUnitCombat components, evaluated at fromPoint. The list is empty when the
    /// unit has none.
    /// </summary>
    override public List<Vector3> getActionArea(Vector3 fromPoint)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Vector3 selectedPoint = (_action as SelectThenActionOnPoint).getSelectedPoint();
        List<Vector3> points = new List<Vector3>();

        Chessman chessman = gm.bf.unitController.getChessman(selectedPoint);
        List<IUnitCombat> combats = chessman.getComponents<IUnitCombat>();

        if (combats != null)
        {
            for (int i = 0, count = combats.Count; i < count; i++)
            {
                points.AddRange(combats[i].getActionArea(fromPoint));
            }
        }

        return points;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    override public IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;

        int sp = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) { _chessman.sp -= sp; }

        Vector3 selectedPoint = (_action as SelectThenActionOnPoint).getSelectedPoint();
        Chessman target = gm.bf.unitController.getChessman(selectedPoint);

        yield return gm.StartCoroutine(movingUnit(gm, target, placeOn));
    }

    private IEnumerator movingUnit(GamePlayManager gm, Chessman target, Vector3 to)
    {
        GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
        fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(target));
        // After the 2-second aura the state is rechecked, because the unit may have died or the
        // destination may have become occupied. In either case the move is abandoned.
        yield return new WaitForSeconds(2);
        if (target.hp <= 0) { yield break; }
        Chessman c = null;
        bool hasTarget = gm.bf.unitController.tryGetChessman(to, out c);
        if (hasTarget) { yield break; }


        // attackingDepth and resetDepth bracket the flight, so the unit's depth changes only while
        // it moves.
        target.attackingDepth();
        Vector3 targetPosition = gm.bf.pointToLocalPosition(to);
        float radius = Vector3.Distance(target.gameObject.transform.localPosition, targetPosition); 
        // Flight duration is derived from the distance using the Hero camp setting, whatever the
        // caster's camp.
        float duration = gm.uiController.handChessmanPlayDuration(radius, DCPlayer.Camp.Hero);

        TweenPosition tweenPos = DCTweenPosition.Begin(target.gameObject, duration, targetPosition);
        tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
        TweenScale tweenSca = DCTweenScale.Begin(target.gameObject, duration, Vector3.one * 1.5f);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

        yield return new WaitForSeconds(duration);

        fx = gm.resourcePool.getNextObject("drop");
        fx.placeIn(gm.bf.effectFolder, targetPosition);

        target.resetDepth();
        // Board state changes only after the tween ends: moveChessman relocates the unit and
        // postUnitPositionChange follows it.
        gm.bf.unitController.moveChessman(target, to);
        gm.bf.unitController.postUnitPositionChange();
    }
}
