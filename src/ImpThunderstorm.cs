/*
 * Implements an SP-costing action that strikes enemies with lightning. The whole map is both the
 * valid target set and the shown action area, and the chosen point goes unused. onConfirmPoint
 * pays the cost and passes amount and power to MagicMissile.getBulletTargets to pick targets from
 * the opposing camp. It then plays either a lone explosion or the staggered attack, and finally
 * starts the event center's queued events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpThunderstorm : ComponentImplement
{
	private WaitForSeconds waitLightning = new WaitForSeconds(0.1f);
	/// <summary>
	/// The default of -1 means no SP is taken, because only a positive cost is deducted, and only
	/// from a leader.
	/// </summary>
	private int			costSP	= -1;
	private float		power	= 1.0f;
	private int			amount	= 4;
	
	private string		battleTitleKey = "battleinfo_thunderstorm_title";
	
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string,string> param)
	{
		base.init(chessman, action, param);
		
		if (param != null)
		{
			if (param.ContainsKey("battleTitleKey")) battleTitleKey = param["battleTitleKey"];
			if (param.ContainsKey("actionSP")) costSP = int.Parse(param["actionSP"]);
			if (param.ContainsKey("power")) power = float.Parse(param["power"]);
			if (param.ContainsKey("amount")) amount = int.Parse(param["amount"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get(battleTitleKey);
	}
	
	public override string getBattleDescription()
	{
		string str = DCLocalization.instance.Get("battleinfo_thunderstorm_desc");
		// Fills {power} and {num} in the localized text with the current power and strike count.
		return str.Replace("{power}", power.ToString()).Replace("{num}", amount.ToString());
	}
	
	public override string getIconSpriteName()
	{
		return "action thunderstorm";
	}
	
	public override int getActionSP()
	{
		return costSP;
	}
	
	public override bool canDoAction()
	{
		return true;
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
		
		List<Chessman> targets = MagicMissile.getBulletTargets(
										gm,
										gm.getPlayer(_chessman.camp).againstCamp,
										_chessman,
										_action as IAddon,
										amount,
										power);
		
		if (targets == null || targets.Count == 0)
		{
			yield return gm.StartCoroutine(noEnemyFlow(gm));
		}
		else
		{
			yield return gm.StartCoroutine(attackFlow(gm, targets));
		}
		
		// Runs after whichever flow was chosen, whether or not anything was hit.
		yield return gm.StartCoroutine(gm.eventCenter.startEvent());
	}
	
	private IEnumerator noEnemyFlow(GamePlayManager gm)
	{
		float duration = 1.5f;
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject fx = gm.resourcePool.getNextObject("pl eletric explosion 02");
		fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));
		
		yield return gm.StartCoroutine(gm.uiController.shakeScreen(duration));
	}
	
	private IEnumerator attackFlow(GamePlayManager gm, List<Chessman> targets)
	{
		yield return new WaitForSeconds(0.5f);
		
		GameObject fx = gm.resourcePool.getNextObject("pl eletric explosion 02");
		fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));
		
		float timeForLast = 1.0f;
		float delay = 0.5f;
		// The shake lasts half a second per target plus one second, and at least 1.5 s: four
		// targets give 3 s, one target gives 1.5 s.
		float totalDuration = delay * (float)targets.Count + timeForLast;
		
		gm.StartCoroutine(gm.uiController.shakeScreen(Mathf.Max(1.5f, totalDuration)));
		
		IAddon attackerAddon = _action as IAddon;
		WaitForSeconds waitDelay = new WaitForSeconds(delay);
		
		for (int i = 0; i < targets.Count; ++i)
		{
			GameObject lightning = gm.resourcePool.getNextObject("lightning ground");
			lightning.placeIn(gm.bf.effectFolder, targetEffectPosition(gm, targets[i]));
			
			// Each hit runs on its own and is not awaited, so strikes overlap; the timeForLast
			// wait after the loop gives the last hit time to play out.
			gm.StartCoroutine(attackOne(gm, attackerAddon, targets[i]));
			
			yield return waitDelay;
		}
		
		yield return new WaitForSeconds(timeForLast);
	}
	
	private IEnumerator attackOne(GamePlayManager gm, IAddon attackerAddon, Chessman target)
	{
		// Damage lands 0.1 s after that target's lightning appears.
		yield return waitLightning;
		
		Hashtable damage = gm.eventCenter.getDefaultDamageData(_chessman, attackerAddon, target);
		damage["power"] = power;
		
		// Damage is sent as coming from just above the target's own tile.
		Vector3 fromPosition = gm.bf.pointToLocalPosition(target.point) + Vector3.up;
		yield return gm.StartCoroutine(target.takeDamage(fromPosition, damage));
	}
	
	private Vector3 targetEffectPosition(GamePlayManager gm, Chessman target)
	{
		// Scatters each bolt up to 64 units from the tile centre in any direction.
		Vector3 offset = UnityEngine.Random.insideUnitSphere * 64f;
		return gm.bf.pointToLocalPosition(target.point) + offset;
	}
}
