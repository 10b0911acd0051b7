/*
 * Implements an action in which the player must choose allied units to sacrifice before the piece
 * is placed on a point. onEnterStep records the current step in state and calls the matching enter
 * method, and onLeaveStep uses that saved state to tear down whatever the enter method displayed.
 * The hand step puts a sacrifice flag on each eligible ally, and addOblation and removeOblation
 * build oblationList until oblationAmount is reached. The sacrifice step then finds valid points
 * as if the chosen units were already gone. onConfirmPoint carries out the sacrifices before the
 * implement places the piece, and onQuitStep hides the flags, restores the units' layout and
 * empties both lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeActionOnPoint : ActionOnPoint, ISacrificeAction
{
	/// <summary>
	/// The units chosen so far, in the order they were added. This stays null until the first
	/// addOblation or removeOblation call creates it.
	/// </summary>
	protected List<Chessman> oblationList;
	/// <summary>
	/// Flags shown in the hand step, one for each eligible ally. Flag i sits on unit i's point.
	/// </summary>
	protected List<GamePlayFlag> oblationFlagList;
	
	//parameters
	protected int oblationAmount = 1;
	
	public SacrificeActionOnPoint()
	{
	}
	
	public int getOblationAmount()
	{
		return oblationAmount;
	}
	
	public List<Chessman> getSacrificeList()
	{
		return oblationList;
	}
	
	//interface
	public bool addOblation(Chessman oblation)
	{
		if (oblationList == null)
		{
			// The list is created lazily, with room for exactly oblationAmount units.
			oblationList = new List<Chessman>(oblationAmount);
		}
		oblationList.Add(oblation);
		// Returns true once enough units are chosen. With an amount of 2, the first add returns
		// false and the second returns true. Duplicates are not checked, so every call counts
		// toward the total.
		return oblationList.Count >= oblationAmount;
	}
	
	public void removeOblation(Chessman oblation)
	{
		if (oblationList == null)
		{
			// If no list exists yet there is nothing to remove, so an empty list is created
			// instead.
			oblationList = new List<Chessman>(oblationAmount);
		}
		else
		{
			// List.Remove takes out only the first matching entry and does nothing if the unit is
			// absent.
			oblationList.Remove(oblation);
		}
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman (chessman, data, sender);
		
		// Runs after base setup, so a numeric "amount" parameter overrides the default of 1.
		// int.Parse throws on text that is not a number.
		ChessmanComponentData d = _componentData as ChessmanComponentData;
		if (d.param != null && d.param.ContainsKey("amount"))
		{
			oblationAmount = int.Parse(d.param["amount"]);
		}
	}
	
	public override bool canPlay()
	{
		// Checked before the base rules, so having too few allies blocks play even when the base
		// would allow it.
		if (!hasEnoughAllies())
		{
			return false;
		}
		
		return base.canPlay();
	}
	
	public override void onEnterStep(Step sender)
	{
		{
			StepHandChessman s = sender as StepHandChessman;
			if (s != null)
			{
				state = ActionState.Hand;
				enterHandStep();
				return;
			}
		}
		{
			// The skill icon step shares the hand step's setup but keeps its own state value.
			StepSkillIcon s = sender as StepSkillIcon;
			if (s != null)
			{
				state = ActionState.SkillIcon;
				enterHandStep();
				return;
			}
		}
		
		{
			StepSacrificeUnit s = sender as StepSacrificeUnit;
			if (s != null)
			{
				state = ActionState.SacrificeUnit;
				enterSacrificeStep();
				return;
			}
		}
		{
			StepValidPoint s = sender as StepValidPoint;
			if (s != null)
			{
				state = ActionState.ValidPoint;
				enterValidPointStep(s);
				return;
			}
		}
		{
			StepConfirmPoint s = sender as StepConfirmPoint;
			if (s != null)
			{
				state = ActionState.ConfirmPoint;
				enterConfirmPointStep(s);
				return;
			}
		}
		// Unknown steps are only logged, and state keeps its previous value.
		Debug.LogError("[SacrificeActionOnPoint][onEnterStep] Cannot handle this step : " + sender.stepName());
	}
	
	public override void onLeaveStep(Step nextStep)
	{
		// Relies on the state set by the last onEnterStep, so each leave method undoes its own
		// matching enter method.
		switch (state)
		{
		case ActionState.Hand:
		case ActionState.SkillIcon:
			leaveHandStep(nextStep);
			break;
			
		case ActionState.SacrificeUnit:
			leaveSacrificeStep(nextStep);
			break;
			
		case ActionState.ValidPoint:
			leaveValidPointStep();
			break;
			
		case ActionState.ConfirmPoint:
			leaveConfirmPointStep();
			break;
		}
	}
	
	public override void onQuitStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		base.onQuitStep ();
		
		if (oblationFlagList != null)
		{
			gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear();
		}
		
		if (oblationList != null)
		{
			// battlefieldLayout(false) undoes the willSacrificeLayout applied in the sacrifice
			// step, so that units which were chosen but not sacrificed look normal again.
			oblationBattlefieldLayout();
			oblationList.Clear();
		}
	}
	
	/// <summary>
	/// The UI is held for the whole sequence. Sacrifices come first, then the optional ultimate
	/// animation after a one-second pause, then the leader skill event for skill actions, then the
	/// implement's placement, then the dead flow, and finally the UI is released.
	/// </summary>
	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.holdUI();
		yield return StartCoroutine(sacrificeOblations());
		
		if (_isUltimate)
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
		}
		
		if (_implement.isSkillAction())
		{
			Hashtable skillEventData = gm.eventCenter.defaultData(ChessmanComponent.Type.OnLeaderSkill);
			skillEventData["chessman"] = _chessman;
			skillEventData["actionAddon"] = this;
			
			yield return gm.StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.OnLeaderSkill, _chessman, skillEventData));
		}
		yield return gm.StartCoroutine(_implement.onConfirmPoint(placeOn));
		
		yield return gm.StartCoroutine(gm.deadFlow.runDeadFlow());
		
		// Only a Hero-camp Leader is reported as played.
		if (_chessman.type == Chessman.ChessmanType.Leader && _chessman.camp == DCPlayer.Camp.Hero)
		{
			gm.hero.didPlayedLeader(_chessman);
		}
		gm.releaseUI();
	}
	
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// Dungeon pieces always pass this check. The ally list below uses the same filter as
		// hasEnoughAllies, so the number of flags matches the count that was checked.
		if (hasEnoughAllies())
		{
			if (canPlay())
			{
				List<Chessman> unitList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				oblationFlagList = gm.prefabCenter.getGamePlayFlags(unitList.Count, GamePlayFlag.Style.Sacrifice);
				
				for (int i = 0, iend = unitList.Count; i < iend; ++i)
				{
					GamePlayFlag flag = oblationFlagList[i];
					flag.point = unitList[i].point;
					flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point); 
					
					UEHSacrificeFlag handler = new UEHSacrificeFlag();
					handler.init(this, false);
					flag.setHandler(handler);
				}
			}
			else
			{
				gm.stepController.breakSteps();
				showCannotPlayDialog(gm);
			}
		}
		else
		{
			// Breaking the steps ends the play, and this dialog gives the specific shortfall
			// message instead of the generic one.
			gm.stepController.breakSteps();
			showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
		}
	}
	
	protected override List<Vector3> getTipPoints(ISpecialTipAddon addon, Vector3 fromPoint)
	{
		// The points of the chosen units are passed to the addon; null is passed when none are
		// chosen.
		if (oblationList != null && oblationList.Count > 0)
		{
			List<Vector3> sacrificePoints = new List<Vector3>(oblationList.Count);
			
			for (int i = 0; i < oblationList.Count; ++i)
			{
				sacrificePoints.Add(oblationList[i].point);
			}
			return addon.getTipPoints(fromPoint, sacrificePoints);
		}
		return addon.getTipPoints(fromPoint, null);
	}
	
	protected override void leaveHandStep(Step nextStep)
	{
		if (oblationFlagList != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			
			gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			// Clearing the list keeps onQuitStep from hiding these flags a second time.
			oblationFlagList.Clear();
		}
	}
	
	protected void enterSacrificeStep()
	{ 
		GamePlayManager gm = GamePlayManager.instance;
		
		// The chosen units are removed only for the duration of getValidPoints, so their squares
		// count as free when candidates are computed. The revert must follow immediately, before
		// any flag is placed.
		oblationWillSacrificeLayout();
		
		gm.bf.unitController.removeUnitsTemporarily(oblationList);
		List<Vector3> validPoints = _implement.getValidPoints();
		gm.bf.unitController.revertTemporarilyRemovedUnits();
		
		int pointCount = validPoints.Count;
		enableFlagList = gm.prefabCenter.getGamePlayFlags(pointCount, GamePlayFlag.Style.Enable);
		
		for (int i = 0; i < pointCount; ++i)
		{
			GamePlayFlag flag = enableFlagList[i];
			flag.point = validPoints[i];
			flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i]); 
			
			UEHEnableFlag handler = new UEHEnableFlag();
			handler.init(this);
			flag.setHandler(handler);
		}
	}
	
	protected void leaveSacrificeStep(Step nextStep)
	{
		GamePlayManager gm = GamePlayManager.instance;
		// The enable flags are hidden but the list is not cleared.
		gm.prefabCenter.hideGamePlayFlags(enableFlagList);
	}
	
	protected void oblationWillSacrificeLayout()
	{
		if (oblationList != null)
		{
			for (int i = 0; i < oblationList.Count; ++i)
			{
				oblationList[i].willSacrificeLayout();
			}
		}
	}
	
	protected void oblationBattlefieldLayout()
	{
		if (oblationList != null)
		{
			for (int i = 0; i < oblationList.Count; ++i)
			{
				oblationList[i].battlefieldLayout(false);
			}
		}
	}
	
	protected bool hasEnoughAllies()
	{
		// Dungeon pieces skip the ally count. For other camps the action needs at least
		// oblationAmount eligible allies; for example, an amount of 2 with one ally returns false.
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			return true;
		}
		GamePlayManager gm = GamePlayManager.instance;
		return gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count >= oblationAmount;
	}
	
	protected IEnumerator sacrificeOblations()
	{
		// copy a list for sacrificing, in case the oblations are removed or replaced while sacrificing
		if (oblationList == null || oblationList.Count == 0)
		{
			yield break;
		}
		List<Chessman> list = new List<Chessman>(oblationList);
		
		// All flows except the last are started without waiting, and only the last one is awaited.
		// With three units, units 0 and 1 start and unit 2 is awaited.
		yield return new WaitForSeconds(0.1f);
		for (int i = 0, iend = list.Count - 1; i < iend; ++i)
		{
			StartCoroutine(list[i].sacrificeFlow());
		}
		yield return StartCoroutine(list[list.Count - 1].sacrificeFlow());
		
		// The event queue is run once every sacrifice flow has been started.
		yield return StartCoroutine(GamePlayManager.instance.eventCenter.startEvent());
		
		for (int i = 0, iend = list.Count; i < iend; ++i)
		{
			// Entries are skipped if they are null after the flows and events have run.
			if (list[i] != null)
			{
				list[i].inBattle = false;
			}
		}
	}
}
