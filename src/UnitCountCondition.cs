/*
 * Counts chessmen on the battlefield, either one camp or all camps, and tests that count with
 * OperatorNumber. The parameters choose the camp, the filter level, the operator and the value.
 */
using System.Collections.Generic;
using UnityEngine;

// NOTE:
// param example: {"camp":"Hero", "includeMascot":"true", "operator":"==", "value":"3"}
// operator: ">", ">=", "<", "<=", "==", "!=", "between", "is"
// value should be number string, for between value format: value="15,30", for "is" value can be "odd" or "even"
public class UnitCountCondition : BehaviorCondition
{
	#region implemented abstract members of BehaviorCondition
	public override bool verify(GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param)
	{
		// setting default value
		string targetCamp = null;
		string includeMascot = "false";
		string symbol = "==";
		// With no operator or value the test is count == -1. A list count is never negative, so
		// the condition then fails.
		string valueString = "-1";

		// override settings
		if(param != null)
		{
			if(param.ContainsKey("camp"))
				targetCamp = param["camp"];
			if(param.ContainsKey("includeMascot"))
				includeMascot = param["includeMascot"];
			if(param.ContainsKey("operator"))
				symbol = param["operator"];
			if(param.ContainsKey("value"))
				valueString = param["value"];
		}

		// main process
		int count = 0;
		// The camp must equal "Hero" or "Dungeon" exactly. Any other or missing camp counts every
		// camp.
		if(targetCamp == "Hero")
		{
			// Only the exact string "true" selects filter level All. Anything else uses
			// ImmuneLeaderSkill.
			if(includeMascot == "true")
				count = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count;
			else
				count = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count;
		}
		else if(targetCamp == "Dungeon")
		{
			if(includeMascot == "true")
				count = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count;
			else
				count = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count;
		}
		else
		{
			if(includeMascot == "true")
				count = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count;
			else
				count = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count;
		}

		// For example, camp Hero with operator between and value "2,4" returns true when three
		// hero units are counted.
		return OperatorNumber.operate(count, symbol, valueString);
	}
	#endregion
}
