/*
 * Ends the battle at a final turn. On each StageStart of the Hero camp it compares the current
 * turn number with finalTurn: it shows a warning two turns before and one turn before, and on the
 * final turn it runs a finishing sequence. finalTurn comes from the dungeon data when that value
 * is non-zero, otherwise from the "defaultTurn" param, otherwise it stays at 30. The finishing
 * sequence plays an ultimate animation and drops a system hero unit onto board point (2,2). It
 * scatters every unit outward ring by ring, sets the dungeon's camp hp to zero, and calls
 * checkCampHp after the screen shake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalTurnCountDown : ChessmanComponent, IStageStart {
	
	/// <summary>
	/// Stays 30 when neither the dungeon data nor the param gives a non-zero turn.
	/// </summary>
	private int finalTurn = 30;
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		BattlefieldData bfdata = GamePlayManager.instance.getBattlefieldData();
		if (bfdata == null) {
			// With no battlefield data the turn checks compare against -3, -2 and -1.
			finalTurn = -1;
			return;
		}
		DungeonData ddata = bfdata.dungeonData;
		if (ddata != null && ddata.finalTurn != 0) {
			finalTurn = ddata.finalTurn;
		} else if (_componentData.param != null && _componentData.param.ContainsKey("defaultTurn")) {
			// int.Parse throws on a non-numeric string, and a value of "0" leaves the current
			// finalTurn unchanged.
			int ft = int.Parse(_componentData.param["defaultTurn"]);
			if (ft != 0) {
				finalTurn = ft;
			}
		}
	}
	
	public override IEnumerator onReceiveEvent (GPEvent e) {
		DCPlayer.Camp camp = (DCPlayer.Camp)e.data["camp"];
		
		if (camp == DCPlayer.Camp.Hero) {
			GamePlayManager gm = GamePlayManager.instance;
			DCLocalization l10n = DCLocalization.instance;
			// Example: with finalTurn 30, turn 28 shows battle_final_turn_2, turn 29 shows
			// battle_final_turn_1, and turn 30 shows battle_final_turn_0 and then runs finishGame.
			if (gm.currentTurnNumber == finalTurn - 2) {
				yield return StartCoroutine(showDialog(gm, l10n.Get("battle_final_turn_2")));
			} else if (gm.currentTurnNumber == finalTurn - 1) {
				yield return StartCoroutine(showDialog(gm, l10n.Get("battle_final_turn_1")));
			} else if (gm.currentTurnNumber == finalTurn) {
				yield return StartCoroutine(showDialog(gm, l10n.Get("battle_final_turn_0")));
				yield return StartCoroutine(finishGame(gm));
			}
		}
		
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
	}
	
	private IEnumerator showDialog(GamePlayManager gm, string message) {
		yield return new WaitForSeconds(0.25f * Time.timeScale);
		gm.uiController.dialogController.showSmallDialog(message, null, true);
		yield return new WaitForSeconds(1f * Time.timeScale);
		// After the 1 s wait, the hide is requested with a callback. The loop yields one frame at
		// a time until that callback sets closed, so the caller resumes only after the dialog has
		// finished hiding.
		bool closed = false;
		gm.uiController.dialogController.hideTopDialogThen(delegate() {
			closed = true;
		});
		do {
			yield return null;
		} while (!closed);
	}
	
	private IEnumerator finishGame(GamePlayManager gm) {
		// steal ultimate skill animation perform
		yield return StartCoroutine(gm.uiController.ultimateController.playUltimateAnimation(_chessman.ultimateName, _chessman.camp));
		
		yield return new WaitForSeconds(0.5f);
		// The unit is created far off the board and is moved to its start position only after
		// layout and depth are set.
		Vector3 faraway = new Vector3(10000, 10000);
		Chessman hero = ChessmanFactory.instance.createChessman(ResourceLoader.instance.getChessmanData("system_hero_unit"), gm.bf.unitFolder, faraway, _chessman.camp, null);
		hero.gameObject.SetActive(true);
		hero.handLayout();
		hero.setBaseDepth(100000);
		
		Vector3 endPosition = gm.bf.pointToLocalPosition(new Vector3(2, 2), 0);
		// Starts 192 units above point (2,2) at scale 3. Over 0.8 s with ease-out it moves down to
		// that point and shrinks to scale 1.
		Vector3 startPosition = endPosition + (Vector3.up * 192);
		hero.gameObject.transform.localScale = new Vector3(3, 3);
		hero.gameObject.transform.localPosition = startPosition;
		TweenPosition tweenPos = DCTweenPosition.Begin(hero.gameObject, 0.8f, endPosition);
		TweenScale tweenScale = DCTweenScale.Begin(hero.gameObject, 0.8f, Vector3.one);
		tweenPos.method = UITweener.Method.EaseOut;
		tweenScale.method = UITweener.Method.EaseOut;
		
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		yield return wait;
		
		GameObject fx = gm.resourcePool.getNextObject("magic aura runic blue");
		fx.placeIn(gm.bf.effectFolder, endPosition);
		
		yield return new WaitForSeconds(0.3f);
		
		float duration = 2;
		// kickOutAllUnits is not awaited, so it runs during the 2 s shake. Camp hp is zeroed
		// before the shake, but checkCampHp is called only after the shake ends.
		StartCoroutine(kickOutAllUnits(gm));
		gm.dungeon.campHp = 0;
		yield return StartCoroutine(gm.uiController.shakeScreen(duration));
		
		gm.checkCampHp();
	}
	
	private IEnumerator kickOutAllUnits(GamePlayManager gm) {
		List<Chessman> all = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		if (all.Count == 0) {
			yield break;
		}
		Vector3 center = new Vector3(2, 2);
		Vector3 centerPosition = gm.bf.pointToLocalPosition(center, 0);
		
		// 按与中间的距离排序，逐个中心往外飞。
		all.Sort(delegate(Chessman x, Chessman y) {
			return Vector3.Distance(x.point, center).CompareTo(Vector3.Distance(y.point, center));
		});
		
		// one is about 1.414, the diagonal of one cell. Units fall into rings of that width, with
		// 0.3 s between ring steps. Example: a unit at distance 2 gives m = ceil(2/1.414) = 2,
		// maxDistance 2.83 and a 0.3 s wait; a later unit at distance 3 gives m = 3 and another
		// 0.3 s wait.
		float one = Vector3.Distance(Vector3.zero, new Vector3(1, 1));
		float maxDistance = one;
		int lastM = 1;
		// Depth drops by 10 per unit in sorted order, so units nearer the centre get the higher
		// values.
		int baseDepth = 1000;
		Hashtable param = null;
		
		for (int i = 0; i < all.Count; i++) {
			// delay
			float d = Vector3.Distance(all[i].point, center);
			if (d > maxDistance) {
				int m = Mathf.CeilToInt(d / one);
				maxDistance = one * m;
				yield return new WaitForSeconds(0.3f * (m - lastM));
				lastM = m;
			}
			all[i].setBaseDepth(baseDepth);
			baseDepth -= 10;
			
			Vector3 direction = all[i].transform.localPosition - centerPosition;
			
			param = new Hashtable();
			param.Add("speed", 0.45f);
			param.Add("ignoretimescale", false);
			param.Add("easetype", iTween.EaseType.spring);
			// Each unit is moved by the unit vector pointing from the centre to it. A unit exactly
			// at the centre has a zero direction and does not move.
			param.Add("amount", direction.normalized);
			iTween.MoveBy(all[i].gameObject, param);
		}
		
		yield return new WaitForSeconds(0.5f);
	}
}
