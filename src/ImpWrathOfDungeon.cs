/*
 * Implements an action that instantly kills a few random enemies. getCandidates collects opposing
 * chessmen under the ImmuneLeaderSkill filter, minus elites and any holding a LoseMoraleOnLeave
 * component, and the action is playable only while that list is non-empty. On confirm the SP cost
 * is paid and up to amount candidates are drawn at random without repeats. performAnimation then
 * flashes them, zeroes their HP and hands them to the dead flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpWrathOfDungeon : ComponentImplement
{
	/// <summary>
	/// -1 by default, meaning no SP is taken.
	/// </summary>
	private int costSP = -1;
	private int amount = 2;
	
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string,string> param)
	{
		base.init(chessman, action, param);
		
		if (param != null)
		{
			if (param.ContainsKey("actionSP")) costSP = int.Parse(param["actionSP"]);
			if (param.ContainsKey("amount")) amount = int.Parse(param["amount"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_wrath_of_dungeon_title");
	}
	
	public override int getActionSP()
	{
		return costSP;
	}
	
	public override bool canDoAction()
	{
		GamePlayManager gm = GamePlayManager.instance;
		return getCandidates(gm).Count > 0;
	}
	
	public override List<Vector3> getValidPoints()
	{
		return GamePlayManager.instance.bf.unitController.getFullMapPoints();
	}
	
	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getValidPoints();
	}
	
	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}
	
	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		int sp = getActionSP();
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) _chessman.sp -= sp;
		
		List<Chessman> candidates = getCandidates(gm);
		List<Chessman> targets = new List<Chessman>(amount);
		
		// Draws without replacement: with amount 2 and five candidates, two distinct ones are
		// taken; with one candidate, only that one.
		for (int i = 0; i < amount && candidates.Count > 0; ++i)
		{
			int r = UnityEngine.Random.Range(0, candidates.Count);
			targets.Add(candidates[r]);
			candidates.RemoveAt(r);
		}
		
		yield return gm.StartCoroutine(performAnimation(gm, targets));
	}
	
	private IEnumerator performAnimation(GamePlayManager gm, List<Chessman> candidates)
	{
		float duration = 1.0f;
		// The one-second shake runs alongside the flashes and is not awaited.
		gm.StartCoroutine(gm.uiController.shakeScreen(duration, new Vector3(-0.05f, -0.05f)));
		
		for (int i = 0; i < candidates.Count; ++i)
		{
			GameObject fx = gm.resourcePool.getNextObject("flash fx");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(candidates[i].point));
		}
		
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		yield return wait;
		
		for (int i = 0; i < candidates.Count; ++i)
		{
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, candidates[i]);
			
			// Kills by setting HP to zero and queuing the death with default damage data, not
			// through takeDamage.
			candidates[i].hp = 0;
			gm.deadFlow.addDeadChessman(candidates[i], damageData);
		}
		
		yield return wait;
	}
	
	private List<Chessman> getCandidates(GamePlayManager gm)
	{
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(
				gm.getPlayer(_chessman.camp).againstCamp,
				UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (chessmanList == null) return new List<Chessman>();
		
		List<ILeaveBattlefield> leaveEventList;
		// Walks backwards so that RemoveAt does not shift entries not yet visited; the break stops
		// after one removal, so index i is never removed twice.
		for (int i = chessmanList.Count - 1; i >= 0; --i)
		{
			if (chessmanList[i].cm.isElite())
			{
				chessmanList.RemoveAt(i);
			}
			else if ((leaveEventList = chessmanList[i].getComponents<ILeaveBattlefield>()) != null)
			{
				for (int j = 0; j < leaveEventList.Count; ++j)
				{
					if (leaveEventList[j] is LoseMoraleOnLeave)
					{
						chessmanList.RemoveAt(i);
						break;
					}
				}
			}
		}
		
		return chessmanList;
	}
}
