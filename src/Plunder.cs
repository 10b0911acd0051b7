/*
 * When its own living chessman enters the battlefield, moves each chest on the field to it and
 * runs the chest controller's pickup flow for each one. The chest list is read once at the start
 * and handled in list order, with each step waited on before the next. A null list skips
 * everything, and an empty list does nothing.
 */
using System.Collections;
using System.Collections.Generic;

public class Plunder : ChessmanComponent, IDidEnterBattlefield
{
    public Plunder()
    {

    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_plunder_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_plunder_desc");
    }

    /// <summary>
    /// Event type, sender and hp are all checked here, so only the owner's own entry with hp above
    /// zero starts the plunder.
    /// </summary>
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var chessman = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && chessman == _chessman && _chessman.hp > 0)
        {
            yield return StartCoroutine(plunderAllChests(_chessman));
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

    private IEnumerator plunderAllChests(Chessman robber)
    {
        GamePlayManager gm = GamePlayManager.instance;

        List<DungeonData.ChestData> chestDataList = gm.bf.chestController.getChestDataOnField();

        if (chestDataList != null)
        {
            // For the hero camp all chests first fly to the robber, then each runs the hero pickup
            // flow; other camps move and resolve one chest at a time.
            if (robber.camp == DCPlayer.Camp.Hero)
            {
                // Each chest's move takes 0.25 seconds and ends before the next begins, so with
                // three chests the moves alone take at least 0.75 seconds.
                for (int i = 0; i < chestDataList.Count; i++)
                {
                    yield return gm.StartCoroutine(gm.bf.chestController.moveChestToChessman(robber, chestDataList[i], 0.25f));
                }
            }

            for (int i = 0; i < chestDataList.Count; i++)
            {
                if (robber.camp == DCPlayer.Camp.Hero)
                {
                    yield return gm.StartCoroutine(gm.bf.chestController.heroGetFlow(chestDataList[i], 0.25f));
                }
                else
                {
                    // For other camps, both the move and the dungeonGetFlow of one chest finish
                    // before the next chest starts.
                    yield return gm.StartCoroutine(gm.bf.chestController.moveChestToChessman(robber, chestDataList[i], 0.25f));
                    yield return gm.StartCoroutine(gm.bf.chestController.dungeonGetFlow(chestDataList[i]));
                }
            }
        }

        yield return null;
    }
}
