/*
 * Puts a sacrifice stage in front of a battlefield action: allied chessmen are chosen as oblations
 * before a point is picked. In the hand or skill-icon step a Sacrifice flag goes on each eligible
 * ally; oblations gathered through addOblation are shown in their sacrifice layout in the
 * sacrifice step, which offers one enlarged enable flag to continue. On confirm, a copy of the
 * oblation list is sacrificed first, then the ultimate animation, skill event, implement effect
 * and dead flow follow. onQuitStep restores the oblations' layout and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a base class for action on battlefield. Implement ISacrificeAction.
/// </summary>
public class SacrificeActionOnBattlefield : ActionOnBattlefield, ISacrificeAction
{
// MARK: - FIELD

    protected List<Chessman> oblationList;
    protected List<GamePlayFlag> oblationFlagList;
    /// <summary>
    /// Number of oblations required; defaults to 1 and can be set by the 'amount' parameter.
    /// </summary>
    protected int oblationAmount = 1;

// MARK: - ISacrificeAction

    public int getOblationAmount()
    {
        return oblationAmount;
    }

    public List<Chessman> getSacrificeList()
    {
        return oblationList;
    }

    public bool addOblation(Chessman oblation)
    {
        if (oblationList == null)
        {
            oblationList = new List<Chessman>(oblationAmount);
        }
        oblationList.Add(oblation);

        // True once the required amount is reached, e.g. with amount 2 the first call returns
        // false and the second true; duplicates are not checked, so the same chessman added twice
        // counts twice.
        return oblationList.Count >= oblationAmount;
    }

    public void removeOblation(Chessman oblation)
    {
        if (oblationList == null)
        {
            // With no list yet, an empty one is created and nothing is removed.
            oblationList = new List<Chessman>(oblationAmount);
        }
        else
        {
            oblationList.Remove(oblation);
        }
    }

// MARK: - IChessmanAction

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);

        ChessmanComponentData d = _componentData;

        // amount
        if (d.param.ContainsKey("amount"))
        {
            oblationAmount = int.Parse(d.param["amount"]);
        }
    }

    public override bool canPlay()
    {
        // The ally count is checked before the inherited conditions, and both must hold.
        return hasEnoughAllies() && base.canPlay();
    }

    public override void onEnterStep(Step sender)
    {
        // Hand and SkillIcon share enterHandStep; a StepConfirmPoint has no branch here and is
        // only logged.
        StepHandChessman step0 = sender as StepHandChessman;
        if (step0 != null)
        {
            state = ActionState.Hand;
            enterHandStep();
            return;
        }

        StepSkillIcon step1 = sender as StepSkillIcon;
        if (step1 != null)
        {
            state = ActionState.SkillIcon;
            enterHandStep();
            return;
        }

        StepSacrificeUnit step2 = sender as StepSacrificeUnit;
        if (step2 != null)
        {
            state = ActionState.SacrificeUnit;
            enterSacrificeStep();
            return;
        }

        StepValidPoint step3 = sender as StepValidPoint;
        if (step3 != null)
        {
            state = ActionState.ValidPoint;
            enterValidPointStep(step3);
            return;
        }

        Debug.LogError("[SacrificeActionOnBattlefield][onEnterStep] Cannot handle this step : " + sender.stepName());
    }

    public override void onLeaveStep(Step nextStep)
    {
        switch (state)
        {
        case ActionState.Hand:
        case ActionState.SkillIcon:
            leaveHandStep(nextStep);
            break;
        case ActionState.SacrificeUnit:
            // Hides the enlarged enable flag shown for the sacrifice step.
            leaveSacrificeStep(nextStep);
            break;
        case ActionState.ValidPoint:
            leaveValidPointStep();
            break;
        }
    }

    public override void onQuitStep()
    {
        GamePlayManager gm = GamePlayManager.instance;

        base.onQuitStep();

        // hide Oblation flags
        if (oblationFlagList != null)
        {
            gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
            oblationFlagList.Clear();
        }

        // recover models
        if (oblationList != null)
        {
            // Oblation models get their battlefield layout back before the list is cleared, since
            // that loop reads the list.
            oblationBattlefieldLayout();
            oblationList.Clear();
        }
    }

    /// <summary>
    /// Sacrifices the oblations, then performs the action.
    /// </summary>
    public override IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // backup oblationList
        List<Chessman> sacrificedList = new List<Chessman>(oblationList);

        // The copy above lets the sacrifice work on a fixed snapshot even if oblationList is
        // cleared or changed while the coroutines run.
        gm.holdUI();

        // sacrifice
        yield return StartCoroutine(sacrificeOblations(sacrificedList));

        // play ultimateAnimation in actionOnPoint
        if (_isUltimate)
        {
            // A one-second pause separates the sacrifice from the ultimate animation.
            yield return new WaitForSeconds(1.0f);

            yield return StartCoroutine(gm.uiController.ultimateController.
                playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
        }

        // skill event
        if (_implement.isSkillAction())
        {
            Hashtable skillEventData = gm.eventCenter.defaultData(ChessmanComponent.Type.OnLeaderSkill);
            skillEventData["chessman"] = _chessman;
            skillEventData["actionAddon"] = this;
            yield return gm.StartCoroutine(gm.eventCenter.startEvent(
                ChessmanComponent.Type.OnLeaderSkill, _chessman, skillEventData));
        }

        // impSkill
        yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));

        // run dead flow
        yield return gm.StartCoroutine(gm.deadFlow.runDeadFlow());

        // skill cd
        if (_chessman.type == Chessman.ChessmanType.Leader && (int)_chessman.camp == (int)DCPlayer.Camp.Hero)
        {
            gm.hero.didPlayedLeader(_chessman);
        }

        gm.releaseUI();
    }

    // MARK: - step handler

    /// <summary>
    /// Override handStep and skillIconStep
    /// </summary>
    protected override void enterHandStep()
    {
        GamePlayManager gm = GamePlayManager.instance;

        // check if oblation is enough
        if (hasEnoughAllies())
        {
            // hasEnoughAllies is tested here and again inside canPlay; failing it shows the
            // specific not-enough-units dialog, while other failures show the general reason.
            if (canPlay())
            {
                // show oblation flags
                List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(_chessman.camp,
                    UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                // Uses the same camp and filter level as hasEnoughAllies, so the flag count
                // matches the number that check compared with oblationAmount.
                oblationFlagList = gm.prefabCenter.getGamePlayFlags(chessmanList.Count, GamePlayFlag.Style.Sacrifice);
                for (int i = 0, count = chessmanList.Count; i < count; i++)
                {
                    GamePlayFlag flag = oblationFlagList[i];
                    flag.point = chessmanList[i].point;
                    flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point);

                    UEHSacrificeFlag f = new UEHSacrificeFlag();
                    f.init(this, false);
                    flag.setHandler(f);
                }
            }
            else
            {
                gm.stepController.breakSteps();
                showCannotPlayDialog(gm);
                return;
            }
        }
        else
        {
            gm.stepController.breakSteps();
            showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
        }
    }

    /// <summary>
    /// Leave hand step.
    /// </summary>
    protected override void leaveHandStep(Step nextStep)
    {
        if (oblationFlagList != null)
        {
            GamePlayManager gm = GamePlayManager.instance;
            gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
            oblationFlagList.Clear();
        }
    }

    protected void enterSacrificeStep()
    {
        GamePlayManager gm = GamePlayManager.instance;

        // zoom unit
        oblationWillSacrificeLayout();

        // enable flag
        enableFlagList = gm.prefabCenter.getGamePlayFlags(1, GamePlayFlag.Style.Enable);
        // One enable flag is used, swapped for its enlarged form from toBigFlag;
        // leaveSacrificeStep shrinks it back before hiding it.
        enableFlagList[0] = toBigFlag(enableFlagList[0]);

        UEHEnableFlag f = new UEHEnableFlag();
        f.init(this);
        enableFlagList[0].setHandler(f);
    }

    protected void leaveSacrificeStep(Step nextStep)
    {
        // Index 0 exists only if enterSacrificeStep ran for this step.
        toSmallFlag(enableFlagList[0]);
        GamePlayManager gm = GamePlayManager.instance;
        gm.prefabCenter.hideGamePlayFlags(enableFlagList);
    }

    protected void oblationWillSacrificeLayout()
    {
        if (oblationList != null)
        {
            // Applies willSacrificeLayout to every chosen oblation; oblationBattlefieldLayout
            // undoes it with battlefieldLayout(false).
            for (int i = 0; i < oblationList.Count; i++)
            {
                oblationList[i].willSacrificeLayout();
            }
        }
    }

    protected void oblationBattlefieldLayout()
    {
        if (oblationList != null)
        {
            for (int i = 0; i < oblationList.Count; i++)
            {
                oblationList[i].battlefieldLayout(false);
            }
        }
    }

    protected bool hasEnoughAllies()
    {
        // Chessmen of the Dungeon camp skip the count check.
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return true;
        }

        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(_chessman.camp,
            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // E.g. with amount 2, three eligible allies pass and one fails.
        return chessmanList.Count >= oblationAmount;
    }

    protected IEnumerator sacrificeOblations(List<Chessman> list)
    {
        if (list == null || list.Count == 0)
        {
            // A null or empty list ends at once, with no delay.
            yield break;
        }

        yield return new WaitForSeconds(0.1f);

        // Every oblation but the last starts its sacrifice flow without waiting, so the flows run
        // together and the wait covers only the last one's flow.
        for (int i = 0; i < list.Count - 1; i++)
        {
            StartCoroutine(list[i].sacrificeFlow());
        }

        yield return StartCoroutine(list[list.Count - 1].sacrificeFlow());

        // A parameterless event-center run follows before the oblations are marked out of battle.
        yield return StartCoroutine(GamePlayManager.instance.eventCenter.startEvent());
        for (int i = 0; i < list.Count; i++)
        {
            // Null entries are skipped when clearing inBattle.
            if (list[i] != null)
            {
                list[i].inBattle = false;
            }
        }
    }
}
