/*
 * Runs the dungeon side's turn. It plays the enemy phase animation, fires StageStart for the
 * Dungeon camp, draws for the dungeon, plays the first hand chessman through a strategy along with
 * the hero's skill decisions, and then pauses for 0.7s. When it finishes it sets isFinished, and
 * update clears the flag before calling endTurn, so each completion ends the turn once. exit sets
 * shouldExit, which stops the play steps early and keeps isFinished from being set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class GPDungeonStartState : FSMState<GamePlayManager>
{
    GamePlayManager gm;
    bool isFinished = false;
    bool shouldExit = false;

    public GPDungeonStartState ()
    {
    }

    public void enter (GamePlayManager owner)
    {
        isFinished = false;
        shouldExit = false;
        gm = owner;

        gm.holdUI();
        gm.StartCoroutine ( coFlow() );
    }

    public void update (GamePlayManager owner)
    {
        if (isFinished)
        {
            isFinished = false;
            gm.endTurn();
        }
    }

    public void exit (GamePlayManager owner)
    {
        shouldExit = true;
        gm.releaseUI();
    }

    IEnumerator coFlow()
    {
        yield return gm.StartCoroutine(gm.uiController.enemyPhaseAnimation());

        yield return gm.StartCoroutine(coStageStart());

        // The null callback means the flow moves on without waiting for a draw callback.
        gm.dungeon.drawChessman(gm, null);

        yield return gm.StartCoroutine(coPlayChessman());

        yield return new WaitForSeconds(0.7f);

        // After an exit the turn is not ended from here.
        if (!shouldExit)
            isFinished = true;
    }

    IEnumerator coStageStart()
    {
        var stageStartData = gm.eventCenter.defaultData(ChessmanComponent.Type.StageStart);
        stageStartData["camp"] = DCPlayer.Camp.Dungeon;
        yield return gm.StartCoroutine (
            gm.eventCenter.startEvent(ChessmanComponent.Type.StageStart, gm, stageStartData)
        );
    }

    /// <summary>
    /// A decision is taken before play. If its order is BeforeChessman, it runs first and is marked
    /// used. Otherwise a fresh decision is requested after the chessman is played, because the
    /// board may have changed. An AfterChessman decision is validated again before it runs.
    /// </summary>
    IEnumerator coPlayChessman()
    {
        var behaviorController = gm.dungeon.heroBehaviorController;
        DungeonHeroBehaviorController.Decision decision = null;
        bool skillUsed = false;
        if (behaviorController != null)
        {
            decision = behaviorController.getDecision(gm);
        }

        if (decision != null && decision.skillOrder == DungeonHeroBehaviorController.SkillOrder.BeforeChessman)
        {
            yield return behaviorController.performDecision(decision);
            skillUsed = true;
            if (shouldExit)
                yield break;
        }

        if (gm.dungeon.hand[0] != null)
        {
            var strategy = getStrategyThisTurn();
            if (strategy != null)
            {
                yield return gm.StartCoroutine(
                    strategy.playChessman(gm, gm.dungeon, gm.dungeon.hand[0])
                );
                if (shouldExit)
                    yield break;
            }

            // The slot is still filled when no strategy matched or the strategy did not play the
            // chessman, and this is counted as a pass.
            if (gm.dungeon.hand[0] != null)
            {
                if (behaviorController != null)
                    behaviorController.addPassCount();
            }
        }

        if (behaviorController != null && !skillUsed)
        {
            decision = behaviorController.getDecision(gm);
        }

        if (decision != null && decision.skillOrder == DungeonHeroBehaviorController.SkillOrder.AfterChessman)
        {
            if (behaviorController.validateDecision(decision))
            {
                yield return behaviorController.performDecision(decision);
                if (shouldExit)
                    yield break;
            }
        }
    }

    /// <summary>
    /// Returns the first strategy, in array order, that is not skipping and accepts the current
    /// chessman; it returns null when none match. The array order therefore sets the priority.
    /// </summary>
    IDungeonStrategy getStrategyThisTurn()
    {
        IDungeonStrategy strategy;
        for (int i = 0; i < gm.dungeon.dungeonStrategy.Length; i++)
        {
            strategy = gm.dungeon.dungeonStrategy[i];

            if (strategy.skipStrategy() == false
                && strategy.checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]))
            {
                return strategy;
            }
        }
        return null;
    }
}
