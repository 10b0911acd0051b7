/*
 * Base for behavior conditions: create builds a subclass by type name, and each subclass overrides
 * verify to test game state against string parameters; this base verify always returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviorCondition : DCScriptBase
{
	public BehaviorCondition()
	{
	}

	public static BehaviorCondition create(ConditionData conditionData)
	{
		// The type name is the data name plus "Condition", so a name of "TurnNumber" gives a
		// TurnNumberCondition. If the result is null or not a BehaviorCondition, the error is
		// logged and null returned.
		BehaviorCondition condition = ScriptableObject.CreateInstance(conditionData.name + "Condition") as BehaviorCondition;
		if (condition == null)
		{
			Debug.LogError("[BehaviorCondition][create] Create behavior condition failed: " + conditionData.name);
			return null;
		}

		return condition;
	}

	public virtual bool verify(GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param)
	{
		return false;
	}
}
