/*
 * Picks and plays a skill for the dungeon leader from an ordered list of behavior entries.
 * getDecision walks the entries in order. For each entry it rolls the entry's rate, checks its
 * conditions, confirms the leader's skill can play and has valid points, then builds a targeting
 * strategy and an order strategy by type name. The first entry that passes yields a Decision.
 * validateDecision later re-checks that entry and picks a new target. performDecision then runs
 * the skill as a coroutine and counts its use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonHeroBehaviorController : DCBase
{
	/// <summary>
	/// Array order sets priority in getDecision, and Decision.behaviorIndex points back into this
	/// array.
	/// </summary>
	private DungeonBehaviorData[] _behaviorData;
	/// <summary>
	/// Use count per index of the leader's action list. It is created on first use and is not reset
	/// by init.
	/// </summary>
	private int[] skillUsedCount;
	private int passCount;

	#region public integration function
	/// <summary>
	/// Must run before getDecision. It resets the pass count but keeps the skill use counts.
	/// </summary>
	public void init(DungeonBehaviorData[] behaviorData)
	{
		_behaviorData = behaviorData;
		passCount = 0;
	}

	/// <summary>
	/// Gets the decision of skill behavior.
	/// </summary>
	/// <returns>The decision.</returns>
	public Decision getDecision(GamePlayManager gm)
	{
		// Null before init or after OnDestroy, so no decision is made.
		if(_behaviorData == null)
			return null;
		else
		{
			Decision decision = null;
			
			int len = _behaviorData.Length;
			DungeonBehaviorData behavior = null;
			// The first passing entry wins and later entries are not rolled. Each checkBehavior
			// call rolls its own random rate, so two calls can choose different entries.
			for(int i = 0; i < len; i++)
			{
				behavior = _behaviorData[i];
				decision = checkBehavior(gm, behavior);
				if(decision != null)
				{
					// Recorded so validateDecision can find the same entry again.
					decision.behaviorIndex = i;
					return decision;
				}
			}

			// all check fail
			return null;
		}
	}

	/// <summary>
	/// Performs the decision.
	/// </summary>
	/// <param name="decision">Decision.</param>
	public Coroutine performDecision(Decision decision)
	{
		// The caller can yield on the returned Coroutine to wait until the skill has finished.
		return StartCoroutine(_performDecision(decision));
	}

	private IEnumerator _performDecision(Decision decision)
	{
		GamePlayManager gm = GamePlayManager.instance;

		// skill used count
		updateSkillCount(decision.skillIndex);

		// prepare skill
		List<IChessmanAction> skillList = gm.dungeon.leader[0].getComponents<IChessmanAction>();
		// skillIndex indexes the same action list order that checkBehavior used when building the
		// decision.
		IChessmanAction action = skillList[decision.skillIndex];
		// A non-ultimate skill first shows a dialog with its name. The dialog stays 2 s, then 0.5
		// s passes after hiding, then the 0.4 s below, so 2.9 s pass before the skill runs. An
		// ultimate waits only 0.4 s.
		if(!action.isUltimate())
		{
			DCLocalization l10n = DCLocalization.instance;
			string message = l10n.Get("dungeon_skill_format");
			message = message.Replace("{skill_name}", action.getDungeonSkillTitle());

			gm.uiController.dialogController.showSmallDialog(message, null, true);
			yield return new WaitForSeconds(2f);
			gm.uiController.dialogController.hideTopDialog();
			yield return new WaitForSeconds(0.5f);
		}
		yield return new WaitForSeconds(0.4f);

		// active skill
		yield return StartCoroutine(action.onConfirmPoint(decision.targetPoint));
		yield return new WaitForSeconds(0.4f);
	}

	/// <summary>
	/// Validates the decision.
	/// </summary>
	/// <returns><c>true</c>, if decision was validated, <c>false</c> otherwise.</returns>
	/// <param name="decision">Decision.</param>
	public bool validateDecision(Decision decision)
	{
		GamePlayManager gm = GamePlayManager.instance;

		// prepare action
		DungeonBehaviorData behavior = _behaviorData[decision.behaviorIndex];
		// Re-checks playability and targets against the current board without re-rolling the rate
		// or conditions. On success, the decision's targetPoint is replaced by a fresh pick.
		List<IChessmanAction> skillList = gm.dungeon.leader[0].getComponents<IChessmanAction>();
		if(!skillList[behavior.skillIndex].canPlay())
		{
			return false;
		}

		List<Vector3> validPoints = skillList[behavior.skillIndex].getValidPoints();
		if(validPoints == null || validPoints.Count == 0)
		{
			return false;
		}

		// targeting
		ITargeting targeting = null;
		ConditionData targetingCondition = behavior.targetingStrategy;
		if(behavior.targetingStrategy == null)
		{
			targetingCondition = new ConditionData();
			targetingCondition.name = "Random";
			targetingCondition.param = null;
		}
		// The strategy type is found by name plus a Targeting suffix. For example, the default
		// Random becomes RandomTargeting.
		targeting = ScriptableObject.CreateInstance(targetingCondition.name + "Targeting") as ITargeting;
		Vector3 targetPoint = Vector3.zero;
		if(!targeting.getTargetPoint(gm, skillList[behavior.skillIndex], validPoints, targetingCondition.param, out targetPoint))
		{
			return false;
		}
		decision.targetPoint = targetPoint;

		return true;
	}
	#endregion

	/// <summary>
	/// Checks the skill.
	/// </summary>
	/// <returns>Decision with target to use skill (Null mean don't use skill).</returns>
	/// <param name="behavior">Behavior.</param>
	private Decision checkBehavior(GamePlayManager gm, DungeonBehaviorData behavior)
	{
		// check rate
		int rate = UnityEngine.Random.Range(1, 100 + 1);
		// The roll is 1 to 100 inclusive. With rate 0.25 the threshold is 25, so rolls 1 to 25
		// pass, a 25% chance. Rate 1 always passes and rate 0 never does.
		if(Mathf.RoundToInt(behavior.rate * 100) >= rate)
		{
			// check conditions
			if(!checkConditions(behavior.conditionMethod, behavior.conditions))
			{
				return null;
			}

			// prepare action
			List<IChessmanAction> skillList = gm.dungeon.leader[0].getComponents<IChessmanAction>();
			if(!skillList[behavior.skillIndex].canPlay())
			{
				return null;
			}
			List<Vector3> validPoints = skillList[behavior.skillIndex].getValidPoints();
			if(validPoints == null || validPoints.Count == 0)
			{
				return null;
			}

			// targeting
			ITargeting targeting = null;
			ConditionData targetingCondition = behavior.targetingStrategy;
			if(behavior.targetingStrategy == null)
			{
				targetingCondition = new ConditionData();
				targetingCondition.name = "Random";
				targetingCondition.param = null;
			}
			targeting = ScriptableObject.CreateInstance(targetingCondition.name + "Targeting") as ITargeting;
			Vector3 targetPoint = Vector3.zero;
			if(!targeting.getTargetPoint(gm, skillList[behavior.skillIndex], validPoints, targetingCondition.param, out targetPoint))
			{
				return null;
			}

			// generate decision
			Decision decision = new Decision();
			decision.skillIndex = behavior.skillIndex;
			decision.targetPoint = targetPoint;

			// order
			ConditionData orderCondition = null;
			if(behavior.orderStrategy != null)
				orderCondition = behavior.orderStrategy;
			else
			{
				orderCondition = new ConditionData();
				orderCondition.name = "SkillOrderRandom";
				orderCondition.param = null;
			}
			// Order strategy names are used as given, with no suffix. The default is
			// SkillOrderRandom.
			ISkillOrder orderStrategy = ScriptableObject.CreateInstance(orderCondition.name) as ISkillOrder;
			decision.skillOrder = orderStrategy.getSkillOrder(gm, orderCondition.param);

			return decision;
		}
		else
		{
			return null;
		}
	}

	private bool checkConditions(DungeonBehaviorData.ConditionMethod method, ConditionData[] conditions)
	{
		// No conditions means pass. An empty array passes under AND but fails under OR, because
		// neither loop body runs.
		if(conditions == null)
			return true;
		else if(method == DungeonBehaviorData.ConditionMethod.AND)
			return andOperator(conditions);
		else if(method == DungeonBehaviorData.ConditionMethod.OR)
			return orOperator(conditions);
		else
			return false;
	}

	private bool andOperator(ConditionData[] conditions)
	{
		foreach(ConditionData data in conditions)
		{
			// A fresh condition object is built for each check. Conditions receive this
			// controller, so they can read getSkillCount and getPassCount. AND stops at the first
			// false.
			BehaviorCondition condition = BehaviorCondition.create(data);
			bool verify = condition.verify(GamePlayManager.instance, this, data.param);
			if(!verify)
				return false;
		}

		return true;
	}

	private bool orOperator(ConditionData[] conditions)
	{
		foreach(ConditionData data in conditions)
		{
			// OR stops at the first true.
			BehaviorCondition condition = BehaviorCondition.create(data);
			bool verify = condition.verify(GamePlayManager.instance, this, data.param);
			if(verify)
				return true;
		}

		return false;
	}

	private void updateSkillCount(int skillIndex)
	{
		if(skillUsedCount == null)
		{
			List<IChessmanAction> skillList = GamePlayManager.instance.dungeon.leader[0].getComponents<IChessmanAction>();
			int count = skillList.Count;
			// Sized by the leader's action count at first use, so skillIndex must fall within that
			// count.
			skillUsedCount = new int[count];
		}
		skillUsedCount[skillIndex] += 1;
	}

	public int getSkillCount(int skillIndex)
	{
		// Zero for every skill until the first decision has been performed.
		if(skillUsedCount == null)
			return 0;
		else
			return skillUsedCount[skillIndex];
	}

	/// <summary>
	/// Changed only here and reset by init. Conditions read it through getPassCount.
	/// </summary>
	public void addPassCount()
	{
		passCount += 1;
	}

	public int getPassCount()
	{
		return passCount;
	}

	private void OnDestroy()
	{
		// Makes later getDecision calls return null.
		_behaviorData = null;
	}

	// Sub classes
	public enum SkillOrder
	{
		BeforeChessman,
		AfterChessman,
	}

	public class Decision
	{
		/// <summary>
		/// Set from the entry's order strategy in checkBehavior.
		/// </summary>
		public SkillOrder skillOrder;
		public int skillIndex;
		public Vector3 targetPoint;
		public int behaviorIndex;
	}
}
