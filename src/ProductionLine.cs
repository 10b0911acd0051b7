/*
 * Runs the SummonRetinue summon at battle start, but only while this unit is alive, summonData is
 * set and effect is CircularLightWall; other effect values do nothing here. eternal makes the
 * component non-dispellable and appends the no-dispel text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductionLine : SummonRetinue, IBattleStart
{
	private bool eternal = false;

	protected override void initParam(Dictionary<string, string> param)
	{
		// The base parameters are parsed first; this class only adds eternal.
		base.initParam(param);
		if(param != null)
		{
			if(param.ContainsKey("eternal"))
			{
				eternal = bool.Parse(param["eternal"]);
			}
		}
	}

	public override bool canBeDispelled()
	{
		return !eternal;
	}

	public override string getBattleDescription()
	{
		if(eternal)
		{
			return base.getBattleDescription() + DCLocalization.instance.Get("battleinfo_no_dispel");
		}
		else
		{
			return base.getBattleDescription();
		}
	}

	protected override void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		if(_chessman.hp > 0 && summonData != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			if(effect == "CircularLightWall")
			{
				yield return StartCoroutine(circularLightWallSummonFlow(gm));
			}
		}
		yield return null;
	}
}
