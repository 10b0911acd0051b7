/*
 * Starts the hero's turn. It drops chests, saves the battlefield data with the current dungeon
 * data, plays the player phase animation, fires StageStart for the Hero camp, and then draws a
 * hand. Completion comes through callbacks rather than the coroutine: drawChessman calls
 * validateHandChessman, which may redraw and then calls didDrawChessman, and that sets isFinished
 * so update moves to "heroIdle". exit sets shouldExit, which is checked after StageStart.
 */
using UnityEngine;
using System.Collections;
using Quaritix;

public class GPHeroStartState : FSMState<GamePlayManager>
{
    GamePlayManager gm;
    bool isFinished = false;
    bool shouldExit = false;

    public GPHeroStartState ()
    {
    }

    public void enter (GamePlayManager owner)
    {
        isFinished = false;
        shouldExit = false;
        gm = owner;

        gm.holdUI ();
        gm.StartCoroutine ( coFlow() );
    }

    public void update (GamePlayManager owner)
    {
        if (isFinished)
        {
            gm.fsm.changeState("heroIdle");
        }
    }

    public void exit (GamePlayManager owner)
    {
        shouldExit = true;
        gm.releaseUI();
    }

    IEnumerator coFlow()
    {
        var bfData = gm.getBattlefieldData();

        yield return gm.StartCoroutine(gm.bf.chestController.dropChest(gm));

        // Data is saved even when it is null; only the dungeon data assignment is skipped.
        if (bfData != null)
            bfData.dungeonData = gm.dungeonData;

        gm.saveBattlefieldData(bfData);

        yield return gm.StartCoroutine(gm.uiController.playerPhaseAnimation());

        yield return gm.StartCoroutine(coStageStart());
        if (shouldExit)
            yield break;

        gm.hero.drawChessman(gm, validateHandChessman);
        yield return null;
    }

    IEnumerator coStageStart()
    {
        var stageStartData = gm.eventCenter.defaultData(ChessmanComponent.Type.StageStart);
        stageStartData["camp"] = DCPlayer.Camp.Hero;
        yield return gm.StartCoroutine (
            gm.eventCenter.startEvent(ChessmanComponent.Type.StageStart, gm, stageStartData)
        );
    }

    /// <summary>
    /// A hand with two or fewer chessmen is accepted as is. Otherwise only slots 0 and 1 are
    /// checked, and the whole hand is redrawn only when every occupied one of those slots is
    /// unplayable. For example, a hand of four with both front slots unplayable is redrawn, but if
    /// slot 1 is playable the hand is accepted.
    /// </summary>
    void validateHandChessman()
    {
        int handChessmanCount = 0;
        for (int i = 0, len = gm.hero.hand.Count; i != len; i++)
        {
            if (gm.hero.hand[i] != null)
            {
                handChessmanCount++;
            }
        }
        if (handChessmanCount <= 2)
        {
            didDrawChessman();
            return;
        }
        int cannotPlayCount = 0;
        handChessmanCount = 0;
        for (int i = 0; i < 2; i++)
        {
            var handChessman = gm.hero.hand[i];
            if (handChessman != null)
            {
                handChessmanCount++;
                if (!canPlayChessman(handChessman))
                {
                    cannotPlayCount++;
                }
            }
        }
        if (handChessmanCount != cannotPlayCount)
        {
            didDrawChessman();
            return;
        }
        gm.hero.redrawFullChessman(gm, didDrawChessman, false);
    }

    /// <summary>
    /// A chessman is playable when any of its IChessmanAction components can play; one with no
    /// actions counts as unplayable.
    /// </summary>
    bool canPlayChessman(Chessman c)
    {
        var actions = c.getComponents<IChessmanAction>();
        if (actions.Count > 0)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i].canPlay())
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }

    void didDrawChessman ()
    {
        // Clears the UI selection before the state hands over to idle.
        UICamera.selectedObject = null;
        isFinished = true;
    }
}
