/*
 * Summons pieces for the opposing player once, when its own piece enters the battlefield, then
 * deactivates itself. summonData is a JSON array of id groups. For each group perform picks one id
 * at random, asks the unit controller for valid summon points for that data against the opposing
 * camp, and runs the summon flow at a random one of them. Summons are awaited one after another,
 * so each later group sees points already filled by earlier ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using JsonFx.Json;

public class Balance : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Each inner array is one summon slot; one id is drawn from it at random. Null slots and null
	/// ids are skipped.
	/// </summary>
	private string[][] summonData;
	
	private string battleTitleKey = "battleinfo_balance_title";
	private string battleDescKey = "battleinfo_balance_elemental";
	
	
	protected override void initParam(Dictionary<string, string> param) {
		
		if (param != null) {
			
			if (param.ContainsKey("battleTitleKey")) {
				battleTitleKey = param["battleTitleKey"];
			}
			
			
			if (param.ContainsKey("battleDescKey")) {
				battleDescKey = param["battleDescKey"];
			}
			
			
			// A parse error is logged with the raw text and leaves summonData null.
			if (param.ContainsKey("summonData") && !string.IsNullOrEmpty(param["summonData"])) {
				try {
					summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);
				} catch (System.Exception e) {
					Debug.LogError("[Balance][onAdd] Parsing summonData failed. " + e.Message);
					Debug.LogError(param["summonData"]);
					summonData = null;
				}
			}
		}
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get(battleTitleKey);
	}
	
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get(battleDescKey)
			.Replace("{num}", summonData.Length.ToString());
	}


	/// <summary>
	/// Limits handling to events sent by this component's own piece.
	/// </summary>
	public override bool shouldExecuteEvent(GPEvent e) {
		
		Chessman c = e.sender as Chessman;
		
		if (c != null && c == _chessman) {
			return true;
		}
		
		return false;
	}
	
	
	protected override void _activate() {
		
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	
	
	protected override void _deactivate() {
		
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
	}
	

	/// <summary>
	/// Runs once: after the summons finish the component deactivates, which unregisters it from
	/// DidEnterBattlefield.
	/// </summary>
	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		yield return StartCoroutine(perform());
		
		deactivateComponent();
	}
	
	
	private IEnumerator perform() {
		
		GamePlayManager gm = GamePlayManager.instance;
		
		yield return new WaitForSeconds(0.3f);
		
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		yield return new WaitForSeconds(0.2f);
		
		DCPlayer enemyPlayer;
		
		// The summons go to the other side: a Dungeon piece summons for the hero player, and any
		// other camp summons for the dungeon.
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			enemyPlayer = gm.hero;
		} else {
			enemyPlayer = gm.dungeon;
		}
		
		for (int i = 0; i < summonData.Length; i++) {
		
			if (summonData[i] == null) {
				continue;
			}
			
			int randomIdIndex = Random.Range(0, summonData[i].Length);
			
			string id = summonData[i][randomIdIndex];
			
			if (id == null) {
				continue;
			}
		
			ChessmanData data = ResourceLoader.instance.getChessmanData(id);
			
			var validPoints = getValidPoints(gm, data);

			// A group with no free valid point is skipped, not retried.
			if (validPoints.Count == 0) {
				continue;
			}
				
			int randomIndex = Random.Range(0, validPoints.Count);
			Vector3 summonPoint = validPoints[randomIndex];
			
			//wait
			yield return StartCoroutine(gm.summonFlow.startSummonDescendantFlow(enemyPlayer, data, summonPoint, "drop"));
		}
		
		// fx
		fx.GetComponent<ParticleSystem>().Stop();
	}
	
	
	protected List<Vector3> getValidPoints(GamePlayManager gm, ChessmanData data) {
		
		// nearly battlefield
		List<Vector3> validPoints = new List<Vector3>();
		
		// Points are queried for the camp opposing this piece, which matches enemyPlayer chosen in
		// perform.
		validPoints = gm.bf.unitController.getValidSummonPoints(data, gm.getPlayer(_chessman.camp).againstCamp);
		
		return validPoints;
	}
}
