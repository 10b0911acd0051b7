/*
 * Summons the unit named by summonId onto a free block, using ChessmanData looked up from
 * ResourceLoader. Valid points come from the unit controller's summon check for that data and the
 * caster's camp, and the action is playable only when at least one exists. The action area is
 * previewed by attaching the summon's combat components to the caster's temp folder and merging
 * their areas. On confirm, a leader pays the SP cost and the falling summon flow runs for the
 * caster's player.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class ImpSummonUnit : ComponentImplement
{
	
	private string battleTitle;
	private string battleDesc;
	/// <summary>
	/// With the default of 0 no SP is taken, since onConfirmPoint subtracts only a positive cost.
	/// </summary>
	private int actionSP = 0;
	private string iconSprite = "action fireball";
	private string summonId = "1";


	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		
		// Title and description are localized once here and cached. param is indexed without a
		// null check, so it must not be null, though every key is optional.
		DCLocalization localization = DCLocalization.instance;
		
		if (param.ContainsKey("battleTitleKey"))
			battleTitle = localization.Get(param["battleTitleKey"]);
		
		if (param.ContainsKey("battleDescKey"))
			battleDesc = localization.Get(param["battleDescKey"]);
		
		if (param.ContainsKey("actionSP")) 
			actionSP = int.Parse(param["actionSP"]);
		
		if (param.ContainsKey("iconSprite"))
			iconSprite = param["iconSprite"];
		
		if (param.ContainsKey("summonId"))
			summonId = param["summonId"];
	}
	
	
	public override string getBattleTitle ()
	{
		return battleTitle;
	}
	
	public override string getBattleDescription ()
	{
		return battleDesc;
	}
	
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get("bf_no_space_to_summon");
	}
	
	public override string getIconSpriteName ()
	{
		return iconSprite;
	}
	
	public override int getActionSP ()
	{
		return actionSP;
	}
	
	/**
	 * Can cost sp point on field, ignore the surrounding units
	 */
	public override bool canDoAction ()
	{
		return getValidPoints().Count > 0;
	}
	
	/**
	 * Return all valid points
	 */
	public override List<Vector3> getValidPoints ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		// The summon data is looked up again on every call rather than stored.
		ChessmanData chessman = ResourceLoader.instance.getChessmanData(this.summonId);
		return gm.bf.unitController.getValidSummonPoints(chessman, _chessman.camp);
	}

	/// <see cref="ComponentImplement.getActionArea(Vector3)"/>
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		List<IUnitCombat> componentList = this.getCombats();
		if (componentList != null)
		{
			// The first component's list becomes the accumulator and later areas are appended to
			// it, so overlapping areas give duplicate points. If there are no components, result
			// stays null and null is returned.
			List<Vector3> result = null;
			for(int i =0, max = componentList.Count; i < max; i++)
			{
				if (result == null)
				{
					result = componentList[i].getActionArea(fromPoint);
				}
				else
				{
					result.AddRange(componentList[i].getActionArea(fromPoint));
				}
			}
			
			return result;
		}
		
		return null;
	}
	
	/**
	 * Put the chessman on block
	 */
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int sp = this.getActionSP();
		// cost points.
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			_chessman.sp -= sp;
		}

		yield return gm.StartCoroutine(this.summonFlow(gm, placeOn));
	}
	#region
	/**
	 * Put the chessman on the board
	 */
	private IEnumerator summonFlow (GamePlayManager gm, Vector3 placeOn)
	{
		// The caster's camp picks the player who owns the summon, and the data is fetched again
		// from summonId.
		yield return gm.StartCoroutine(gm.summonFlow.startFallingFlow(gm.getPlayer(_chessman.camp), _chessman, ResourceLoader.instance.getChessmanData(summonId), placeOn));
	}

	private List<IUnitCombat> getCombats ()
	{
		// Clearing the temp folder first keeps components from earlier calls from piling up,
		// because each call adds a fresh set.
		_chessman.clearTempFolder();
		ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(this.summonId);
		List<ChessmanComponentData> combatComponents = chessmanData.getComponents<IUnitCombat>();
		if (combatComponents != null)
		{
			List<IUnitCombat> _combats = new List<IUnitCombat>(combatComponents.Count);
			for (int i = 0, max = combatComponents.Count; i < max; i++)
			{
				// The component class is resolved from the name in the data, then bound to the
				// caster through onAddToChessman.
				ChessmanComponent c = _chessman.tempFolder.AddComponent(Type.GetType(combatComponents[i].name)) as ChessmanComponent;
				c.onAddToChessman(_chessman, combatComponents[i], null);
				_combats.Add(c as IUnitCombat);
			}
			
			return _combats;
		}
		return null;
	}	
	
	#endregion
}
