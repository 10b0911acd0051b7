/*
 * Switches which of its piece's action components are on, based on whether the number of units on
 * the battlefield is even or odd. The "odd" and "even" parameters are comma-separated indexes into
 * the piece's IChessmanAction list. checkUnits activates the actions whose index is in the chosen
 * list and deactivates all others. It runs on unit entry, unit departure, stage start and each "on
 * unit position change" notification. The addon icon also follows the parity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class BattleArrayMagic : ChessmanComponent, IDidEnterBattlefield {
	
	/// <summary>
	/// Parsed from the "odd" and "even" parameters; either may stay null, and then checkUnits
	/// changes nothing for that parity.
	/// </summary>
	private int [] oddIndices;
	private int [] evenIndices;
	
	
	public override bool canBeDispelled() {
		return false;
	}


	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
		base.onAddToChessman(chessman, data, sender);
		
		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey("odd")) {
				oddIndices = stringArray2IntArray(_componentData.param["odd"].Split(','));
			}
			
			if (_componentData.param.ContainsKey("even")) {
				evenIndices = stringArray2IntArray(_componentData.param["even"].Split(','));
			}
		}
	}
	
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_battle_array_magic_title");
	}
	
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_battle_array_magic_desc");
	}
	
	
	/// <summary>
	/// The icon mirrors checkUnits: an even unit count shows the defense icon and an odd count the
	/// attack icon. Pieces outside battle show none.
	/// </summary>
	public override string getAddonIconName() {
		if (!_chessman.inBattle) {
			return null;
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> allUnits = gm.bf.unitController.getChessmanList(
			UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		int count = allUnits.Count;
		
		if (count % 2 == 0) {
			return "state asaku defense";
		} else {
			return "state asaku attack";
		}
	}
	
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.register(ChessmanComponent.Type.LeaveBattlefield, this);
		gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
		
		// Position-change notifications trigger the same check as events, so moves without entry
		// or exit also update the active set.
		NotificationCenter.DefaultCenter().onNotification(
			"on unit position change", 
			null, 
			new NotificationCenter.NotificationHandler(this.onUnitPositionChange));
		
		_chessman.updateAddonIcon();
	}
	
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.LeaveBattlefield, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
		
		NotificationCenter.DefaultCenter().offNotification(
			"on unit position change", 
			new NotificationCenter.NotificationHandler(this.onUnitPositionChange));
		
		_chessman.updateAddonIcon();
	}
	
	
	public bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
		checkUnits();
		return true;
	}


	public override IEnumerator onReceiveEvent(GPEvent e) {
		
		
		// A dungeon-camp StageStart event unregisters StageStart handling, so later stage starts
		// no longer reach this component. The check below still runs for this event.
		if (e.type == ChessmanComponent.Type.StageStart && 
			(DCPlayer.Camp)e.data["camp"] == DCPlayer.Camp.Dungeon) {
			
			GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
		}
		
		checkUnits();
		
		yield return null;
	}
	
	
	private int [] stringArray2IntArray(string[] stringArray) {
		
		int [] intArray = new int[stringArray.Length];
		
		for (int i = 0; i < stringArray.Length; i++) {
			// int.Parse throws on blank or non-numeric entries, for example "0,,2".
			intArray[i] = int.Parse(stringArray[i]);				
		}
		
		return intArray;
	}
	
	
	/// <summary>
	/// Collects the component data of the actions at the given indices into data. Indices past the
	/// end of actions are logged and skipped.
	/// </summary>
	private void initActionData(List<ChessmanComponentData> data, int [] indices, List<IChessmanAction> actions) {
		
		for (int i = 0; i < indices.Length; i++) {
			
			if (actions.Count > indices[i]) {
				data.Add((actions[indices[i]] as ChessmanComponent).getComponentData());
			} else {
				Debug.LogWarning("Action index overflow : " + indices[i]);
			}
		}
	}
	
	
	private void checkUnits() {
		GamePlayManager gm = GamePlayManager.instance;
		
		List<Chessman> allUnits = gm.bf.unitController.getChessmanList(
			UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		int count = allUnits.Count;
		
		int [] check;
		
		// Example: with 5 units the count is odd, so oddIndices applies; with "0,2" and three
		// actions, actions 0 and 2 are activated and action 1 is deactivated.
		if (count % 2 == 0) {
			check = evenIndices;
		} else {
			check = oddIndices;
		}
		
		List<IChessmanAction> actions = _chessman.getComponents<IChessmanAction>();

		if (actions != null && check != null) {
			
			for (int i = 0; i < actions.Count; i++) {
				
				// Each index in the chosen list activates the action at that position; every other
				// action is switched off.
				if (System.Array.IndexOf(check, i) >= 0) {
					(actions[i] as ChessmanComponent).activateComponent();
				} else {
					(actions[i] as ChessmanComponent).deactivateComponent();
				}
			}
		}
		
		_chessman.updateAddonIcon();
	}
}
