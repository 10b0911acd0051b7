/*
 * Deals one ranged hit when its piece enters the battlefield. On its own DidEnterBattlefield
 * event, attack picks a random living enemy from the near enemies. A "sonic" effect tweens from
 * this piece to the target at 480 units per second, and the flow waits for that flight before
 * showing a hit effect and applying damage. The damage power is a random whole number between the
 * configured minimum and maximum.
 */
using UnityEngine;
using System.Collections;

public class Assault : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Damage bounds; overridable through "minPower" and "maxPower". Both are truncated to int when
	/// rolled.
	/// </summary>
	private float minPower = 1f;
	private float maxPower = 3f;
	
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		
		// _componentData is dereferenced without a null check; only a null param map is tolerated.
		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey("minPower")) {
				minPower = float.Parse(_componentData.param["minPower"]);	
			}
			
			if (_componentData.param.ContainsKey("maxPower")) {
				maxPower = float.Parse(_componentData.param["maxPower"]);
			}
		}
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_assault_title");
	}
	
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_assault_desc")
			.Replace("{min}", System.Convert.ToString(minPower))
			.Replace("{max}", System.Convert.ToString(maxPower));
	}
	

	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		Chessman c = e.sender as Chessman;
		
		// Fires only for this component's own piece entering while alive; events from other pieces
		// fall through.
		if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0) {
			yield return StartCoroutine(attack(_chessman));
		}		
		
		
		yield return null;
	}


	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}


	private IEnumerator attack(Chessman attackingChessman) {
		
		var gm = GamePlayManager.instance;
		
		var enemyList = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, 
			UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		// Removes dead entries backwards so indices stay valid; if none remain, no attack happens.
		for (int i = enemyList.Count - 1; i >= 0; i--) {
			if (enemyList[i].hp <= 0) {
				enemyList.RemoveAt(i);
			}
		}
		
		if (enemyList.Count > 0) {
			var target = enemyList[UnityEngine.Random.Range(0, enemyList.Count)];
			
			Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
			Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0f);
			
			var fx = gm.resourcePool.getNextObject("sonic");
			fx.placeIn(gm.bf.effectFolder, startPosition);
			// Turns the effect to lie along the line between the two positions, using Vector3.back
			// as the up direction.
			fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
			
			float speed = 480;
			// Flight time scales with distance: 240 units at speed 480 takes 0.5s, and the wait
			// below matches it so the hit lands as the effect arrives.
			float duration = Vector3.Distance(startPosition, endPosition) / speed;
			
			DCTweenPosition.Begin(fx, duration, endPosition);
			yield return new WaitForSeconds(duration);
			
			fx.GetComponent<ParticleSystem>().Stop(true);
			
			// fx
			GameObject hitFx = gm.resourcePool.getNextObject("hit");
			hitFx.placeIn(gm.bf.effectFolder, endPosition);
			
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(attackingChessman, this, target);
			// Random.Range with ints excludes the upper bound, hence the +1. Defaults 1 and 3 give
			// 1, 2 or 3; a max of 2.9 truncates to 2.
			damageData["power"] = (float)Random.Range((int)minPower, (int)maxPower + 1);
			yield return StartCoroutine(target.takeDamage(attackingChessman, damageData));
		}
		
		
		yield return null;
	}
}
