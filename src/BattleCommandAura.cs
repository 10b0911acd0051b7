/*
 * A PowerAura variant that targets enemy units and hands them a "BattleCommandEffect" condition
 * carrying the amount and min values. Both values default to 2 and 1 and can be overridden from
 * the component parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

/**
 * 统率指挥光环
 */
public class BattleCommandAura : PowerAura
{
	private float amount = 2f;
	private float min = 1f;

	#region 改写父类的方法
	public override string getBattleTitle()
	{
		// "{num}" becomes amount's text form, so the default amount of 2 shows as "2".
		return DCLocalization.instance.Get("battleinfo_battlecommand_aura_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_battlecommand_aura_desc").Replace("{num}", amount.ToString()).Replace("{min}", min.ToString());
	}

	public override string getAddonIconName()
	{
		return "state bless";
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		base.initParam(param);
		if (param != null)
		{
			if (param.ContainsKey("amount"))
			{
				// float.Parse throws when the value is not a number.
				amount = float.Parse(param["amount"]);
			}
			if (param.ContainsKey("min"))
			{
				min = float.Parse(param["min"]);
			}
		}
	}

	protected override ConditionData getConditionData()
	{
		// The condition data is built on the first call and then cached, so amount and min are
		// copied into it only once.
		if (effectData == null)
		{
			effectData = new ConditionData();
			effectData.name = "BattleCommandEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add("amount", amount.ToString());
			effectData.param.Add("min", min.ToString());
		}
		return effectData;
	}

	protected override bool checkNewUnit(Chessman targetChessman)
	{
		// Accepts only enemies of the owning chessman, which is the reverse of PowerAura's
		// default.
		return _chessman.isEnemy(targetChessman);
	}
	#endregion


}
