/*
 * Replaces a chessman's attack with a CrossOne UnitCombat component until the next BattleEnd
 * event, when the condition removes itself. On activation it saves and removes the existing
 * IUnitCombat components and adds CrossOne under the sender. On deactivation it removes CrossOne
 * and re-adds the saved components from their data. With a non-enemy sender it shows the ally
 * texts and also grants PowerUpOneTurn of additionPower.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MianasBless : Condition, IChangeCombat,IGPEventHandler {

	private Chessman _sender;
	private ChessmanComponent attackComponent;
	private List<ChessmanComponentData> oldData;

	/// <summary>
	/// Default 2 unless param additionPower overrides it; for example, "3" puts 3 into both ally
	/// texts and passes "3" to PowerUpOneTurn.
	/// </summary>
	private float additionPower = 2f;

	public override string getAddonIconName (){
		return "state mianas bless";
	}

	public override string getBattleTitle(){
		var lang = DCLocalization.instance;
		if(isPositive())
			return lang.Get("battleinfo_mianas_bless_ally_title").Replace("{num}",additionPower.ToString());
		else
			return lang.Get("battleinfo_mianas_bless_title");
	}

	public override string getBattleDescription(){
		var lang = DCLocalization.instance;
		if(isPositive())
			return lang.Get("battleinfo_mianas_bless_ally_desc").Replace("{num}",additionPower.ToString());
		else
			return lang.Get("battleinfo_mianas_bless_desc");
	}

	public override Category getCategory(){
		return Category.ChangeCombat;
	}
	
	public override int getWeight(){
		return Condition.WMianasBless;
	}

	public override List<Condition> mergeSameWeight (List<Condition> conditionWithSameWeight){
		return _mergeByFirst(conditionWithSameWeight);
	}

	#region Override
	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender){
		base.onAddToChessman(chessman, data, sender);
		_sender = sender as Chessman;
		var conditionData = data as ConditionData;
		if(conditionData.param != null && conditionData.param.ContainsKey("additionPower"))
			additionPower = float.Parse(conditionData.param["additionPower"]);
	}
	#endregion

	#region interface IGPEventHandler
	public bool shouldExecuteEvent(GPEvent e){
		return true;
	}
	
	/// <summary>
	/// Only BattleEnd is registered in _activate, so this runs when a battle ends.
	/// </summary>
	public IEnumerator onReceiveEvent(GPEvent e){
		_chessman.cm.removeCondition(this);
		yield return null;
	}
	#endregion

	#region Override
	protected override void _activate (){
		var gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

		if(isPositive()){
			var d = new ConditionData();
			d.name = "PowerUpOneTurn";
			d.param = new Dictionary<string, string>();
			d.param["additionPower"] = additionPower.ToString();
			_chessman.cm.addCondition(d, null);
		}

		inactivateOldCombat(_chessman.getComponents<IUnitCombat>());
		var cd = new ChessmanComponentData();
		cd.type = ChessmanComponent.Type.UnitCombat;
		cd.name = "CrossOne";
		attackComponent = _chessman.addComponent(cd, _sender);
	}
	
	protected override void _deactivate (){
		var gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);

		_chessman.removeComponent(attackComponent,true);
		attackComponent = null;
		if(oldData != null){
			for(var i = 0; i < oldData.Count; i++){
				_chessman.addComponent(oldData[i], null);
			}
		}
	}
	#endregion

	/// <summary>
	/// Each component's data is read before it is removed so _deactivate can rebuild equal
	/// components; a null list leaves oldData as it was.
	/// </summary>
	private void inactivateOldCombat(List<IUnitCombat> oldCombats){
		if(oldCombats != null){
			oldData = new List<ChessmanComponentData>(oldCombats.Count);
			ChessmanComponent c = null;
			for(int i = 0; i < oldCombats.Count; i++){
				c = oldCombats[i] as ChessmanComponent;
				oldData.Add(c.getComponentData());
				_chessman.removeComponent(c, true);
			}
		}
	}

	/// <summary>
	/// False when there is no sender, and false when the sender is an enemy of the chessman.
	/// </summary>
	private bool isPositive(){
		if(_sender != null && !_chessman.isEnemy(_sender))
			return true;
		else
			return false;
	}
}
