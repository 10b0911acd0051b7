/*
 * At StageStart, strips a named addon from the chessmen in the target camp's hand, stack and
 * leader lists, then removes itself. An addon matches by its runtime class name. When a JSON param
 * filter is set, it must also have every key/value pair in that filter. Components and conditions
 * are removed through their own APIs, each with the force flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class RemoveAddon : ChessmanComponent, IStageStart {
	
	private string addonName;
	private Dictionary<string, string> addonParam;
	private DCPlayer.Camp targetCamp = DCPlayer.Camp.All;
	/// <summary>
	/// Defaults to true and is passed unchanged to both removal calls.
	/// </summary>
	private bool force = true;
	
	protected override void initParam(Dictionary<string, string> param) {
		if (param != null) {
			if (!param.ContainsKey("name")) {
				Debug.LogError("[RemoveAddon] cannot find addon name");
				return;
			}
			addonName = param["name"];
			
			if (param.ContainsKey("camp")) {
				targetCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
			}
			
			// An empty param string means no filter, so every addon with a matching name is
			// removed.
			if (param.ContainsKey("param") && !string.IsNullOrEmpty(param["param"])) {
				addonParam = JsonReader.Deserialize<Dictionary<string, string>>(param["param"]);
			}
			
			if (param.ContainsKey("force")) {
				force = bool.Parse(param["force"]);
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
			removeAddon(GamePlayManager.instance.hero);
		} else if (targetCamp == DCPlayer.Camp.Dungeon) {
			removeAddon(GamePlayManager.instance.dungeon);
		} else if (targetCamp == DCPlayer.Camp.All) {
			removeAddon(GamePlayManager.instance.hero);
			removeAddon(GamePlayManager.instance.dungeon);
		}
		
		// remove self
		_chessman.removeComponent(Type.StageStart, this, false);
			
		yield return null;
	}
	
	private void removeAddon(DCPlayer player) {
		// Without a name nothing is removed, but onReceiveEvent still removes this component
		// afterwards.
		if (string.IsNullOrEmpty(addonName)) {
			return;
		}
		removeByList(player.hand);
		removeByList(player.stack);
		removeByList(player.leader);
	}
	
	private void removeByList(List<Chessman> list) {
		if (list == null) {
			return;
		}
		for (int i = 0; i < list.Count; i++) {
			if (list[i] == null) {
				continue;
			}
			Chessman chessman = list[i];
			List<IAddon> all = chessman.getAllAddons();
			// Walks backward so that, if removals shrink this list, the entries not yet visited
			// keep their indices.
			for (int j = all.Count - 1; j >= 0; j--) {
				// Compares only the simple class name. For example, "Resonance" matches Resonance
				// but not its subclass SuperResonance.
				if (all[j].GetType().Name == addonName) {
					if (all[j] is ChessmanComponent) {
						if (checkParam(all[j] as ChessmanComponent)) {
							chessman.removeComponent(all[j] as ChessmanComponent, force);
						}
					} else if (all[j] is Condition) {
						if (checkParam(all[j] as Condition)) {
							chessman.cm.removeCondition(all[j] as Condition, force);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The filter is a subset check: the addon's params must hold every filter key with an equal
	/// string value, and extra keys are ignored. Example: filter {"power":"2"} matches
	/// {"power":"2","x":"1"} but not {"power":"2.0"}. Null addon params fail any non-null filter.
	/// </summary>
	private bool checkParam(ChessmanComponent component) {
		if (addonParam == null) {
			return true;
		}
		Dictionary<string, string> componentParam = component.getComponentData().param;
		if (componentParam == null) {
			return false;
		}
		foreach (KeyValuePair<string, string> kv in addonParam) {
			if (!componentParam.ContainsKey(kv.Key) || componentParam[kv.Key] != kv.Value) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Same subset rule as the component overload, applied to condition data.
	/// </summary>
	private bool checkParam(Condition condition) {
		if (addonParam == null) {
			return true;
		}
		Dictionary<string, string> conditionParam = condition.getConditionData().param;
		if (conditionParam == null) {
			return false;
		}
		foreach (KeyValuePair<string, string> kv in addonParam) {
			if (!conditionParam.ContainsKey(kv.Key) || conditionParam[kv.Key] != kv.Value) {
				return false;
			}
		}
		return true;
	}
}
