/*
 * Summons retinues around its chessman when its BloodCross base delivers an event. It loads the
 * ChessmanData for summonId and shows a circular light. Then, up to summonNum times, it picks a
 * random valid summon point near the chessman and runs the shared summon flow. The light stops at
 * the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 疼痛召唤
public class PainSummon : BloodCross {
	
	// 召唤出来的角色的id
	string summonId = "1";
	
	// 波数
	int summonNum = 1;

	// battleDesc的key
	string battleDescKey = "battleinfo_pain_summon_desc";

	#region base
	public PainSummon():base() {}
	
	/// <summary>
	/// summonNum is parsed with int.Parse, and the description key can be replaced through
	/// battleDescKey.
	/// </summary>
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			// 召唤番号
			if (param.ContainsKey("summonId")) {
				summonId = param["summonId"];
			}
			// 波数
			if (param.ContainsKey("summonNum")) {
				summonNum = int.Parse(param["summonNum"]);
			}
			// battleDesc的key
			if (param.ContainsKey("battleDescKey")) {
				battleDescKey = param["battleDescKey"];
			}
		}
	}	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_pain_summon_title").Replace("{num}", summonNum.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get(battleDescKey).Replace("{num}", summonNum.ToString());
	}
	#endregion
	#region IDidTakeDamage
	public override IEnumerator onReceiveEvent(GPEvent e) {
		GamePlayManager gm = GamePlayManager.instance;
		ChessmanData summonData = ResourceLoader.instance.getChessmanData(summonId);
		List<Vector3> validPoints = null;
		
		yield return new WaitForSeconds(0.3f);
		
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		
		yield return new WaitForSeconds(0.2f);
		
		for (int i=0; i<summonNum; i++) {
			// Valid points are looked up again on each pass because earlier summons may now occupy
			// cells. When none remain the loop stops early, so fewer than summonNum units can
			// appear.
			validPoints = gm.bf.unitController.getValidSummonPointsNear(summonData, _chessman.camp, _chessman.point);
			
			// 没有合法的召唤点
			if (validPoints == null || validPoints.Count == 0) {
				break;
			}
			
			// 随机一个召唤点召唤
			int randomIndex = UnityEngine.Random.Range(0, validPoints.Count);
			// UnityEngine.Random.Range with int arguments excludes the maximum, so the index stays
			// within the list.
			Vector3 summonPoint = validPoints[randomIndex];			

			GameObject fx2 = gm.resourcePool.getNextObject("poison ball");
			fx2.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
			
			yield return StartCoroutine(gm.summonFlow.startSummonRetinueFlow(
				gm.getPlayer(_chessman.camp), 
				_chessman, 
				summonData, summonPoint));
		}
		
		fx.GetComponent<ParticleSystem>().Stop();
	}
	#endregion
}
