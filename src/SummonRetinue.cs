/*
 * Summons one unit for each row of summonData when its chessman enters the battlefield. It then
 * deactivates itself, so it runs at most once per activation. Each row lists unit ids, and one is
 * picked at random. The spawn point is chosen at random from the valid summon points, either
 * anywhere or near the chessman, according to range. Units found at their spawn points are
 * collected in retinues, which is cleared when a flow starts and on deactivation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class SummonRetinue : ChessmanComponent, IDidEnterBattlefield {

	public enum Range {
		Near = 0,
		All = 1
	};

	/// <summary>
	/// This stays Near (0) when no range parameter is given.
	/// </summary>
	protected Range range;
	/// <summary>
	/// This is parsed from JSON. For example, [["a","b"],["c"]] gives two summons: first a or b,
	/// then c.
	/// </summary>
	protected string[][] summonData;
	protected string battleTitleKey;
	protected string battleDescKey;
	/// <summary>
	/// This is the only effect value that leads to a summon.
	/// </summary>
	protected string effect = "CircularLightWall";
	
	protected List<Chessman> retinues = new List<Chessman>();
	
	#region override from ChessmanComponent
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		
		ChessmanComponentData d = data as ChessmanComponentData;
		if (d.param != null) {
			if (d.param.ContainsKey("battleTitleKey")) {
				battleTitleKey = d.param["battleTitleKey"];
			}
			if (d.param.ContainsKey("battleDescKey")) {
				battleDescKey = d.param["battleDescKey"];
			}
			if (d.param.ContainsKey("effect")) {
				effect = d.param["effect"];
			}
			if (d.param.ContainsKey("range")) {
				// Enum.Parse needs an enum name such as All. It sits outside the try block, so an
				// unknown value throws here.
				range = (Range)System.Enum.Parse(typeof(Range), d.param["range"]);
			}
			if (d.param.ContainsKey("summonData") &&
			    !string.IsNullOrEmpty(d.param["summonData"])) {
				try {
					summonData = JsonReader.Deserialize<string[][]>(d.param["summonData"]);
				}
				catch (System.Exception e) {
					Debug.LogError("[SummonRetinue][onAdd] Parsing summonData failed. " + e.Message);
					Debug.LogError(d.param["summonData"]);
					summonData = null;
				}
			}
		}
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get(battleTitleKey);
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get(battleDescKey);
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		Chessman c = e.sender as Chessman;
		if (c == _chessman) {
			if (summonData != null) {
				GamePlayManager gm = GamePlayManager.instance;
				
				if (effect == "CircularLightWall") {
					yield return StartCoroutine(circularLightWallSummonFlow(gm));
				}
			}
			// This runs whether or not anything was summoned, so later entries by this chessman do
			// nothing.
			deactivateComponent();
		}
		yield return null;
	}

	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
		
		retinues.Clear();
	}
	#endregion
	
	protected virtual IEnumerator circularLightWallSummonFlow(GamePlayManager gm) {
		retinues.Clear();
		
		yield return new WaitForSeconds(0.3f);
		
		GameObject fx = gm.resourcePool.getNextObject("circular light").placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		
		// Summon each unit id
		for (int i=0;i<summonData.Length;++i) {
			if (summonData[i] == null) {
				continue;
			}
			
			int randomIdIndex = Random.Range(0, summonData[i].Length);
			string id = summonData[i][randomIdIndex];
			// A null id in a row skips that row.
			if (id == null) {
				continue;
			}
			
			ChessmanData data = ResourceLoader.instance.getChessmanData(id);
			
			// The points are queried again for each row, so earlier summons are already counted
			// against the free cells.
			List<Vector3> validPoints = getValidPoints(gm, data);
			if (validPoints.Count == 0) {
				continue;
			}
			
			int randomIndex = Random.Range(0, validPoints.Count);
			Vector3 summonPoint = validPoints[randomIndex];
			validPoints.RemoveAt(randomIndex);
			
			// Summon unit
			yield return StartCoroutine(gm.summonFlow.startSummonRetinueFlow(gm.getPlayer(_chessman.camp), _chessman, data, summonPoint));

			// Add retine to list
			Chessman retinue;
			// A retinue is recorded only if a chessman stands on the chosen point after the summon
			// flow.
			if (gm.bf.unitController.tryGetChessman(summonPoint, out retinue)) {
				retinues.Add(retinue);
			}
		}
		
		// The light stays up until every row has been handled.
		fx.GetComponent<ParticleSystem>().Stop();
	}
	
	protected List<Vector3> getValidPoints(GamePlayManager gm, ChessmanData data) {
		List<Vector3> points = new List<Vector3>();
		// A range that is neither value leaves the list empty, which makes every row skip.
		if (range == Range.All) {
			points = gm.bf.unitController.getValidSummonPoints(data, _chessman.camp);
		}
		else if (range == Range.Near) {
			points = gm.bf.unitController.getValidSummonPointsNear(data, _chessman.camp, _chessman.point);
		}
		return points;
	}
}
