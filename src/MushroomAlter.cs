/*
 * When its own living chessman enters the battlefield, takes the living, non-elite enemies near it
 * as candidates and keeps at most amount of them at random. It then creates altered chessmen from
 * alterId in one batch for the opposing camp and plays an aura at the caster. After that it runs
 * Alter.alterOne for each kept target and posts the position change. The title and description
 * keys, amount and alterId can all be replaced through component parameters.
 */
using System.Collections;
using System.Collections.Generic;

public class MushroomAlter : ChessmanComponent, IDidEnterBattlefield
{
    private string battleTitleKey = "battleinfo_mushroom_alter_title";
    private string battleDescKey = "battleinfo_mushroom_alter_desc";

    protected int amount = 2;
    protected string alterId = "51";

    public MushroomAlter()
    {
    }

    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("battleTitleKey"))
            {
                battleTitleKey = param["battleTitleKey"];
            }
            if (param.ContainsKey("battleDescKey"))
            {
                battleDescKey = param["battleDescKey"];
            }
            if (param.ContainsKey("amount"))
            {
                // int.Parse throws on text that is not a whole number.
                amount = int.Parse(param["amount"]);
            }
            if (param.ContainsKey("alterId"))
            {
                alterId = param["alterId"];
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get(battleTitleKey).Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get(battleDescKey).Replace("{num}", amount.ToString());
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        var chessman = e.sender as Chessman;
        // Fires only for the event sent by this component's own chessman while its hp is above
        // zero.
        return chessman == _chessman && _chessman.hp > 0;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman chessman = _chessman;

        List<Chessman> targets = getTargets(gm, chessman);
        // A null candidate list ends the effect with no animation.
        if (targets == null)
        {
            yield break;
        }

        // Removes random candidates until at most amount remain; with five candidates and amount
        // 2, three random removals happen. With amount 0 the list empties, and the next check ends
        // the effect.
        while (targets.Count > amount)
        {
            targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
        }

        if (targets.Count == 0)
        {
            yield break;
        }

        // The altered chessmen are created for the camp opposing the caster's player, and
        // alteredChessmanList is read by the same index as targets below.
        DCPlayer.Camp enemyCamp = gm.getPlayer(chessman.camp).againstCamp;
        List<Chessman> alteredChessmanList = Alter.createAlteredChessman(gm, targets, alterId, enemyCamp);

        UnityEngine.GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));

        yield return new UnityEngine.WaitForSeconds(0.7f);

        int lastIndex = targets.Count - 1;
        // Every target except the last is started without waiting; the last is waited on, and only
        // then is the unit controller told that positions changed.
        for (int i = 0; i < targets.Count - 1; ++i)
        {
            Chessman c = targets[i];
            UnityEngine.Vector3 targetPosition = gm.bf.pointToLocalPosition(c.point);
            StartCoroutine(Alter.alterOne(gm, c, c.point, targetPosition, alteredChessmanList[i]));
        }

        Chessman targetToMove = targets[lastIndex];
        UnityEngine.Vector3 targetMovePosition = gm.bf.pointToLocalPosition(targetToMove.point);

        yield return StartCoroutine(Alter.alterOne(gm, targetToMove, targetToMove.point, targetMovePosition, alteredChessmanList[lastIndex]));

        gm.bf.unitController.postUnitPositionChange();
    }

    private List<Chessman> getTargets(GamePlayManager gm, Chessman chessman)
    {
        // The null check below comes after filterZeroHp, so it covers that call's result.
        List<Chessman> toTargets = gm.bf.unitController.getNearEnemies(chessman.camp, chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        toTargets = gm.bf.unitController.filterZeroHp(toTargets);

        if (toTargets == null)
        {
            return null;
        }

        // Walks backwards so that RemoveAt does not skip the element that slides into the removed
        // slot.
        for (int i = toTargets.Count - 1; i >= 0; --i)
        {
            if (toTargets[i].cm.isElite())
            {
                toTargets.RemoveAt(i);
            }
        }

        return toTargets;
    }
}
