/*
 * When its own chessman enters the battlefield alive, this component fully heals every living,
 * damaged unit on the board that carries the tag in targetTagName, from either camp.
 * getHealingTargets filters the ImmuneLeaderSkill-filtered unit list. performHeal places one heart
 * effect per target, waits, sets each hp to maxHp and shows the amount healed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KeelungLove: ChessmanComponent, IDidEnterBattlefield {
	/// <summary>
	/// The description always uses the fixed localization key, not this field, so changing the
	/// field alone leaves the text unchanged.
	/// </summary>
	protected string targetTagName = "tag_rainy_keelung_lead_actress";

	#region implement Command
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_keelung_love_title");
	}
	public override string getBattleDescription() {
		DCLocalization dc = DCLocalization.instance;
		string tag = string.Format(dc.Get("tag_format"), dc.Get("tag_rainy_keelung_lead_actress"));

		return dc.Get("battleinfo_keelung_love_desc").Replace("{tag_rainy_keelung_lead_actress}", tag);
	}
	#endregion

	#region implement IAddon
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
	}
	#endregion

	#region implement GPComponent
	public override IEnumerator onReceiveEvent(GPEvent e) {		
		Chessman c = e.sender as Chessman;
		if (c == _chessman && _chessman.hp > 0) {
			GamePlayManager gm = GamePlayManager.instance;
			List<Chessman> targets = getHealingTargets(gm);
			// With no targets, no effect or wait is played.
			if (targets.Count > 0) {
				yield return StartCoroutine(performHeal(gm, targets));
			}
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
	}
	#endregion

	private List<Chessman> getHealingTargets(GamePlayManager gm) {
		List<Chessman> list = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i = list.Count - 1; i >= 0; i--) {
			// Units with hp equal to maxHp are dropped, so each heal shows a nonzero amount.
			if (list[i].hp <= 0 || list[i].maxHp == list[i].hp || !list[i].hasTag(targetTagName)) {
				list.RemoveAt(i);
			}
		}
		return list;
	}
	private IEnumerator performHeal(GamePlayManager gm, List<Chessman> targets) {
		List<GameObject> fxList = gm.resourcePool.getNextObject("pickup heart", targets.Count);
		for (int i = 0; i < targets.Count; i++) {
			fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targets[i].point));
		}

		yield return new WaitForSeconds(0.75f);
		for (int i = 0; i < targets.Count; i++) {
			// The delta is taken before hp is overwritten: maxHp 5 and hp 2 show 3.
			float delta = targets[i].maxHp - targets[i].hp;
			targets[i].hp = targets[i].maxHp;

			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(targets[i].point);
			number.label.text = delta.ToString();
			number.jump();
		}
		yield return new WaitForSeconds(0.3f);
	}
}
