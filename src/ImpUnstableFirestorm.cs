/*
 * Variant of ImpFireStorm with its own power, text and icon. Its target list is every chessman
 * under the ImmuneLeaderSkill filter, fetched without a camp argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImpUnstableFirestorm : ImpFireStorm
{
	private float power = 3f;

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string,string> param)
	{
		// Base init runs first, so these parsed values replace any it set; power defaults to 3.
		base.init(chessman, action, param);
		if (param != null)
		{
			if (param.ContainsKey("actionSP")) costSP = int.Parse(param["actionSP"]);
			if (param.ContainsKey("power")) power = float.Parse(param["power"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_unstable_firestorm_title");
	}
	
	public override string getBattleDescription()
	{
		string str = DCLocalization.instance.Get("battleinfo_unstable_firestorm_desc");
		return str.Replace("{power}", power.ToString());
	}
	
	public override string getIconSpriteName()
	{
		return "action firestorm";
	}
	
	protected override float getPower()
	{
		return power;
	}
	
	protected override List<Chessman> getTargetList(GamePlayManager gm)
	{
		return gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
	}
}
