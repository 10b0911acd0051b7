/*
 * A PowerAura variant that targets enemy units and gives them a "CurseAuraEffect" condition
 * carrying a percent value. The value defaults to 50 and can be overridden by the "percent"
 * parameter.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

/**
 * 战场诅咒光环
 */
public class CurseAura : PowerAura
{
	private float percent = 50f;

	#region 改写父类的方法
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_curse_aura_title");
	}

	public override string getBattleDescription()
	{
		// "{percent}" is filled from the field, so the default shows as "50".
		return DCLocalization.instance.Get("battleinfo_curse_aura_desc").Replace("{percent}", percent.ToString());
	}

	public override string getAddonIconName()
	{
		return "state bless";
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		base.initParam(param);
		if (param != null && param.ContainsKey("percent"))
		{
			percent = float.Parse(param["percent"]);
		}
	}

	protected override ConditionData getConditionData()
	{
		// Built once and cached, so percent is read into the condition data only on the first
		// call.
		if (effectData == null)
		{
			effectData = new ConditionData();
			effectData.name = "CurseAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add("percent", percent.ToString());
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
