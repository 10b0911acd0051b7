/*
 * A sacrifice variant in which a Hero piece may skip the sacrifice when the Dungeon side has at
 * least enemiesMoreAmount more eligible units than the Hero side. It also provides showOblations
 * and showValidPositions, which its subclasses call from their own enterHandStep. Parameter par1
 * sets the sacrifice count and par2 sets the unit margin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class SacrificeOrContend : SacrificeActionOnPoint
{
	/// <summary>
	/// The required margin of Dungeon units over Hero units, which par2 overrides.
	/// </summary>
	int enemiesMoreAmount = 1;
	
	public SacrificeOrContend()
	{
	}
	
	/// <summary>
	/// Does not call base, so the parent's "amount" key is ignored here, and par1 sets the
	/// sacrifice count instead.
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
			enemiesMoreAmount = int.Parse(_componentData.param["par2"]);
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
		
		// Both sides are counted with the same filter that hasEnoughAllies uses.
		List<Chessman> heroSide = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		List<Chessman> dungeonSide = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// With 5 Dungeon units, 3 Hero units and a margin of 2, the difference is 2, which is not
		// below 2, so the ally check is skipped.
		if ((dungeonSide.Count - heroSide.Count) < enemiesMoreAmount && !hasEnoughAllies())
		{
			return false;
		}
		
		return base.canPlay();
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_contend_title").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", enemiesMoreAmount.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_sacrifice_or_contend_desc").Replace("{par1}", oblationAmount.ToString()).Replace("{par2}", enemiesMoreAmount.ToString());
	}
	
	protected override void enterHandStep ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> heroSide = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		List<Chessman> dungeonSide = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		
		// When the Dungeon side has no units, the sacrifice path is used without comparing counts.
		if (dungeonSide == null || dungeonSide.Count == 0)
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
			if (heroSide == null || heroSide.Count == 0)
			{
				// With no Hero units the difference equals the Dungeon count, so too small a
				// margin ends play here. A Hero piece could not sacrifice anyway, since it would
				// have no allies whenever oblationAmount is at least 1.
				if (dungeonSide.Count < enemiesMoreAmount)
				{
					gm.stepController.breakSteps();
					showCannotPlayDialog(gm, DCLocalization.instance.Get("bf_not_enough_unit_for_sacrifice"));
				}
				else
				{
					showValidPositions(gm);
				}
			}
			else
			{
				if ((dungeonSide.Count - heroSide.Count) < enemiesMoreAmount)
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
	}
	
	/// <summary>
	/// Either the sacrifice flags or the enable flags may have been shown in the hand step, so both
	/// are hidden.
	/// </summary>
	protected override void leaveHandStep(Step nextStep)
	{
		if (oblationFlagList != null)
		{
			GamePlayManager gm = GamePlayManager.instance;
			
			gm.prefabCenter.hideGamePlayFlags(oblationFlagList);
			oblationFlagList.Clear();
		}
		GamePlayManager.instance.prefabCenter.hideGamePlayFlags(enableFlagList);
	}
	
	protected void showOblations(GamePlayManager gm)
	{
		// Places one sacrifice flag on each eligible ally of the piece's camp, the same way the
		// base enterHandStep does.
		List<Chessman> unitList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		oblationFlagList = gm.prefabCenter.getGamePlayFlags(unitList.Count, GamePlayFlag.Style.Sacrifice);
		
		for (int i = 0, iend = unitList.Count; i < iend; ++i)
		{
			GamePlayFlag flag = oblationFlagList[i];
			flag.point = unitList[i].point;
			flag.transform.localPosition = gm.bf.pointToLocalPosition(flag.point); 
			
			UEHSacrificeFlag handler = new UEHSacrificeFlag();
			handler.init(this, false);
			flag.setHandler(handler);
		}
	}
	
	protected void showValidPositions(GamePlayManager gm)
	{
		// No units are removed temporarily here because nothing is being sacrificed. An empty
		// result ends play with the generic dialog.
		List<Vector3> validPoints = _implement.getValidPoints();
		if (validPoints == null || validPoints.Count == 0)
		{
			gm.stepController.breakSteps();
			showCannotPlayDialog(gm);
		}
		else
		{
			int pointCount = validPoints.Count;
			enableFlagList = gm.prefabCenter.getGamePlayFlags(pointCount, GamePlayFlag.Style.Enable);
			for (int i = 0; i < pointCount; ++i)
			{
				GamePlayFlag flag = enableFlagList[i];
				flag.point = validPoints[i];
				flag.transform.localPosition = gm.bf.pointToLocalPosition(validPoints[i]); 
				
				UEHEnableFlag handler = new UEHEnableFlag();
				handler.init(this);
				flag.setHandler(handler);
			}
		}
	}
}
