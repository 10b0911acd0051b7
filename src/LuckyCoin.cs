/*
 * Same shape as KeyMaterial with its own localized text: priority -499, never dispellable, no
 * addon icon, and no event handling overridden here.
 */
using UnityEngine;

public class LuckyCoin : ChessmanComponent, IBattleStart
{
	public override int getAddonPriority()
	{
		return -499;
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
		return loc.Get("battleinfo_lucky_coin_title");
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_lucky_coin_desc");
	}
}
