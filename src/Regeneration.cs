/// <summary>
/// A `Heal` variant whose battle-end heal targets only the owner, skipping when its hp is at or
/// above `maxHp`. The nearby-ally list it receives is ignored.
/// </summary>
public class Regeneration : Heal
{
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_regeneration_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_regeneration_desc").Replace("{num}", amount.ToString());
	}

	protected override Chessman getHealTarget(System.Collections.Generic.List<Chessman> allise)
	{
		if (_chessman.hp >= _chessman.maxHp)
		{
			return null;
		}
		return _chessman;
	}
}
