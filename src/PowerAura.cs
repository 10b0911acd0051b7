/*
 * Turns Aura's hooks into condition handling. Each unit that passes checkNewUnit gets the
 * condition from getConditionData, and the condition returned is stored in effectConditions under
 * that unit. When the unit leaves, that exact condition is removed. By default allied units
 * receive a "PowerAuraEffect" carrying additionPower. Subclasses change only the target test, the
 * condition data and the texts.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

/**
 * 攻击光环，在范围内的己方单位攻击力增加。
 */
public class PowerAura : Aura
{
	// 光环注入的状态。
	protected ConditionData effectData;
	// 光环的状态
	protected Dictionary<Chessman, Condition> effectConditions;// 暂时只支持单个状态
	// 攻击力提供量
	protected float additionPower = 2f;

	#region 描述
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_power_aura_title").Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_power_aura_desc").Replace("{num}", additionPower.ToString());
	}

	public override string getAddonIconName()
	{
		return "state power aura";
	}
	#endregion

	#region 改写父类的方法

	public override void onAddToContainer (IComponentContainer componentContainer, object data, IAddonSender sender)
	{
		base.onAddToContainer (componentContainer, data, sender);
		
		// The map is created at add time alongside Aura's effectList; 8 is just the starting
		// capacity.
		effectConditions = new Dictionary<Chessman, Condition>(8);
	}
	

	protected override void initParam(Dictionary<string, string> param)
	{
		base.initParam(param);
		if (param != null)
		{
			if (param.ContainsKey("additionPower"))
			{
				additionPower = float.Parse(param["additionPower"]);
			}
		}
	}
	
	protected override bool onFindNewUnit(Chessman targetChessman)
	{
		if (checkNewUnit(targetChessman))
		{
			// When addCondition returns null nothing is recorded and false is returned, so Aura
			// does not track the unit either.
			Condition condition = targetChessman.cm.addCondition(getConditionData(), this);
			if (condition == null)
			{
				return false;
			}
			// Dictionary.Add throws on a duplicate key; Aura's index check keeps a tracked unit
			// from reaching this line twice.
			effectConditions.Add(targetChessman, condition);
			return true;
		}
		return false;
	}

	protected override void onAffectedUnitLeave(Chessman targetChessman)
	{
		// Only units with a recorded condition are touched, so calling this for an untracked unit
		// does nothing.
		if (effectConditions.ContainsKey(targetChessman))
		{
			targetChessman.cm.removeCondition(effectConditions[targetChessman], true);
			effectConditions.Remove(targetChessman);
		}
	}

	protected override void _activate()
	{
		base._activate();
	}

	protected override void _deactivate()
	{
		base._deactivate();

		// base._deactivate already runs reset, which removes each recorded condition through
		// onAffectedUnitLeave; the map is cleared after that.
		effectConditions.Clear();
	}

	#endregion

	protected virtual ConditionData getConditionData()
	{
		// Built on the first call and cached, so additionPower is copied into the condition data
		// only once.
		if (effectData == null)
		{
			effectData = new ConditionData();
			effectData.name = "PowerAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add("additionPower", additionPower.ToString());
		}
		return effectData;
	}

	protected virtual bool checkNewUnit(Chessman targetChessman)
	{
		// Any unit the owner does not count as an enemy is accepted.
		return !_chessman.isEnemy(targetChessman);
	}
}
