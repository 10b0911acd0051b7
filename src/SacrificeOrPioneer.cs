/*
 * A sacrifice variant in which a Hero piece may skip the sacrifice once the Hero graveyard holds
 * at least baseDeadUnits units. It reuses SacrificeOrContend's showOblations and
 * showValidPositions. Parameter par1 sets the sacrifice count and par2 sets the graveyard
 * threshold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeOrPioneer : SacrificeOrContend
{
	/// <summary>
	/// The graveyard count needed to skip the sacrifice, which par2 overrides.
	/// </summary>
	int baseDeadUnits = 3;
	
	public SacrificeOrPioneer()
	{
	}
	
	/// <summary>
	/// Does not call base, so par2 is parsed here as the graveyard threshold.
	/// </summary>
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		_chessman = chessman;
		_componentData = data as ChessmanComponentData;
		
		_implement = ScriptableObject.CreateInstance("ImpMoveToBattlefield") as ComponentImplement;
	
		if (_componentData.param != null && _componentData.param.ContainsKey("ultimate"))
		{
			_isUltimate = bool.Parse(_componentData.param["ultimate"]);
		}
		
		Dictionary<string, string> dict;
		if (_componentData.param != null && _componentData.param.ContainsKey("param"))
		{
			dict = JsonReader.Deserialize<Dictionary<string, string>>(_componentData.param["param"]);
		}
		else
		{
			dict = null;
		}
		_implement.init(chessman, this, dict);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("par1"))
		{
			oblationAmount = int.Parse(_componentData.param["par1"]);
		}
		
		if (_componentData.param != null && _componentData.param.ContainsKey("par2"))
		{
			baseDeadUnits = int.Parse(_componentData.param["par2"]);
		}
	}
	
	public override bool canPlay()
	{
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			if (!hasEnoughAllies())
			{
				return false;
			}
			return base.canPlay();
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		
		// With a threshold of 3, two dead Hero units still require enough allies, and three do
		// not.
		if (gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero) < baseDeadUnits && !hasEnoughAllies())
		{
			return false;
		}
		
		return base.canPlay();
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_pioneer_title").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", baseDeadUnits.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_pioneer_desc").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", baseDeadUnits.ToString());
	}
	
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		// The Hero graveyard is counted even for Dungeon pieces, so they can skip the sacrifice
		// too once it reaches the threshold.
		int deadUnitNumber = gm.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero);
		
		if (deadUnitNumber < baseDeadUnits)
		{
			if (hasEnoughAllies())
			{
				if (canPlay())
				{
					showOblations(gm);
				}
				else
				{
					gm.stepController.breakSteps();
					showCannotPlayDialog(gm);
				}
			}
			else
			{
				gm.stepController.breakSteps();
				showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
			}
		}
		else
		{
			showValidPositions(gm);
		}
	}
}
