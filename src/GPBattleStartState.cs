/*
 * Runs the combat phase as a chain of coroutines started on entry: the combat phase animation, the
 * battle-start event, each unit's combat in order, the battle-end event, and then the castle
 * morale animation. enter resets the flags, holds the UI and starts coBattleFlow on the owner.
 * update polls isFinished and calls endTurn once the chain completes. exit sets shouldExit, which
 * the chain checks between stages to skip the rest, and releases the UI. Every event is followed
 * by runDeadFlow, so deaths are processed before the next step starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class GPBattleStartState : FSMState<GamePlayManager>
{
    /// <summary>
    /// Set only at the very end of coBattleFlow and read by update.
    /// </summary>
    bool isFinished = false;
    /// <summary>
    /// Set by exit; the running coroutines check it between stages and stop early.
    /// </summary>
    bool shouldExit = false;
    GamePlayManager gm;

    public GPBattleStartState ()
    {

    }

    public void enter (GamePlayManager owner)
    {
        // Both flags are reset on each entry so values from a previous run do not carry over.
        isFinished = false;
        shouldExit = false;
        gm = owner;

        gm.holdUI ();
        gm.StartCoroutine (coBattleFlow ());
    }

    public void update (GamePlayManager owner)
    {
        if (isFinished) {
            gm.endTurn ();
        }
    }

    public void exit (GamePlayManager owner)
    {
        shouldExit = true;
        gm.releaseUI ();
    }

    IEnumerator coBattleFlow ()
    {
        // The phase animation always plays in full; an exit during it is only noticed afterwards.
        yield return gm.StartCoroutine (gm.uiController.combatPhaseAnimation ());

        if (!shouldExit) {
            yield return gm.StartCoroutine (coBattleStart ());
        }

        if (!shouldExit) {
            yield return gm.StartCoroutine (coRunEachUnit ());
        }

        if (!shouldExit) {
            yield return gm.StartCoroutine (coBattleEnd ());
        }
        // Runs whether or not an exit was requested.
        gm.eventCenter.removeNullReference();

        if (!shouldExit) {
            yield return new WaitForSeconds (0.3f);
            yield return gm.StartCoroutine (keepMoraleAnimation (gm, gm.bf.castleController));
        }

        // Set even when stages were skipped, so update still reaches endTurn.
        isFinished = true;
    }

    IEnumerator coBattleStart()
    {
        var startData = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleStart);

        yield return gm.StartCoroutine(
            gm.eventCenter.startEvent(ChessmanComponent.Type.BattleStart, gm, startData)
        );

        yield return gm.StartCoroutine ( gm.deadFlow.runDeadFlow() );
        NotificationCenter.DefaultCenter().postNotification(Constants.EndOfBattleStartEventName, gm, null);
    }

    IEnumerator coBattleEnd()
    {
        var endData = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleEnd);

        yield return gm.StartCoroutine (
            gm.eventCenter.startEvent(ChessmanComponent.Type.BattleEnd, gm, endData)
        );
        yield return gm.StartCoroutine ( gm.deadFlow.runDeadFlow() );
        NotificationCenter.DefaultCenter().postNotification(Constants.BattleEndEventName, gm, null);
    }


    IEnumerator coRunEachUnit()
    {
        List<Chessman> units = null;
        Chessman chessman = null;
        IUnitCombat combat = null;
        Hashtable combatData = null;

        bool canCombatAgain = false;

        // First pass clears hasCombat on every unit so each one gets a turn in this battle.
        units = gm.bf.unitController.sortByOrder();
        for (int i=0, count=units.Count; i<count; i++)
        {
            chessman = units[i];
            chessman.hasCombat = false;
        }

        int index = 0;
        // Each pass re-sorts the unit list so the choice reflects the board after the previous
        // unit's combat. It takes the first unit that has not yet fought and marks it before it
        // acts.
        while (true) {
            units = gm.bf.unitController.sortByOrder();
            index = 0;
            while (index < units.Count) {
                chessman = units [index];
                if (chessman != null && !chessman.hasCombat) {
                    chessman.hasCombat = true;
                    break;
                }
                index++;
            }
            // The index reaches Count only when no unmarked unit remains, which ends the phase.
            if (index >= units.Count) {
                break;
            }

            // A chosen unit keeps fighting while it is in battle, alive and cm.canCombatAgain
            // allows it. A unit with no combat component, or one that is already down, is skipped
            // but stays marked.
            do{
                if (chessman != null && chessman.inBattle && chessman.hp > 0)
                {
                    // Fresh default data is made for each combat; the same table goes to
                    // getCombatComponent and startEvent.
                    combatData = gm.eventCenter.defaultData(ChessmanComponent.Type.UnitCombat);
                    combat = chessman.getCombatComponent(combatData);
                    if (combat != null) {
                        yield return gm.StartCoroutine(
                            gm.eventCenter.startEvent(ChessmanComponent.Type.UnitCombat, combat, combatData)
                        );

                        yield return gm.StartCoroutine( gm.deadFlow.runDeadFlow() );

                        if (chessman != null && chessman.inBattle && chessman.hp > 0 && chessman.cm.canCombatAgain())
                        {
                            canCombatAgain = true;
                        }
                        else
                        {
                            canCombatAgain = false;
                        }

                        // Checked after deaths are resolved, so an exit during one combat ends the
                        // whole unit loop.
                        if (shouldExit)
                            yield break;
                    }
                    else
                    {
                        //ReSharper disable once RedundantAssignment
                        canCombatAgain = false;
                    }
                }
                else
                {
                    canCombatAgain = false;
                }
            }while (canCombatAgain);
        }

        yield return null;
    }

    IEnumerator keepMoraleAnimation(GamePlayManager gm, CastleController castleController)
    {
        List<MoraleData> moraleList = castleController.getKeepScore();

        if (moraleList.Count > 0)
        {
            // Sorts by targetCamp in descending order so entries for the same camp sit next to
            // each other, which getDelayList relies on.
            moraleList.Sort(delegate(MoraleData x, MoraleData y){
                return -1 * x.targetCamp.CompareTo(y.targetCamp);
            });

            // Incremented by each animation's completion callback; the loop below yields frames
            // until every entry has reported done.
            int doneNum = 0;
            float[] delayList = getDelayList(moraleList);

            for (int i=0, count=moraleList.Count; i<count; i++)
            {
                var effect = gm.prefabCenter.getMoraleEffect(moraleList[i]);
                gm.uiController.animateMoraleEffect(gm, moraleList[i], effect, i, delayList[i], (int index) => {
                    doneNum = doneNum + 1;
                    // Camp HP drops as each animation finishes, not all at once.
                    updateMorale(moraleList[index]);
                });
            }
                
            do
            {
                yield return null;
            }while (doneNum != moraleList.Count);
        }
        yield return null;
    }

    void updateMorale(MoraleData data)
    {
        // Takes the manager from GamePlayManager.instance rather than from the gm parameter.
        GamePlayManager gm = GamePlayManager.instance;
        gm.getPlayer(data.targetCamp).campHp -= data.hitHp;
    }

    /// <summary>
    /// Gives staggered start times 0.3s apart, plus an extra 0.3s gap when the camp changes. For
    /// camps [X, X, Y] the result is 0, 0.3 and 0.9. Expects a non-empty list, which the caller
    /// ensures.
    /// </summary>
    float[] getDelayList(List<MoraleData> moraleList)
    {
        int count = moraleList.Count;
        float[] result = new float[count];

        float time = 0;
        float deltaTime = 0.3f;
        DCPlayer.Camp campForKeeping = moraleList[0].targetCamp;

        for (int i=0; i<count; i++)
        {
            if (moraleList[i].targetCamp != campForKeeping)
            {
                time += deltaTime;
                campForKeeping = moraleList[i].targetCamp;
            }
            result[i] = time;
            time += deltaTime;
        }
        return result;
    }
}
