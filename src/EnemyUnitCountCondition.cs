/*
 * Counts the Hero camp's chessmen under ImmuneLeaderSkill filtering and passes that count, with
 * the configured operator and value strings, to OperatorNumber.operate. Missing "operator" or
 * "value" keys fall back to "==" and "-1", and a null param dictionary uses both defaults.
 */
using System.Collections.Generic;

public class EnemyUnitCountCondition : BehaviorCondition
{
	public EnemyUnitCountCondition()
	{
	}

	public override bool verify(GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param)
	{
		string equality = "==";
		string value = "-1";
		if (param != null)
		{
			if (param.ContainsKey("operator"))
			{
				equality = param["operator"];
			}

			if (param.ContainsKey("value"))
			{
				value = param["value"];
			}
		}

		int count = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count;
		return OperatorNumber.operate(count, equality, value);
	}
}
