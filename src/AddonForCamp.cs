/*
 * Gives each chessman in one camp's hand and stack an extra component or condition when a
 * StageStart event arrives, and then removes itself from its own chessman. initParam reads the
 * addon name, an optional camp and an optional JSON param string. A non-empty "type" makes it
 * build component data; otherwise it builds condition data. Activation registers for StageStart
 * and deactivation unregisters. onReceiveEvent walks the hero, the dungeon or both players, and
 * passes each entry to addToChessman.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class AddonForCamp : ChessmanComponent, IStageStart {
	
	private ChessmanComponentData addComponentData;
	private ConditionData addConditionData;
	/// <summary>
	/// Defaults to All, so both players are affected when "camp" is absent.
	/// </summary>
	private DCPlayer.Camp targetCamp = DCPlayer.Camp.All;
	
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			// Without "name" neither data field is set, so addToChessman later adds nothing.
			if (!param.ContainsKey("name")) {
				Debug.LogError("[AddonForCamp] cannot find addon name");
				return;
			}
			if (param.ContainsKey("camp")) {
				targetCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
			}
			
			Dictionary<string, string> addonParam = null;
			if (param.ContainsKey("param")) {
				addonParam = JsonReader.Deserialize<Dictionary<string, string>>(param["param"]);
			}
			
			if (param.ContainsKey("type") && !string.IsNullOrEmpty(param["type"])) {
				addComponentData = new ChessmanComponentData ();
				// The unqualified Type here is the nested component type enum, the same one used
				// as Type.StageStart, so "type" must name one of its members.
				addComponentData.type = (Type)Enum.Parse(typeof(Type), param["type"]);
				addComponentData.name = param["name"];
				addComponentData.param = addonParam;
			} else {
				addConditionData = new ConditionData();
				addConditionData.name = param["name"];
				addConditionData.param = addonParam;
			}
		}
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
	}
	
	public override IEnumerator onReceiveEvent (GPEvent e) {
		if (targetCamp == DCPlayer.Camp.Hero) {
			addToPlayerHand(GamePlayManager.instance.hero);
		} else if (targetCamp == DCPlayer.Camp.Dungeon) {
			addToPlayerHand(GamePlayManager.instance.dungeon);
		} else if (targetCamp == DCPlayer.Camp.All) {
			addToPlayerHand(GamePlayManager.instance.hero);
			addToPlayerHand(GamePlayManager.instance.dungeon);
		}
		
		// One-shot: after one StageStart the component takes itself off its chessman, so later
		// stages do not add the addon again.
		_chessman.removeComponent(Type.StageStart, this, false);
			
		yield return null;
	}
	
	/// <summary>
	/// Covers both hand and stack, and skips either list when it is null.
	/// </summary>
	private void addToPlayerHand(DCPlayer player) {
		if (player.hand != null) {
			for (int i = 0; i < player.hand.Count; i++) {
				addToChessman(player.hand[i]);
			}
		}
		if (player.stack != null) {
			for (int i = 0; i < player.stack.Count; i++) {
				addToChessman(player.stack[i]);
			}
		}
	}
	
	private void addToChessman(Chessman c) {
		if (c == null) {
			return;
		}
		if (addComponentData != null) {
			c.addComponent(addComponentData, null);
		} else if (addConditionData != null) {
			c.cm.addCondition(addConditionData, null);
		}
	}
}
