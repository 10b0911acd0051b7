/*
 * A non-dispellable action gate: a chessman outside the Dungeon camp can act only once the Hero
 * graveyard holds at least amount units. amount is 4 unless the param amount overrides it.
 */
using UnityEngine;
using JsonFx.Json;

public class Pioneer : Condition,ICanDoAction{
	private int amount = 4;

	public override int getAddonPriority(){
		return Condition.PPioneer;
	}
	
	public override bool canBeDispelled(){
		return false;
	}
	
	public override string getAddonIconName(){
		return null;
	}
	
	public override Condition.Category getCategory(){
		return Condition.Category.CanDoAction;
	}
	
	public override int getWeight(){
		return Condition.WPioneer;
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_pioneer_title").Replace("{num}",amount.ToString());
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_pioneer_desc").Replace("{num}",amount.ToString());
	}
	
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		if(_conditionData.param != null && _conditionData.param.ContainsKey("amount"))
			amount = int.Parse(_conditionData.param["amount"]);
	}

	/// <summary>
	/// Dungeon chessmen are never blocked. Otherwise, with amount 4, three units in the Hero
	/// graveyard give false and four give true.
	/// </summary>
	public bool canDoAction (){
		if(_chessman.camp == DCPlayer.Camp.Dungeon)
			return true;
		var n = GamePlayManager.instance.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero);
		return n >= amount;
	}
	
	/// <summary>
	/// Fills {num} with the required count and {current} with the live graveyard count, for example
	/// a need of 4 against 3 present.
	/// </summary>
	public string descriptionForCannotPlayDialog(){
		var n = GamePlayManager.instance.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero);
		return DCLocalization.instance.Get("bf_need_unit_in_graveyard").Replace("{num}",amount.ToString()).Replace("{current}",n.ToString());
	}
	
}
