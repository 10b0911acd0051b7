/*
 * This HandReinforcement variant gives front places in the redraw to units carrying a configured
 * tag rather than to units of higher rarity. It also uses its own tag-based title and description.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandReinforcementTag : HandReinforcement {

	protected string tagName;

	protected override void initParam(Dictionary<string,string> param){
		base.initParam(param);
		// tagName stays null when the tag key is absent. The shuffle then moves nothing to the
		// front, and the stack is only shuffled.
		if(param != null && param.ContainsKey("tag")){
			tagName = param["tag"];
		}
	}

	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_hand_reinforcement_tag_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization loc = DCLocalization.instance;
		string tag = string.Format(loc.Get("tag_format"), loc.Get(tagName));
		return loc.Get("battleinfo_hand_reinforcement_tag_desc").Replace("{tag}", tag);
	}

	protected override List<Chessman> shuffle(List<Chessman> stack){
		stack.shuffle();
		int count = 0;
		List<Chessman> rareFirst = new List<Chessman>();
		for(int i = stack.Count - 1; i >= 0; --i){
			// Up to two tagged units, taken from the end of the shuffled list, are placed at the
			// front after the rest is shuffled again.
			if(!string.IsNullOrEmpty(tagName) && stack[i].hasTag(tagName)){
				rareFirst.Add(stack[i]);
				stack.RemoveAt(i);
				++count;
				if(count == 2){
					break;
				}
			}
		}
		
		if(rareFirst.Count > 0){
			stack.shuffle();
			stack.InsertRange(0, rareFirst);
			return stack;
		}
		return stack;
	}
}
