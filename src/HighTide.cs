/*
 * When its own unit enters the battlefield with hp left, this component places the configured
 * enchantment on valid cells around the unit and on the cells of units carrying a tag. The cells
 * are sorted by distance from the unit and placed in rings. Each time the distance grows, the
 * coroutine waits 0.2 seconds first, so cells at equal distance appear together. The tag and
 * enchantment id can come from parameters, but the description always uses the tide enchantment
 * name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HighTide : ChessmanComponent, IDidEnterBattlefield {

	protected string tagName = "tag_sea";
	protected string enchantmentId = "tide";
	
	protected override void initParam(Dictionary<string,string> param){
		if(param != null){
			if(param.ContainsKey("tag")){
				tagName = param["tag"];
			}
			if(param.ContainsKey("id")){
				enchantmentId = param["id"];
			}
		}
	}

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_high_tide_title");
	}

	public override string getBattleDescription(){
		DCLocalization loc = DCLocalization.instance;
		string enchantmentName = loc.Get("enchantment_name_tide");
		
		string tag = loc.Get("tag_format");
		string enchantmentType = string.Format(tag, loc.Get(tagName));
		return loc.Get("battleinfo_high_tide_desc").Replace("{tag}", enchantmentType).Replace("{tide}", enchantmentName);
	}

	protected override void _activate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate(){
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}

	public override bool shouldExecuteEvent(GPEvent e){
		Chessman target = e.sender as Chessman;
		return target == _chessman && _chessman.hp > 0f;
	}

	public override IEnumerator onReceiveEvent (GPEvent e){
		GamePlayManager gm = GamePlayManager.instance;
		ResourceLoader rl = ResourceLoader.instance;
		Chessman c = _chessman;

		// Cells come from two sources; a point already found around this unit is not added again
		// when a tagged unit stands next to this unit.
		EnchantmentData data = rl.getEnchantmentData(enchantmentId);
		// A null result is replaced with an empty list so that the tag pass can append to it and
		// the count check below works.
		List<Vector3> validPoints = gm.bf.enchantmentController.getValidPointAround(c.point, data, false);
		if(validPoints == null){
			validPoints = new List<Vector3>();
		}

		// This scan covers units of every camp, not only allies.
		List<Chessman> units = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		List<Vector3> tagPoints = new List<Vector3>();
		if(units != null){
			for(int i = units.Count - 1; i >= 0; --i){
				// A tagged unit's cell counts only if the enchantment can be placed there and the
				// cell is not already among the surrounding points.
				if(units[i].hasTag(tagName) && gm.bf.enchantmentController.canPlaceOn(data, units[i].point) && !validPoints.Contains(units[i].point)){
					tagPoints.Add(units[i].point);
				}
			}

			validPoints.AddRange(tagPoints);
		}

		// With no valid cell, the coroutine ends without any wait.
		if(validPoints.Count == 0){
			yield break;
		}
		
		validPoints.Sort((Vector3 x, Vector3 y) => { return Vector3.Distance(c.point, x).CompareTo(Vector3.Distance(c.point, y)); });


		WaitForSeconds delay = new WaitForSeconds(0.2f);
		// Starting at -1 forces a wait before the first cell. For example, distances 1, 1 and 1.41
		// cause waits before the first and third cells only.
		float minDistance = -1f;
		for(int i = 0; i < validPoints.Count; ++i){
			float d = Vector3.Distance(c.point, validPoints[i]);
			if(d > minDistance){
				minDistance = d;
				yield return delay;
			}
			Vector3 localPosition = gm.bf.pointToLocalPosition(validPoints[i], 0f);
			GameObject fx = gm.resourcePool.getNextObject("hit misc c");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(validPoints[i], 0f));
			// The enchantment is created for this unit's camp at the cell's local position and
			// registered on that cell. Its show coroutine runs on the GamePlayManager, so
			// placement does not wait for the show to finish.
			Enchantment enchantment = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, localPosition, c.camp);
			gm.bf.enchantmentController.placeOn(enchantment, validPoints[i]);
			
			gm.StartCoroutine(enchantment.show());
		}

		// A final 0.7-second wait follows the last placement.
		yield return new WaitForSeconds(0.7f);
	}
}
