/*
 * This FrostNova variant registers for battle start, and at each battle start it runs the
 * inherited makeEnemiesTardy while its chessman lives. An optional eternal parameter makes it
 * undispellable and adds a no-dispel line to its description.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuperFrostNova : FrostNova, IBattleStart {
	
	private bool eternal;
	
	#region FrostNova
	public override bool canBeDispelled() {
		return !eternal;
	}

	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (param.ContainsKey("eternal")) {
				// bool.Parse accepts "true" or "false" in any letter case and throws on anything
				// else.
				eternal = bool.Parse(param["eternal"]);
			}
		}
	}
	#endregion

	#region ChessmanComponent implementation
	public override string getBattleTitle() {
		if (eternal) {
			return DCLocalization.instance.Get("battleinfo_super_frost_nova_eternal_title");
		}
		return DCLocalization.instance.Get("battleinfo_super_frost_nova_title");
	}
	
	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		if (eternal) {
			// The two localized strings are joined with no separator between them.
			return localization.Get("battleinfo_super_frost_nova_desc") + localization.Get("battleinfo_no_dispel");
		}
		return localization.Get("battleinfo_super_frost_nova_desc");
	}
	
	public override Type getComponentType() {
		return Type.BattleStart;
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e) {
		if (_chessman.hp > 0) {
			// A dead chessman skips the nova but still returns normally.
			yield return StartCoroutine(makeEnemiesTardy());
		}
		yield return null;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}
	#endregion

	/// <summary>
	/// Enemies that are already tardy get nothing extra from this variant.
	/// </summary>
	protected override IEnumerator performWhenAlreadyTardy(Chessman c) {
		yield return null;
	}
}
