/*
 * Base class for conditions, which are addons that attach to a component container (a Chessman or
 * an Enchantment) and change how it behaves. The container hands over its ConditionData through
 * onAddToChessman or onAddToContainer. These keep the container and the data, then pass the param
 * dictionary to initParam. Subclasses report category, weight and priority through virtual
 * getters, and turn their effect on and off in _activate and _deactivate. activateCondition and
 * deactiveCondition call those two hooks only on a real change of state. mergeSameWeight decides
 * which of several same-weight conditions survive, with _mergeByFirst and _mergeByLast as the
 * ready-made policies.
 */
using UnityEngine;
using System.Collections.Generic;

//condition是做为chessman，skill的component来使用的。condition可以让chessman（skill）变得与众不同，无论是增加新技能还是改变自身数值都行。
//condition有点像是addon，或者大点的component，可以有多个condition，而且可以动态的增加或者删除。condition加入到不同的chessman, 或者实现不同的接口，其作用会不同。例如加入到一个skill上，则使这个skill是一个enchantment。而加入到一个chessman，则使chessman的数值发生变化

public class Condition : DCScriptBase,IAddon {
	public enum Category{
		UNDEFINED = 0,
		EnemyFilter,
		IsElite,
		CapabilityFilter,
		ModifyCombatTarget,
		DisableCombat,
		Diffusion,
		CanCombatAgain,
		CanCounterAttack,
		ChangeCombat,
		ModifyDamage,
		LateModifyDamage,
		ModifyMorale,
		ModifyPower,
		ModifyMaxHp,
		ModifyBattleOrder,
		Poison,
		CanDoAction,
		CanSummon
	}

	/// <summary>
	/// What IModifyCombatTarget.wouldBeTarget answers: left out of the targets, as usual, or
	/// targeted first.
	/// </summary>
	public enum WouldBeTarget{
		Remove = -1,
		Normal = 0,
		HighPriority = 1
	}
	
	/// <summary>
	/// Ties each capability interface to the Category its implementers report. The key is the
	/// interface type itself, so a lookup needs typeof of the interface, not of a concrete
	/// condition class.
	/// </summary>
	public static Dictionary<System.Type, Condition.Category> CategoryMapping = new Dictionary<System.Type, Category>{
		{typeof(IEnemyFilter),Category.EnemyFilter},
		{typeof(IIsElite),Category.IsElite},
		{typeof(ICapabilityFilter),Category.CapabilityFilter},
		{typeof(IModifyCombatTarget),Category.ModifyCombatTarget},
		{typeof(IDisableCombat),Category.DisableCombat},
		{typeof(IDiffusion),Category.Diffusion},
		{typeof(ICanCombatAgain),Category.CanCombatAgain},
		{typeof(ICanCounterAttack),Category.CanCounterAttack},
		{typeof(IChangeCombat),Category.ChangeCombat},
		{typeof(IModifyDamage),Category.ModifyDamage},
		{typeof(ILateModifyDamage),Category.LateModifyDamage},
		{typeof(IModifyMorale),Category.ModifyMorale},
		{typeof(IModifyPower),Category.ModifyPower},
		{typeof(IModifyMaxHp),Category.ModifyMaxHp},
		{typeof(IModifyBattleOrder),Category.ModifyBattleOrder},
		{typeof(IPoison),Category.Poison},
		{typeof(ICanDoAction),Category.CanDoAction},
		{typeof(ICanSummon),Category.CanSummon}
	};
	
	/// <summary>
	/// Values for getAddonPriority, whose base returns 0; for example, Pioneer returns PPioneer.
	/// </summary>
	public const int PWIP = -1000;
	public const int PKeyMaterial = -500;
	public const int PLuckyCoin = -500 + 1;
	public const int PContend = -100;
	public const int PAccumulate = -99;
	public const int PPioneer = -98;
	
	/// <summary>
	/// Values for getWeight, one per condition class. Several share a value, such as WElite, WTaunt
	/// and WDefense all at 100, while the base getWeight returns -1.
	/// </summary>
	public const int WArchenemy = 100;
	public const int WChaos = 100 + 5;
	public const int WChaosOneTurn = 100 + 6;
	public const int WElite = 100;
	public const int WImmuneLeaderSkill = 100;
	public const int WMascot = 100 + 1;
	public const int WTaunt = 100;
	public const int WStealth = 100 + 1;
	public const int WStealthOneTurn = 100 + 2;
	public const int WIntermittent = 100;
	public const int WShackled = 100 + 1;
	public const int WStunned = 100 + 2;
	public const int WDefenders = 100 + 3;
	public const int WMianasBless = 100;
	public const int WDiffusion = 100;
	public const int WDragonFlame = 100 + 1;
	public const int WDualStrike = 100;
	public const int WDualStrikeOneTurn = 100 + 1;
	public const int WStrikeBack = 100;
	public const int WStrikeBackOneTurn = 100 + 1;
	public const int WCurseAuraEffect = 100;
	public const int WShooter = 100 + 1;
	public const int WCriticalStrike = 100 + 2;
	public const int WTrumpKiller = 100 + 3;
	public const int WBlow = 100 + 4;
	public const int WDefense = 100;
	public const int WDefenseOneTurn = 100 + 1;
	public const int WDodging = 100 + 2;
	public const int WDodgingOneTurn = 100 + 3;
	public const int WAbsoluteProtection = 900;
	public const int WShield = 1000;
	public const int WExtraPower = 100;
	public const int WPowerUpOneTurn = 100 + 1;
	public const int WChargingStrike = 100 + 2;
	public const int WPowerReduction = 100 + 3;
	public const int WPowerReductionOneTurn = 100 + 4;
	public const int WKeelungLovePower = 100 + 5;
	public const int WPartner = 100 + 6;
	public const int WSkyBreaker = 100 + 7;
	public const int WHibernation = 100 + 8;
	public const int WFocus = 100 + 9;
	public const int WArchenemyPower = 100 + 10;
	public const int WPowerAuraEffect = 400 + 100;
	public const int WFearAuraEffect = 401 + 100;
	public const int WBless = 100;
	public const int WExtraHp = 100+1;
	public const int WHpUpOneTurn = 100+2;
	public const int WCover = 100+3;
	public const int WFirstAttack = 100;
	public const int WLastAttack = 100;
	public const int WFirstAttackOnce = 100+1;
	public const int WBattleCommandAuraEffect = 100;
	public const int WNoMorale = 400 + 100;
	public const int WChronicPoison = 100;
	public const int WAcutePoison = 101;
	public const int WContend = 100;
	public const int WAccumulate = 100 + 1;
	public const int WPioneer = 100 + 2;
	public const int WObstruction = 100;
	public const int WTide = 100 + 1;
	
	public int addonId;

	/// <summary>
	/// The single container this condition is attached to; _chessman and _enchantment both read and
	/// write it.
	/// </summary>
	protected IComponentContainer _componentContainer;
	protected ConditionData _conditionData;
	/// <summary>
	/// Starts false and gates the two activation hooks so each runs once per change of state.
	/// </summary>
	protected bool _isActive;

	#region interface IAddon
	public virtual int getAddonPriority (){
		return 0;
	}
	
	public virtual bool canBeDispelled (){
		return true;
	}
	
	public virtual void onAddToChessman (Chessman chessman, object data, IAddonSender sender){
		onAddToContainer(chessman, data, sender);
	}
	
	/// <summary>
	/// data must be a ConditionData, since anything else leaves _conditionData null and the param
	/// read below throws. Subclasses call base.onAddToChessman before touching _chessman because
	/// the container is stored here.
	/// </summary>
	public virtual void onAddToContainer (IComponentContainer componentContainer, object data, IAddonSender sender){
		_componentContainer = componentContainer;
		_conditionData = data as ConditionData;
		initParam(_conditionData.param);
	}

	protected virtual void initParam(Dictionary<string, string> param){ }
	
	/// <summary>
	/// Null when the container is an Enchantment; getEnchantment is the reverse.
	/// </summary>
	public Chessman getChessman(){
		return _chessman;
	}
	
	public Enchantment getEnchantment(){
		return _enchantment;
	}

	public ConditionData getConditionData(){
		return _conditionData;
	}
	
	public virtual string getBattleTitle (){
		return null;
	}
	
	public virtual string getBattleDescription (){
		return null;
	}
	
	public virtual string getAddonIconName (){
		return null;
	}
	
	public virtual Category getCategory (){
		return Category.UNDEFINED;
	}
	
	public virtual int getWeight (){
		return -1;
	}
	
	/// <summary>
	/// The flag is set before _activate, so a second call, even one made from inside _activate,
	/// does nothing.
	/// </summary>
	public void activateCondition (){
		if(!_isActive){
			_isActive = true;
			_activate();
		}
	}
	
	public void deactiveCondition (){
		if(_isActive){
			_isActive = false;
			_deactivate();
		}
	}
	
	public bool isActive(){
		return _isActive;
	}
	#endregion interface IAddon



	/// <summary>
	/// Receives the conditions sharing this condition's weight and returns those to keep; by
	/// default it keeps them all.
	/// </summary>
	public virtual List<Condition> mergeSameWeight (List<Condition> conditionWithSameWeight){
		return conditionWithSameWeight;
	}

	/// <summary>
	/// Keeps only the last entry. For [a, b, c], a and b are deactivated and destroyed, and the
	/// same list object shrinks to [c] and is returned; lists of zero or one entry come back
	/// untouched.
	/// </summary>
	protected List<Condition> _mergeByLast(List<Condition> conditionWithSameWeight){
		if(conditionWithSameWeight.Count > 1){
			for(var i = 0; i < conditionWithSameWeight.Count - 1; i++){
				conditionWithSameWeight[i].deactiveCondition();
				Object.DestroyImmediate(conditionWithSameWeight[i]);
			}
			conditionWithSameWeight.RemoveRange(0,conditionWithSameWeight.Count - 1);
			return conditionWithSameWeight;
		}else{
			return conditionWithSameWeight;
		}
	}
	
	/// <summary>
	/// Mirror of _mergeByLast that keeps the first entry: [a, b, c] becomes [a] after b and c are
	/// deactivated and destroyed.
	/// </summary>
	protected List<Condition> _mergeByFirst(List<Condition> conditionWithSameWeight){
		if(conditionWithSameWeight.Count > 1){
			for(var i = 1; i < conditionWithSameWeight.Count; i++){
				conditionWithSameWeight[i].deactiveCondition();
				Object.DestroyImmediate(conditionWithSameWeight[i]);
			}
			conditionWithSameWeight.RemoveRange(1,conditionWithSameWeight.Count - 1);
			return conditionWithSameWeight;
		}else{
			return conditionWithSameWeight;
		}
	}
	
	virtual protected void _activate(){}
	virtual protected void _deactivate(){}
	
	/// <summary>
	/// Typed views of _componentContainer through 'as', so each yields null when the container is
	/// the other kind, and setting either one replaces the shared container.
	/// </summary>
	protected Chessman _chessman{
		get{
			return _componentContainer as Chessman;
		}
		set{
			_componentContainer = value;
		}
	}
	
	protected Enchantment _enchantment{
		get{
			return _componentContainer as Enchantment;
		}
		set{
			_componentContainer = value;
		}
	}
}
