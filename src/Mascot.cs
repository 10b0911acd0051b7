/*
 * A capability filter at level All that cannot be dispelled and also puts a NoMorale condition on
 * its chessman when it is added.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mascot : Condition,ICapabilityFilter{

	public override int getWeight(){
		return Condition.WMascot;
	}

	public override Category getCategory(){
		return Condition.Category.CapabilityFilter;
	}

	public override bool canBeDispelled(){
		return false;
	}
	
	public override string getAddonIconName(){
		return null;
	}
	
	public override string getBattleTitle(){
		return DCLocalization.instance.Get("battleinfo_mascot_title");
	}
	
	public override string getBattleDescription(){
		return DCLocalization.instance.Get("battleinfo_mascot_desc");
	}

	/// <summary>
	/// base runs first so _chessman is set before cm is used; the NoMorale condition gets
	/// showDescription "false" and no sender.
	/// </summary>
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		var d = new ConditionData();
		d.name = "NoMorale";
		d.param = new Dictionary<string, string>();
		d.param["showDescription"] = "false";
		_chessman.cm.addCondition(d, null);
	}
	
	#region Interface
	public UnitController.CapabilityFilterLevel getCapabilityFilter (){
		return UnitController.CapabilityFilterLevel.All;
	}
	#endregion
}
