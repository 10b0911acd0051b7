/*
 * Passes the behavior controller's pass count, with the configured operator and value, to
 * OperatorNumber.operate; missing keys default to "==" and "-1".
 */
using System.Collections.Generic;

public class PassTurnCondition : BehaviorCondition
{
	public PassTurnCondition()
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

		int count = behaviorController.getPassCount();
		return OperatorNumber.operate(count, equality, value);
	}
}
