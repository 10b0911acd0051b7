/*
 * Three ISkillOrder strategies tell the controller whether the leader's skill runs before or after
 * the chessman. The controller creates one by its exact class name. None of them reads its
 * parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillOrderAfter : DCScriptBase, ISkillOrder
{
	#region ISkillOrder implementation
	public DungeonHeroBehaviorController.SkillOrder getSkillOrder (GamePlayManager gm, Dictionary<string, string> param)
	{
		return DungeonHeroBehaviorController.SkillOrder.AfterChessman;
	}
	#endregion
}

public class SkillOrderBefore : DCScriptBase, ISkillOrder
{
	#region ISkillOrder implementation
	public DungeonHeroBehaviorController.SkillOrder getSkillOrder (GamePlayManager gm, Dictionary<string, string> param)
	{
		return DungeonHeroBehaviorController.SkillOrder.BeforeChessman;
	}
	#endregion
}

public class SkillOrderRandom : DCScriptBase, ISkillOrder
{
	#region ISkillOrder implementation
	public DungeonHeroBehaviorController.SkillOrder getSkillOrder (GamePlayManager gm, Dictionary<string, string> param)
	{
		// Range(0,2) returns 0 or 1, so each order has even odds.
		if(UnityEngine.Random.Range(0,2) > 0 )
			return DungeonHeroBehaviorController.SkillOrder.BeforeChessman;
		else
			return DungeonHeroBehaviorController.SkillOrder.AfterChessman;
	}
	#endregion
}
