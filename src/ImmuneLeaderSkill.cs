/*
 * A condition that cannot be dispelled and gives its chessman the ImmuneLeaderSkill capability
 * filter level. Its battle description appends the no-dispel notice to the main text.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImmuneLeaderSkill :  Condition,ICapabilityFilter{
	
	public override bool canBeDispelled(){
		return false;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_immune_leader_skill_title");
	}
	
	public override string getBattleDescription(){
		var lang = DCLocalization.instance;
		return lang.Get("battleinfo_immune_leader_skill_desc") + lang.Get("battleinfo_no_dispel");
	}
	
	public override string getAddonIconName(){
		return null;
	}
	
	public override Category getCategory(){
		return Category.CapabilityFilter;
	}
	
	public override int getWeight(){
		return Condition.WImmuneLeaderSkill;
	}
	
	/// <summary>
	/// Equal-weight duplicates collapse to the earliest one, and the rest are deactivated and
	/// destroyed.
	/// </summary>
	public override List<Condition> mergeSameWeight (List<Condition> conditionWithSameWeight){
		return _mergeByFirst(conditionWithSameWeight);
	}
	
	#region Interface
	public UnitController.CapabilityFilterLevel getCapabilityFilter (){
		return UnitController.CapabilityFilterLevel.ImmuneLeaderSkill;
	}
	#endregion
	
}
