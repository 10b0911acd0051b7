/*
 * A sacrifice variant in which a Hero piece may skip the sacrifice once the summed sp of the
 * hero's leaders reaches baseSp. It reuses SacrificeOrContend's showOblations and
 * showValidPositions and replaces only the condition that chooses between them. Parameter par1
 * sets the sacrifice count and par2 sets the sp threshold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeOrAccumulate : SacrificeOrContend
{
	/// <summary>
	/// The sp threshold, which par2 overrides.
	/// </summary>
	float baseSp = 6;
	
	public SacrificeOrAccumulate()
	{
	}
	
	/// <summary>
	/// Does not call base, so SacrificeOrContend's own par2 meaning is never read. Here par2 parses
	/// as a float.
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
			baseSp = float.Parse(_componentData.param["par2"]);
		}
	}
	
	public override bool canPlay()
	{
		// Dungeon pieces always need their allies, whatever the hero's sp.
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			if (!hasEnoughAllies())
			{
				return false;
			}
			return base.canPlay();
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		
		float spSum = 0f;
		// Null leader slots are skipped. For example, leaders with sp 2 and 3 give a sum of 5.
		for (int i = 0; i < gm.hero.leader.Count; ++i)
		{
			if (gm.hero.leader[i] != null)
			{
				spSum += gm.hero.leader[i].sp;
			}
		}
		
		// Play fails only when both conditions hold. With baseSp 6 and an sp sum of 5, the piece
		// needs enough allies; with a sum of 6 it does not.
		if (spSum < baseSp && !hasEnoughAllies())
		{
			return false;
		}
		
		return base.canPlay();
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_accumulate_title").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", baseSp.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_accumulate_desc").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", baseSp.ToString());
	}
	
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		// The hero's sp is summed even for Dungeon pieces, but for them the camp test below
		// ignores it.
		float spSum = 0f;
		for (int i = 0; i < gm.hero.leader.Count; ++i)
		{
			if (gm.hero.leader[i] != null)
			{
				spSum += gm.hero.leader[i].sp;
			}
		}
		
		// The Dungeon side, or a hero below the threshold, must pick sacrifices. Otherwise the
		// placement squares are shown directly.
		if (_chessman.camp == DCPlayer.Camp.Dungeon || spSum < baseSp)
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
			// No sacrifice flags are shown, so oblationList stays empty and sacrificeOblations
			// returns at once on confirm.
			showValidPositions(gm);
		}
	}
}
