/*
 * Passes the game's current turn number, with the configured operator and value, to
 * OperatorNumber.operate; missing keys default to "==" and "-1".
 */
using System.Collections.Generic;

public class TurnNumberCondition : BehaviorCondition
{
	public TurnNumberCondition()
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

		return OperatorNumber.operate(gm.currentTurnNumber, equality, value);
	}
}
