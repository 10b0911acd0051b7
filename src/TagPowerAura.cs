/*
 * A PowerAura variant that affects only units carrying a given tag, "tag_sea" by default. With
 * limitCamp set, it also requires the unit to share the container's camp. Its texts depend on
 * whether the container is an Enchantment and on limitCamp, and the localized tag name is put into
 * the description.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

/**
 * 对特定标签目标单位的攻击光环。
 */
public class TagPowerAura : PowerAura
{
	private string tagName = "tag_sea";
	private bool limitCamp;

	public override string getBattleTitle()
	{
		// An Enchantment container returns a null title.
		if (_componentContainer is Enchantment)
		{
			return null;
		}
		return DCLocalization.instance.Get("battleinfo_power_aura_title").Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription()
	{
		DCLocalization localization = DCLocalization.instance;
		string format = localization.Get("tag_format");
		// The localized tag name is inserted into the "tag_format" pattern through string.Format.
		string tempTag = string.Format(format, localization.Get(tagName));

		string key;
		if (_componentContainer is Enchantment)
		{
			if (limitCamp)
			{
				// For an Enchantment with limitCamp, a Hero camp picks the ally text and any other
				// camp the enemy text.
				if (_componentContainer.camp == DCPlayer.Camp.Hero)
				{
					key = "battleinfo_tag_power_aura_ally";
				}
				else
				{
					key = "battleinfo_tag_power_aura_enemy";
				}
			}
			else
			{
				key = "battleinfo_tag_power_aura";
			}

			return localization.Get(key).Replace("{tag}", tempTag).Replace("{num}", additionPower.ToString());
		}

		if (limitCamp)
		{
			key = "battleinfo_power_aura_ally_tag";
		}
		else
		{
			key = "battleinfo_power_aura_tag";
		}
		return localization.Get(key).Replace("{tag}", tempTag).Replace("{num}", additionPower.ToString());
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		base.initParam(param);
		if (param != null)
		{
			if (param.ContainsKey("tag"))
			{
				tagName = param["tag"];
			}
			if (param.ContainsKey("limitCamp"))
			{
				// bool.Parse accepts "true" or "false" in any letter case and throws on anything
				// else.
				limitCamp = bool.Parse(param["limitCamp"]);
			}
		}
	}

	protected override bool checkNewUnit(Chessman targetChessman)
	{
		if (limitCamp)
		{
			// With limitCamp, a unit must share the container's camp and carry the tag; without
			// it, the tag alone decides.
			if (targetChessman.camp == _componentContainer.camp)
			{
				return targetChessman.hasTag(tagName);
			}
			return false;
		}
		return targetChessman.hasTag(tagName);
	}
}
