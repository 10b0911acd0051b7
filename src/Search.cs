/*
 * When its own living chessman enters the battlefield, plays two ripples and then removes the
 * Stealth conditions found on chessmen of the opposing camp. The opposing camp is taken from the
 * caster's player, and its chessmen are listed under the ImmuneLeaderSkill filter level.
 */
using System.Collections;
using System.Collections.Generic;

public class Search : ChessmanComponent, IDidEnterBattlefield
{
    public Search()
    {

    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_search_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_search_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var chessman = e.sender as Chessman;
        // Event type, sender and hp are all checked here before the removal starts.
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && chessman == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(removeStealth());
        }

        yield return null;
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

    private IEnumerator removeStealth()
    {
        GamePlayManager gm = GamePlayManager.instance;

        UnityEngine.GameObject fx = gm.resourcePool.getNextObject("ripple");
        // Both ripples are placed at the fixed board point (2, 2), each followed by a 0.7 second
        // wait, so removal starts about 1.4 seconds after entry.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new UnityEngine.Vector3(2f, 2f)));
        yield return new UnityEngine.WaitForSeconds(0.7f);


        fx = gm.resourcePool.getNextObject("ripple");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new UnityEngine.Vector3(2f, 2f)));
        yield return new UnityEngine.WaitForSeconds(0.7f);

        List<Chessman> enemyList = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        for (int i = 0; i < enemyList.Count; i++)
        {
            // Stealth is looked for among the conditions exposing IModifyCombatTarget and removed
            // under the ModifyCombatTarget category; other conditions in that list are left alone.
            List<IModifyCombatTarget> mctList = enemyList[i].cm.getConditions<IModifyCombatTarget>();
            if (mctList != null && mctList.Count > 0)
            {
                for (int j = 0; j < mctList.Count; j++)
                {
                    // The as-cast gives null for any entry that is not Stealth, and that entry is
                    // skipped.
                    Stealth stealth = mctList[j] as Stealth;
                    if (stealth != null)
                    {
                        enemyList[i].cm.removeCondition(Condition.Category.ModifyCombatTarget, stealth);
                    }
                }
            }
        }

        yield return null;
    }
}
