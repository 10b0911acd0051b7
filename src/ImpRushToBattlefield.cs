using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// Rush to battlefield.
///
/// action = DemonCharge {
/// 		id=30001
/// 		titleKey="battleinfo_rush_to_battlefield_title"
/// 		descriptionKey="battleinfo_rush_to_battlefield_desc"
/// 		actionSP="10"
/// 		iconSprite="action rush to battlefield"
/// 		chessman:FigureC1()
/// 		chessman:DemonChargeSummon() {
/// 			id="20001"
/// 		}
/// 	}
/// </summary>
public class ImpRushToBattlefield : ComponentImplement
{
	/// <summary>
	/// Filled only from init params; any key left out stays null or at its default.
	/// </summary>
	string battleTitleKey;
	string battleDescKey;
	string iconSprite;
	string targetId;
	/// <summary>
	/// Stays -1 when actionSP is absent, and onConfirmPoint charges nothing for a non-positive
	/// cost.
	/// </summary>
	int costSP = -1;
	ChessmanData chessmanData;
	List<IUnitCombat> _combats;

	/// <summary>
	/// This will be called only once, is more like a constructor
	/// </summary>
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);

		// With a null param, chessmanData stays null, and the summon-point and combat lookups
		// below dereference it.
		if (param != null)
		{
			if (param.ContainsKey("battleTitleKey"))
			{
				battleTitleKey = param["battleTitleKey"];
			}

			if (param.ContainsKey("battleDescKey"))
			{
				battleDescKey = param["battleDescKey"];
			}

			if (param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}

			if (param.ContainsKey("iconSprite"))
			{
				iconSprite = param["iconSprite"];
			}

			if (param.ContainsKey("id"))
			{
				targetId = param["id"];
			}
			else
			{
				Debug.LogWarning("[ImpRushToBattlefield][init] TargetId is required");
				// "0" is only a fallback id so the chessman-data lookup still runs; which unit it
				// maps to depends on loaded data.
				targetId = "0";
			}

			chessmanData = ResourceLoader.instance.getChessmanData(targetId);
		}
	}

	public override string getBattleTitle ()
	{
		return DCLocalization.instance.Get(battleTitleKey);
	}

	public override string getBattleDescription ()
	{
		return DCLocalization.instance.Get(battleDescKey);
	}

	public override string getIconSpriteName ()
	{
		return iconSprite;
	}

	public override int getActionSP ()
	{
		return costSP;
	}

	/// <summary>
	/// Can cost sp point on field.
	/// </summary>
	public override bool canDoAction()
	{
		// The action is playable only while at least one block can take the summoned unit.
		return getValidPoints().Count > 0;
	}

	public override List<Vector3> getValidPoints()
	{
		GamePlayManager gm = GamePlayManager.instance;
		return gm.bf.unitController.getValidSummonPoints(chessmanData, _chessman.camp);
	}

	/// <summary>
	/// Return all unit combats chessman can take on map.
	/// </summary>
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		// The combat list is built once and cached, so later calls reuse the same components.
		List<IUnitCombat> combats = this.getCombats();

		if (combats != null && combats.Count > 0)
		{
			// The first combat's list is returned and then grown with AddRange, so it must be a
			// list the combat doesn't keep reusing.
			List<Vector3> result = null;
			for(int i =0, max = combats.Count; i < max; i++)
			{
				if (result == null)
				{
					result = combats[i].getActionArea(fromPoint);
				}
				else
				{
					result.AddRange(combats[i].getActionArea(fromPoint));
				}
			}

			return result;
		}

		// Null, not an empty list, when the unit has no combat components; callers must check for
		// null.
		return null;
	}

	/// <summary>
	/// Text shown when the action cannot be played.
	/// </summary>
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}

	/// <summary>
	/// Put the chessman on block
	/// </summary>
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int sp = this.getActionSP();
		// cost points.
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			// Only a leader pays, and only a positive cost is subtracted; no check here that sp
			// stays non-negative.
			_chessman.sp -= sp;
		}

		yield return gm.StartCoroutine(gm.summonFlow.startRushFlow(_chessman, chessmanData, placeOn));
	}

	/// <summary>
	/// Creates the list of all combat bahaviour.
	/// </summary>
	List<IUnitCombat> getCombats ()
	{
		if (_combats == null)
		{
			// The components are added to the caster's tempFolder so their getActionArea can run
			// before the unit exists on the board.
			List<ChessmanComponentData> combatComponents = chessmanData.getComponents<IUnitCombat>();
			if (combatComponents != null)
			{
				_combats = new List<IUnitCombat>(combatComponents.Count);
				for (int i = 0, max = combatComponents.Count; i < max; i++)
				{
					ChessmanComponent c = _chessman.tempFolder.AddComponent(Type.GetType(combatComponents[i].name)) as ChessmanComponent;
					c.onAddToChessman(_chessman, combatComponents[i], null);
					_combats.Add(c as IUnitCombat);
				}
			}
		}
		return _combats;
	}
}
