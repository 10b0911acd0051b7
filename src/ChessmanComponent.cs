/*
 * Base class for addons attached to a chessman or an enchantment. Setup stores the container and
 * the component data, then passes the parameter map to initParam for subclasses; the event type a
 * component answers is read from that data. activateComponent and deactivateComponent toggle
 * _isActive and call the _activate and _deactivate hooks once per change, which subclasses use to
 * register and unregister with the event center. The virtual getters return neutral defaults for
 * subclasses to override.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChessmanComponent : DCBase, IAddon, IGPEventHandler
{
	public enum Type
	{
		ChessmanAction		= 0,
		OnLeaderSkill		= 1,
		StageStart			= 2,
		WillEnterBattlefield	= 3,
		DidEnterBattlefield		= 4,
		DidActivateItem		= 5,
		BattleStart			= 6,
		BattleEnd			= 7,
		UnitCombat			= 8,
		DidTakeDamage		= 9,
		WillDie				= 10,
		DidDie				= 11,
		WillEnterGraveyard	= 12,
		DidEnterGraveyard	= 13,
		LeaveBattlefield	= 14,
		
		Aura				= 15,

		// Types no event raises: a component of these is not switched on by battle.
		Ability				= 16,
		None				= 17
	}
	
	/// <summary>
	/// Maps each event interface to its Type value; Ability and None have no entry.
	/// </summary>
	public static Dictionary<System.Type, Type> TypeMapping = new Dictionary<System.Type, Type>()
		{
			{ typeof(IChessmanAction), Type.ChessmanAction},
			{ typeof(IOnLeaderSkill), Type.OnLeaderSkill},
			{ typeof(IStageStart), Type.StageStart},
			{ typeof(IUnitCombat), Type.UnitCombat},
			{ typeof(IWillEnterBattlefield), Type.WillEnterBattlefield},
			{ typeof(IDidEnterBattlefield), Type.DidEnterBattlefield},
			{ typeof(IDidActivateItem), Type.DidActivateItem},
			{ typeof(IBattleStart), Type.BattleStart},
			{ typeof(IBattleEnd), Type.BattleEnd},
			{ typeof(IDidTakeDamage), Type.DidTakeDamage},
			{ typeof(IWillDie), Type.WillDie},
			{ typeof(IDidDie), Type.DidDie},
			{ typeof(IWillEnterGraveyard), Type.WillEnterGraveyard},
			{ typeof(IDidEnterGraveyard), Type.DidEnterGraveyard},
			{ typeof(ILeaveBattlefield), Type.LeaveBattlefield}
		
			, { typeof(IAura), Type.Aura}
		};
	
	public int addonId;
	
	protected IComponentContainer	_componentContainer;
	
	protected ChessmanComponentData	_componentData;
	
	protected bool					_isActive;
	
	public virtual void onAddToContainer(IComponentContainer componentContainer, object data, IAddonSender sender)
	{
		_componentContainer = componentContainer;
		_componentData = data as ChessmanComponentData;
		
		// initParam runs here, so it finishes before any subclass code placed after its
		// base.onAddToChessman call.
		initParam(_componentData.param);
	}
	
	public virtual void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		onAddToContainer(chessman, data, sender);
	}
	
	protected virtual void initParam(Dictionary<string,string> param)
	{
	}
	
	public Chessman getChessman() { return _chessman; }
	public Enchantment getEnchantment() { return _enchantment; }
	
	public virtual int getAddonPriority()
	{
		return 0;
	}
	
	public virtual bool canBeDispelled()
	{
		return true;
	}
	
	public ChessmanComponentData getComponentData()
	{
		return _componentData;
	}
	
	public virtual Type getComponentType()
	{
		if (_componentData != null) return _componentData.type;
		
		// Without component data, the type falls back to ChessmanAction after this warning.
		Debug.LogWarning("[ChessmanComponent][getComponentType] Component data doesn't exist");
		return Type.ChessmanAction;
	}
	
	public virtual string getBattleTitle()
	{
		return null;
	}
	
	public virtual string getBattleDescription()
	{
		return null;
	}
	
	public virtual string getAddonIconName()
	{
		return null;
	}
	
	public virtual bool shouldExecuteEvent(GPEvent e)
	{
		return true;
	}
	
	/// <summary>
	/// The default handler does nothing and ends after one frame.
	/// </summary>
	public virtual IEnumerator onReceiveEvent(GPEvent e)
	{
		yield return null;
	}
	
	public bool isActive()
	{
		return _isActive;
	}
	
	public void activateComponent()
	{
		// The guard turns repeat calls into no-ops, so a hook never registers the same handler
		// twice.
		if (_isActive == false)
		{
			_isActive = true;
			_activate();
		}
	}
	
	public void deactivateComponent()
	{
		if (_isActive == true)
		{
			_isActive = false;
			_deactivate();
		}
	}
	
	protected virtual void _activate() {}
	protected virtual void _deactivate() {}
	
	/// <summary>
	/// _chessman and _enchantment are typed views over one container field: whichever type the
	/// container has, the other view reads null, and setting either view replaces the container.
	/// </summary>
	protected Chessman _chessman
	{
		get { return _componentContainer as Chessman; }
		set { _componentContainer = value; }
	}
	
	protected Enchantment _enchantment
	{
		get { return _componentContainer as Enchantment; }
		set { _componentContainer = value; }
	}
}
