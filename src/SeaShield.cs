/*
 * Configures and gates a Bonding behaviour so it only fires while its chessman stands on a
 * matching enchantment. It reads the enchantment id, "tide" by default, and a shield amount from
 * parameters. shouldExecuteEvent allows the event only for a living chessman with no shield whose
 * cell holds an enchantment with that id.
 */
using UnityEngine;
using System.Collections.Generic;

// 海盾:若官己于潮中,得获护盾。
public class SeaShield : Bonding, IBattleStart {
	private string targetEnchantment = "tide";
	
	public SeaShield() {}
	
	protected override void initParam(Dictionary<string, string> param){
		if(param != null){
			if(param.ContainsKey("enchantment")){
				targetEnchantment = param["enchantment"];
			}
			
			if(param.ContainsKey("amount")){
				// The amount field is inherited and filled here from the "amount" parameter.
				amount = float.Parse(param["amount"]);
			}
		}
	}
	
	public override string getBattleTitle (){
		return DCLocalization.instance.Get ("battleinfo_sea_shield_title");
	}

	public override string getBattleDescription (){
		var loc = DCLocalization.instance;
		
		// The enchantment's display name is localized from its data, and the shield phrase has
		// {num} replaced with the amount.
		var enchantment = ResourceLoader.instance.getEnchantmentData(targetEnchantment);
		var enchantmentName = loc.Get(enchantment.name);
		
		var shield = loc.Get("battleinfo_shield_title").Replace("{num}", amount.ToString());
		
		return loc.Get("battleinfo_sea_shield_desc").Replace("{enchantment}", enchantmentName).Replace("{shield}", shield);
	}
	
	public override bool shouldExecuteEvent(GPEvent e){
		if(_chessman.hp <= 0){
			return false;
		}
		
		// An existing shield blocks the event, so this component does not add a second one.
		if(hasShield()){
			return false;
		}
		
		var enchantment = GamePlayManager.instance.bf.enchantmentController.getEnchantment(_chessman.point);
		if(enchantment != null){
			// Only an exact id match with the configured enchantment lets the event run.
			return enchantment.getData().id == targetEnchantment;
		}
		
		return false;
	}
}
