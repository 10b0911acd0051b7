/*
 * Marks one chosen piece with a Taunt condition after a taunt icon flies to it from the caster.
 * onConfirmPoint charges SP and then waits on castAnimation. castAnimation looks up the target,
 * builds a temporary UI sprite, tweens its position and scale, destroys it, and only then adds the
 * condition. Availability and target points use the same camp-dependent filter as the confirm
 * lookup.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpCastTaunt : ComponentImplement {
    /// <summary>
    /// With the default of -1 the cost check in onConfirmPoint never deducts anything, so the taunt
    /// is free unless "actionSP" gives a positive value.
    /// </summary>
    private int costSP = -1;

    public ImpCastTaunt() : base() {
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
        return DCLocalization.instance.Get("battleinfo_cast_taunt_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_cast_taunt_desc");
    }

    public override string getIconSpriteName() {
        return "action cast taunt";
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

        int sp = getActionSP();
        // Only a leader with a positive cost pays; for example, actionSP 2 takes a leader from 5
        // SP to 3.
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(castAnimation(gm, placeOn));
    }

    private IEnumerator castAnimation(GamePlayManager gm, Vector3 placeOn) {
        Chessman targetChessman = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular);
        // Returning before the sprite is built leaves nothing on the board, but the caller has
        // already taken the SP.
        if (isChessmanGot == false) {
            Debug.LogError("[ImpCastTaount][castAnimation] Cannot find target chessman on point " + placeOn);
            yield break;
        }

        GameObject flying = new GameObject();
        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        // The end point is the cell's local position shifted by 32 on both axes.
        Vector3 toPos = gm.bf.pointToLocalPosition(placeOn) + new Vector3(32, 32);
        // Flight time scales with distance through the helper used for playing hand pieces, always
        // with the Hero camp, and is then cut to 70%.
        float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
        flying.transform.parent = gm.bf.effectFolder;
        flying.transform.localScale = Vector3.one;
        flying.transform.localPosition = fromPos;
        // The sprite is added at runtime from the component atlas and drawn at depth 54 at native
        // pixel size before the tweens start.
        var tauntSprite = flying.AddComponent<UISprite>();
        tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
        tauntSprite.spriteName = "state taunt";
        tauntSprite.depth = 54;
        tauntSprite.MakePixelPerfect();
        DCTweenPosition.Begin(flying, duration, toPos);
        // The scale grows to twice its size over the same duration as the move, shaped by the
        // shared play curve.
        var tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2f);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
        // Waiting the full duration lets both tweens finish before the object is destroyed;
        // destroying it earlier would cut the flight short.
        yield return new WaitForSeconds(duration);

        Object.Destroy(flying);

        ConditionData tauntData = new ConditionData();
        tauntData.name = "Taunt";
        // Taunt needs no parameters, so param is left unset on this ConditionData.
        targetChessman.cm.addCondition(tauntData, _chessman);
    }
    #endregion
}
