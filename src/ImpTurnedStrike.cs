/*
 * Implements an action that turns a chosen chessman's own power against it. Valid targets are
 * chessman positions under a filter picked by the caster's camp, and the action area is only the
 * picked point. On confirm the SP cost is paid and a sonic effect flies from caster to target. If
 * the target still has HP, it takes damage equal to its own power, and then queued events run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpTurnedStrike : ComponentImplement
{
	/// <summary>
	/// Costs 3 SP by default, overridable by actionSP; the cost is deducted only from a leader.
	/// </summary>
	private int costSP = 3;
	
	
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string,string> param)
	{
		base.init(chessman, action, param);
		
		if (param != null)
		{
			if (param.ContainsKey("actionSP")) costSP = int.Parse(param["actionSP"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_turned_strike_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_turned_strike_desc");
	}
	
	public override string getIconSpriteName()
	{
		return "action turned strike";
	}
	
	public override int getActionSP()
	{
		return costSP;
	}
	
	public override bool canDoAction()
	{
		// A Dungeon caster uses the ImmuneLeaderSkill filter level and any other caster uses
		// Regular; getValidPoints and onConfirmPoint repeat the same split.
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
		}
		else
		{
			return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
		}
	}
	
	public override List<Vector3> getValidPoints()
	{
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else
		{
			return GamePlayManager.instance.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.Regular);
		}
	}
	
	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<Vector3> result = new List<Vector3>();
		result.Add(fromPoint);
		return result;
	}
	
	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}
	
	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		int cost = getActionSP();
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) _chessman.sp -= cost;
		
		Chessman target = null;
		bool isChessmanGot = false;
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else
		{
			isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
		}
		
		if (isChessmanGot)
		{
			float speed = 960f;
			Vector3 startPosition = gm.bf.getLocalPositionByChessman(_chessman);
			Vector3 endPosition = gm.bf.pointToLocalPosition(target.point);
			
			GameObject fx = gm.resourcePool.getNextObject("sonic");
			fx.placeIn(gm.bf.effectFolder, startPosition);
			
			// Points the effect's forward axis along start minus end, with Vector3.back as up.
			fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
			
			// Travels at 960 units per second: a 480-unit gap takes 0.5 s, and the wait below
			// matches the tween.
			float duration = Vector3.Distance(startPosition, endPosition) / speed;
			
			DCTweenPosition.Begin(fx, duration, endPosition);
			
			yield return new WaitForSeconds(duration);
			
			fx.GetComponent<ParticleSystem>().Stop();
			
			GameObject hitFx = gm.resourcePool.getNextObject("flash fx");
			hitFx.placeIn(gm.bf.effectFolder, endPosition);
			
			yield return new WaitForSeconds(0.5f);
			
			// The target may have died during the flight and flash; in that case no damage is
			// dealt and no event run starts.
			if (target.hp > 0)
			{
				Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, target);
				// Uses the target's own power, so the hit grows with the target's strength.
				damageData["power"] = target.power;
				yield return gm.StartCoroutine(target.takeDamage(_chessman, damageData));
				
				yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			}
		}
		else
		{
			Debug.LogError("[ImpTurnedStrike] Cannot find any chessman on " + placeOn.ToString());
			yield return null;
		}
	}
}
