/*
 * A board-square enchantment: a UI object that holds ChessmanComponent instances grouped by
 * component type, plus a ConditionManager, and shows a glow sprite tinted by camp.
 * createEnchantment obtains the GameObject and calls init, which loads the sprite name, replace
 * rule, camp, components and conditions from the data. Components are switched on and off with the
 * inBattle flag, and addComponent and removeComponent keep each component's state in step with it.
 * takenBy, set through taken and release, makes the widget half transparent while a chessman
 * stands on the square.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Enchantment : DCBase, IAddonSender, IComponentContainer
{
	public enum ReplaceMethod
	{
		Overwritable,
		Eternal
	}
	
	public enum Style
	{
		Regular
	}
	
	/// <summary>
	/// Glow tints chosen in updateStyle by camp; Neutral and any camp not listed there get white.
	/// </summary>
	public static Color ColorHero = new Color(0f, 0.894118f, 0.866667f);
	public static Color ColorDungeon = new Color(0.917647f, 0.278431f, 0.235294f);
	public static Color ColorNeutral = new Color(1f, 1f, 1f);
	
	public string spriteName;
	public ReplaceMethod replaceMethod;
	public GameObject spriteFolder;
	public GameObject componentFolder;
	public DCUIEventHandler eventHandler;
	public GameObject regular;
	public UISprite sprite;
	public UISprite animateSprite;
	public UISprite spriteGlow;
	public Chessman takenBy;
	
	private DCPlayer.Camp _camp;
	private Style _style;
	private Vector3 _point;
	private int _nextAddonId;
	private bool _inBattle;
	private EnchantmentData _data;
	/// <summary>
	/// Components keyed by ChessmanComponent.Type; a list is created the first time a type is added
	/// and stays in the dictionary, possibly empty, after removals or clearComponents.
	/// </summary>
	private Dictionary<ChessmanComponent.Type, List<ChessmanComponent>> _componentDictionary = new Dictionary<ChessmanComponent.Type, List<ChessmanComponent>>();
	/// <summary>
	/// Created by the field initializer, so each Enchantment has its own ConditionManager, but it
	/// is only bound to this container when init calls _cm.init(this).
	/// </summary>
	private ConditionManager _cm = ScriptableObject.CreateInstance<ConditionManager>();
	
	/// <summary>
	/// Takes the GameObject from the GamePlayManager resource pool when a manager exists, otherwise
	/// instantiates the Enchantment prefab; the object must carry an Enchantment component, which
	/// is then initialised from data.
	/// </summary>
	public static Enchantment createEnchantment(EnchantmentData data, Transform parent, Vector3 localPosition, DCPlayer.Camp camp)
	{
		GamePlayManager gpManager = GamePlayManager.instance;
		GameObject go;
		
		if (gpManager != null)
		{
			go = gpManager.resourcePool.getNextObject("enchantment");
		}
		else
		{
			ResourceLoader loader = ResourceLoader.instance;
			GameObject prefab = loader.getPrefab("Enchantment");
			go = Instantiate<GameObject>(prefab);
		}
		
		go.name = data.id;
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.transform.localScale = Vector3.one;
		
		Enchantment enchantment = go.GetComponent<Enchantment>();
		enchantment.init(data, camp);
		
		return enchantment;
	}
	
	public DCPlayer.Camp camp
	{
		get
		{
			return _camp;
		}
		set
		{
			_camp = value;
			
			// Refreshes the glow colour and sprites for the new camp while the style is Regular.
			if (style == Style.Regular)
			{
				updateStyle();
			}
		}
	}
	
	public Style style
	{
		get
		{
			return _style;
		}
		set
		{
			_style = value;
			
			if (style == Style.Regular)
			{
				updateStyle();
			}
		}
	}
	
	public Vector3 point
	{
		get
		{
			return _point;
		}
		set
		{
			_point = value;
		}
	}
	
	/// <summary>
	/// Pre-increments, so each read hands out a new id: after init resets the counter to 0, the
	/// first read gives 1 and the second 2. Merely reading it consumes an id.
	/// </summary>
	public int nextAddonId
	{
		get
		{
			_nextAddonId++;
			return _nextAddonId;
		}
	}
	
	public ConditionManager cm
	{
		get
		{
			return _cm;
		}
	}
	
	public bool inBattle
	{
		get
		{
			return _inBattle;
		}
		set
		{
			// Only a real change toggles components, so assigning the same value again does not
			// activate or deactivate them a second time.
			if (_inBattle != value)
			{
				_inBattle = value;
				
				if (_inBattle)
				{
					activateBattleComponents();
				}
				else
				{
					deactivateBattleComponents();
				}
			}
		}
	}
	
	public void init(EnchantmentData data, DCPlayer.Camp targetCamp)
	{
		_nextAddonId = 0;
		_data = data;
		spriteName = data.spriteName;
		replaceMethod = data.replaceMethod;
		// The camp setter runs updateStyle, which reads spriteName, so spriteName has to be
		// assigned before this line.
		camp = targetCamp;
		// Keeps the components added below inactive until the controller places the enchantment
		// and sets inBattle to true.
		inBattle = false;
		
		if (data.components != null)
		{
			for (int i = 0; i < data.components.Length; i++)
			{
				addComponent(data.components[i], null);
			}
		}
		
		// Binds the condition manager to this container after the components exist and before any
		// condition is added.
		_cm.init(this);
		
		if (data.conditions != null)
		{
			for (int i = 0, count = data.conditions.Length; i < count; i++)
			{
				_cm.addCondition(data.conditions[i], null);
			}
		}
		
		eventHandler.setHandler(new UEHTerrain());
		resetDepth(20);
	}
	
	public EnchantmentData getData()
	{
		return _data;
	}
	
	/// <summary>
	/// Builds a newline-separated tooltip: the localized name, an eternal marker when replaceMethod
	/// is Eternal, then every non-empty battle description, conditions first and components after,
	/// in getAllAddons order.
	/// </summary>
	public string getInfo()
	{
		DCLocalization localization = DCLocalization.instance;
		List<string> lines = new List<string>();
		
		lines.Add(localization.Get(_data.name));
		
		if (replaceMethod == ReplaceMethod.Eternal)
		{
			lines.Add(localization.Get("enchantment_eternal"));
		}
		
		List<IAddon> addons = getAllAddons();
		for (int i = 0; i < addons.Count; i++)
		{
			string description = addons[i].getBattleDescription();
			if (!string.IsNullOrEmpty(description))
			{
				lines.Add(description);
			}
		}
		
		return string.Join("\n", lines.ToArray());
	}
	
	/// <summary>
	/// An Overwritable enchantment yields to anything; an Eternal one yields only to another
	/// Eternal. Example: Eternal here and Overwritable incoming returns false.
	/// </summary>
	public bool canReplaceBy(EnchantmentData otherEnchantment)
	{
		if (replaceMethod == ReplaceMethod.Overwritable)
		{
			return true;
		}
		
		if (otherEnchantment.replaceMethod == ReplaceMethod.Eternal)
		{
			return true;
		}
		
		return false;
	}
	
	public void taken(Chessman takingChessman)
	{
		if (takenBy != takingChessman)
		{
			takenBy = takingChessman;
			updateStyle();
		}
	}
	
	public void release()
	{
		takenBy = null;
		
		// Restyles only in battle; otherwise the alpha is left as it was until the next
		// updateStyle.
		if (inBattle)
		{
			updateStyle();
		}
	}
	
	/// <summary>
	/// Fades from transparent over 0.5 s to full opacity, or to half when a chessman stands on the
	/// square, matching the alpha updateStyle sets.
	/// </summary>
	public IEnumerator show()
	{
		float duration = 0.5f;
		gameObject.GetComponent<UIWidget>().alpha = 0f;
		
		if (takenBy == null)
		{
			DCTweenAlpha.Begin(gameObject, duration, 1f);
		}
		else
		{
			DCTweenAlpha.Begin(gameObject, duration, 0.5f);
		}
		
		yield return new WaitForSeconds(duration);
	}
	
	public IEnumerator hide()
	{
		float duration = 0.5f;
		DCTweenAlpha.Begin(gameObject, duration, 0f);
		yield return new WaitForSeconds(duration);
	}
	
	public ChessmanComponent addComponent(ChessmanComponentData data, IAddonSender sender)
	{
		// The null check also covers a type key stored with a null list.
		if (!_componentDictionary.ContainsKey(data.type) || _componentDictionary[data.type] == null)
		{
			_componentDictionary[data.type] = new List<ChessmanComponent>();
		}
		
		// Instantiates the class named by data.name. The component is filed under data.type while
		// removeComponent looks it up by getComponentType(), so the two must agree for removal to
		// find it.
		ChessmanComponent component = componentFolder.AddComponent(Type.GetType(data.name)) as ChessmanComponent;
		_componentDictionary[data.type].Add(component);
		component.addonId = nextAddonId;
		component.onAddToContainer(this, data, sender);
		
		// Components added mid-battle are activated at once to match those the inBattle setter
		// activated.
		if (_inBattle)
		{
			component.activateComponent();
		}
		
		return component;
	}
	
	/// <summary>
	/// Maps T to a component type through ChessmanComponent.TypeMapping and casts every stored
	/// component of that type to T. Returns null when T is unmapped or no list for that type was
	/// ever created, but an empty list when one was created and emptied.
	/// </summary>
	public List<T> getComponents<T>()
	{
		Type type = typeof(T);
		
		if (ChessmanComponent.TypeMapping.ContainsKey(type))
		{
			ChessmanComponent.Type componentType = ChessmanComponent.TypeMapping[type];
			
			if (_componentDictionary.ContainsKey(componentType))
			{
				int count = _componentDictionary[componentType].Count;
				List<T> list = new List<T>(count);
				
				for (int i = 0; i < count; i++)
				{
					object component = _componentDictionary[componentType][i];
					list.Add((T)component);
				}
				
				return list;
			}
		}
		
		return null;
	}
	
	public void clearComponents(bool force)
	{
		// Forced clearing deactivates every component whatever inBattle is, destroys it directly
		// and empties each list without going through removeComponent.
		if (force)
		{
			foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> pair in _componentDictionary)
			{
				for (int i = 0; i < pair.Value.Count; i++)
				{
					pair.Value[i].deactivateComponent();
					Destroy(pair.Value[i]);
				}
				
				pair.Value.Clear();
			}
		}
		else
		{
			foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> pair in _componentDictionary)
			{
				// Walks backwards because removeComponent removes from this same list; only list
				// contents change, not the dictionary, so the foreach stays valid.
				for (int i = pair.Value.Count - 1; i >= 0; i--)
				{
					removeComponent(pair.Value[i]);
				}
			}
		}
	}
	
	public List<IAddon> getAllAddons()
	{
		List<IAddon> list = new List<IAddon>();
		List<Condition> conditions = _cm.getConditions();
		
		if (conditions != null)
		{
			list.AddRange(conditions.ConvertAll<IAddon>(input => input));
		}
		
		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> pair in _componentDictionary)
		{
			list.AddRange(pair.Value.ConvertAll<IAddon>(input => input));
		}
		
		return list;
	}
	
	public bool removeComponent(ChessmanComponent component)
	{
		ChessmanComponent.Type type = component.getComponentType();
		
		if (_componentDictionary.ContainsKey(type))
		{
			int index = _componentDictionary[type].IndexOf(component);
			if (index < 0)
			{
				return false;
			}
			
			// Deactivated only in battle, since that is when components are active.
			if (_inBattle)
			{
				component.deactivateComponent();
			}
			
			_componentDictionary[type].RemoveAt(index);
			Destroy(component);
			
			return true;
		}
		
		return false;
	}
	
	private void activateBattleComponents()
	{
		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> pair in _componentDictionary)
		{
			// Components filed under Type.None are skipped when battle starts.
			if (pair.Key != ChessmanComponent.Type.None)
			{
				for (int i = 0, count = pair.Value.Count; i < count; i++)
				{
					pair.Value[i].activateComponent();
				}
			}
		}
	}
	
	private void deactivateBattleComponents()
	{
		foreach (KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> pair in _componentDictionary)
		{
			if (pair.Key != ChessmanComponent.Type.None)
			{
				for (int i = 0, count = pair.Value.Count; i < count; i++)
				{
					pair.Value[i].deactivateComponent();
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the regular visual, tints the glow by camp, copies spriteName to the main and animated
	/// sprites and uses spriteName plus " glow" for the glow sprite; alpha becomes 0.5 while
	/// takenBy is set and 1 otherwise.
	/// </summary>
	private void updateStyle()
	{
		NGUITools.SetActiveSelf(regular, true);
		
		switch (_camp)
		{
		case DCPlayer.Camp.Hero:
			spriteGlow.color = ColorHero;
			break;
			
		case DCPlayer.Camp.Dungeon:
			spriteGlow.color = ColorDungeon;
			break;
			
		case DCPlayer.Camp.Neutral:
		default:
			spriteGlow.color = ColorNeutral;
			break;
		}
		
		sprite.spriteName = animateSprite.spriteName = spriteName;
		spriteGlow.spriteName = spriteName + " glow";
		
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		if (widget != null)
		{
			if (takenBy == null)
			{
				widget.alpha = 1f;
			}
			else
			{
				widget.alpha = 0.5f;
			}
		}
	}
	
	/// <summary>
	/// Stacks glow under the animated sprite under the main sprite: with the default 20, widget and
	/// glow get 20, animateSprite 21 and sprite 22.
	/// </summary>
	public void resetDepth(int baseDepth = 20)
	{
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.depth = baseDepth;
		}
		
		spriteGlow.depth = baseDepth;
		animateSprite.depth = baseDepth + 1;
		sprite.depth = baseDepth + 2;
	}
}
