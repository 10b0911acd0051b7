/*
 * Picks a random valid point of the chessman's action that holds an enchantment whose data id is
 * listed in the enchantments parameter and whose camp matches the camp parameter, with All
 * matching any camp. init reads both parameters, and checkCurrentChessman and playChessman rerun
 * the same search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindEnchantmentStrategy : FooStrategy {
	private List<string> enchantmentIdList;
	private DCPlayer.Camp targetCamp = DCPlayer.Camp.All;

	public override void init (string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init (chesspieces, param, skipRate);
		if(param != null) {
			if(param.ContainsKey("enchantments")) {
				// Split on commas without trimming, so "a, b" yields "a" and " b", and ids are
				// matched only by exact string.
				enchantmentIdList = new List<string>(param["enchantments"].Split(','));
			} else {
				enchantmentIdList = null;
			}
			if(param.ContainsKey("camp")) {
				// Enum.Parse takes a member name such as Hero or Dungeon, or a number, and throws
				// for any other text.
				targetCamp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
			}
		}
	}

	public override bool checkCurrentChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if(base.checkCurrentChessman(gm, player, targetChessman)) {
			Vector3 targetPoint;
			var action = getAction(targetChessman);
			return getGoodPosition(gm, targetChessman, action, out targetPoint);
		}
		return false;
	}
	
	public override IEnumerator playChessman (GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		var action = getAction(targetChessman);
		Vector3 targetPoint;
		if(getGoodPosition(gm, targetChessman, action, out targetPoint)) {
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		} else {
			yield return null;
		}
	}
	
	private bool getGoodPosition(GamePlayManager gm, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint) {
		targetPoint = Vector3.zero;
		if(action == null) return false;
		// Without an enchantments parameter the list is null, so this strategy never finds a
		// point.
		if(enchantmentIdList == null || enchantmentIdList.Count == 0) return false;
		List<Vector3> points = action.getValidPoints();
		if(points == null || points.Count == 0) return false;
		
		Enchantment enchantment;
		for(int i = points.Count - 1; i >= 0; i--) {
			enchantment = gm.bf.enchantmentController.getEnchantment(points[i]);
			if(enchantment == null) {
				points.RemoveAt(i);
			} else if(!enchantmentIdList.Contains(enchantment.getData().id)) {
				points.RemoveAt(i);
			} else if(targetCamp != DCPlayer.Camp.All && targetCamp != enchantment.camp) {
				points.RemoveAt(i);
			}
		}
		
		if(points.Count == 0) {
			return false;
		}
		targetPoint = points[Random.Range(0, points.Count)];
		return true;
	}
}
