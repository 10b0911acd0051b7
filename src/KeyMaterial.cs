/*
 * Adds no battle behavior of its own: it overrides neither _activate nor onReceiveEvent, cannot be
 * dispelled, shows no addon icon, returns priority -500 and supplies fixed localized text.
 */
using UnityEngine;

public class KeyMaterial : ChessmanComponent, IBattleStart
{
	public override int getAddonPriority()
	{
		return -500;
	}

	public override bool canBeDispelled()
	{
		return false;
	}

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_key_material_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_key_material_desc");
	}
}
