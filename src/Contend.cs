using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A hero unit may act only while the dungeon has at least amount more units on the board than
/// the hero; amount defaults to 1 and can be set by the "amount" param. Dungeon units are never
/// held back.
/// </summary>
public class Contend : Condition, ICanDoAction {
	private int amount = 1;

	public override int getAddonPriority() {
		return Condition.PContend;
	}

	public override bool canBeDispelled() {
		return false;
	}

	public override Condition.Category getCategory() {
		return Condition.Category.CanDoAction;
	}

	public override int getWeight() {
		return Condition.WContend;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_contend_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_contend_desc").Replace("{num}", amount.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		if (_conditionData.param != null && _conditionData.param.ContainsKey("amount")) {
			amount = int.Parse(_conditionData.param["amount"]);
		}
	}

	public bool canDoAction() {
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			return true;
		}
		return lead() >= amount;
	}

	public string descriptionForCannotPlayDialog() {
		return DCLocalization.instance.Get("bf_need_more_enemies").Replace("{num}", amount.ToString()).Replace("{current}", lead().ToString());
	}

	/// <summary>
	/// Both sides are counted as SacrificeOrContend counts them.
	/// </summary>
	private int lead() {
		UnitController uc = GamePlayManager.instance.bf.unitController;
		List<Chessman> heroSide = uc.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		List<Chessman> dungeonSide = uc.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		return dungeonSide.Count - heroSide.Count;
	}
}
