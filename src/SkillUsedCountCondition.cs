using System;
using System.Collections.Generic;

/// <summary>
/// Passes the number of uses of one skill, taken from the behavior controller by index, with the
/// configured operator and value, to OperatorNumber.operate. The defaults are "==", "-1" and skill
/// index 0.
/// </summary>
public class SkillUsedCountCondition : BehaviorCondition
{
	public SkillUsedCountCondition()
	{
	}

	public override bool verify(GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param)
	{
		string equality = "==";
		string value = "-1";
		int skillIndex = 0;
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

			if (param.ContainsKey("skillIndex"))
			{
				// The index is parsed with Int32.Parse, so the text must be a whole number.
				skillIndex = Int32.Parse(param["skillIndex"]);
			}
		}

		int count = behaviorController.getSkillCount(skillIndex);
		return OperatorNumber.operate(count, equality, value);
	}
}
