/*
 * Gives its chessman a two-state mood, where Excited carries the FirstAttack condition and
 * Melancholy carries Stealth. On entering the battlefield the state is chosen at random. At each
 * battle end a living chessman teleports to a random free cell, or its own cell, that lies within
 * diagonal reach of an enemy. It then flips state and heals by healPower if it is hurt. setState
 * is the one place that swaps the conditions and re-sorts units, which keeps the field and the
 * conditions in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SickGame : ChessmanComponent, IDidEnterBattlefield {

	public enum SickState {
		Excited = 0,
		Melancholy = 1
	};
	
	/// <summary>
	/// This defaults to Excited (0), but no condition is attached until setState first runs.
	/// </summary>
	private SickState sickState;
	/// <summary>
	/// This is the hp restored after each move, and it is also the {num} shown in the description.
	/// </summary>
	private int healPower = 1;
	
	#region ChessmanComponent implementation
	public override string getAddonIconName() {
		return null;
	}
	
	public override string getBattleTitle() {
		DCLocalization localization = DCLocalization.instance;
		// Outside battle the title is neutral, because the state only matters once the chessman is
		// on the field.
		if (_chessman.inBattle) {
			if (sickState == SickState.Excited) {
				return localization.Get("battleinfo_sick_game_title_excited");
			} else {
				return localization.Get("battleinfo_sick_game_title_melancholy");
			}
		} else {
			return localization.Get("battleinfo_sick_game_title");
		}
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_sick_game_desc").Replace("{num}", healPower.ToString());
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		// A dead chessman neither moves nor changes mood.
		if (_chessman.hp <= 0) {
			yield break;
		}
		
		if (e.type == Type.BattleEnd) {
			// Move
			Vector3 nextPosition = Vector3.zero;
			if (tryGetNextPosition(out nextPosition)) {
				yield return StartCoroutine(moveFlow(nextPosition));
			}
		}
		else {
			// The only other registered event is DidEnterBattlefield, and only this chessman's own
			// entry changes the mood.
			Chessman c = e.sender as Chessman;
			if (c == _chessman) {
				// Change state
				int randomState = Random.Range(0, 2);
				// The upper bound of the integer Random.Range is exclusive, so this yields 0 or 1,
				// which is Excited or Melancholy.
				setState((SickState)randomState);
			}
		}
		yield return null;
	}
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;

		gm.eventCenter.register(Type.DidEnterBattlefield, this);
		gm.eventCenter.register(Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;

		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
		gm.eventCenter.unregister(Type.BattleEnd, this);
	}
	#endregion

	public SickState getState() {
		return this.sickState;
	}
	
	private IEnumerator moveFlow(Vector3 targetPoint) {
		GamePlayManager gm = GamePlayManager.instance;

		// Disappear
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman disappear", false));

		// Appear
		GameObject fx = gm.resourcePool.getNextObject("drop").placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targetPoint, 0.0f));
		// The sprite is moved on screen first, and the unit controller records the new point only
		// after the appear animation.
		_chessman.transform.localPosition = gm.bf.pointToLocalPosition(targetPoint, 0.0f);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation("chessman appear", true));
		
		gm.bf.unitController.moveChessman(_chessman, targetPoint);
		
		// Every move flips the mood, which swaps FirstAttack and Stealth.
		if (sickState == SickState.Excited) {
			setState(SickState.Melancholy);
		}
		else {
			setState(SickState.Excited);
		}
		
		// Heal
		if (_chessman.hp < _chessman.maxHp) {
			yield return StartCoroutine(healAnimation(gm));
		}
		
		// This runs after the move, the state change and any heal have all finished.
		gm.bf.unitController.postUnitPositionChange();
	}
	
	private IEnumerator healAnimation(GamePlayManager gm) {
		// Perform healing
		_chessman.attackingDepth();
		string anim = _chessman.attackAnimationName(Vector3.zero);
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(anim, false));
		
		GameObject fx = gm.resourcePool.getNextObject("circular light").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		
		// There is about 0.95 seconds in total between placing the light and raising hp.
		yield return new WaitForSeconds(0.75f);
		
		_chessman.hp += healPower;
		
		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
		number.transform.localPosition = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
		number.label.text = string.Format("{0}", healPower);
		number.jump();
		
		fx.GetComponent<ParticleSystem>().Stop();
		
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// The wait lasts just past the 0.2 second sprite revert.
		yield return new WaitForSeconds(0.21f);
	}
	
	private bool tryGetNextPosition(out Vector3 targetPosition) {
		GamePlayManager gm = GamePlayManager.instance;
		
		// Take an enemies snapshot
		DCPlayer.Camp theCamp = gm.getPlayer(_chessman.camp).againstCamp;
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(theCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		
		targetPosition = Vector3.zero;
		
		// No enemies
		if (enemies == null || enemies.Count == 0) {
			return false;
		}
				
		// Take a summon points snapshot
		List<Vector3> points = gm.bf.unitController.getEmptyPoints();
		// Adding the current point lets the chessman stay in place when that cell is best placed.
		points.Add(_chessman.point); // Consider current position, too.
		
		// Distance of a diagonal neighbor is sqrt(2)
		float diagonalDistance = Vector3.Distance(Vector3.zero, new Vector3(1.0f, 1.0f));
		
		// Filter out the points that's far away from enemies
		for (int i=(points.Count-1);i>=0;--i) {
			float minDistance = 99.0f;
			for (int j=0;j<enemies.Count;++j) {
				minDistance = Vector3.Distance(points[i], enemies[j].point);
				if (minDistance <= diagonalDistance) {
					break;
				}
			}
			if (minDistance > diagonalDistance) {
				points.RemoveAt(i);
			}
		}
		if (points.Count == 0) {
			// With no candidate cell, no move happens, so neither the state flip nor the heal runs
			// that battle end.
			return false;
		}
		
		int targetIndex = Random.Range(0, points.Count);
		targetPosition = points[targetIndex];

		return true;
	}
	
	private void setState(SickState newState) {
		ConditionData firstAttackData = new ConditionData();
		firstAttackData.name = "FirstAttack";
		ConditionData stealthData = new ConditionData();
		stealthData.name = "Stealth";
		
		// The opposite condition is looked up by name and removed before the new one is added.
		if (newState == SickState.Excited) {
			_chessman.cm.removeCondition(_chessman.cm.findCondition(stealthData));
			_chessman.cm.addCondition(firstAttackData, null);
		}
		else {
			_chessman.cm.removeCondition(_chessman.cm.findCondition(firstAttackData));
			_chessman.cm.addCondition(stealthData, null);
		}

		sickState = newState;
		// Units are re-sorted after the conditions change.
		GamePlayManager.instance.bf.unitController.sortByOrder();
	}
}
