/*
 * A PowerAura variant that targets enemy units and gives them a "FearAuraEffect" condition
 * carrying a reductionPower value. The value defaults to 2 and can be overridden by the
 * "reductionPower" parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

/**
 * 恐惧光环
 */
public class FearAura : PowerAura
{
	private float reductionPower = 2f;

	#region 改写父类的方法

	public override string getBattleTitle()
	{
		// Both the title and the description put reductionPower into "{num}".
		return DCLocalization.instance.Get("battleinfo_fear_aura_title").Replace("{num}", reductionPower.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_fear_aura_desc").Replace("{num}", reductionPower.ToString());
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
			if (param.ContainsKey("reductionPower"))
			{
				reductionPower = float.Parse(param["reductionPower"]);
			}
		}
	}

	protected override ConditionData getConditionData()
	{
		// Built once and cached, so a later change to reductionPower does not reach the condition
		// data.
		if (effectData == null)
		{
			effectData = new ConditionData();
			effectData.name = "FearAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add("reductionPower", reductionPower.ToString());
		}
		return effectData;
	}

	protected override bool checkNewUnit(Chessman targetChessman)
	{
		// Enemies of the owning chessman are the only units accepted.
		return _chessman.isEnemy(targetChessman);
	}
	#endregion
}
