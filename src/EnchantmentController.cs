/*
 * Tracks which enchantment sits on each battlefield point, in a dictionary keyed by Vector3, and
 * handles placing, replacing, querying and removing them. On enable it sizes the dictionary from
 * the grid and subscribes to unit position changes, after which every enchantment is marked taken
 * or released by whichever chessman stands on its point. Placing, destroying and clearing
 * enchantments post an enchantment change notification. Removal deactivates the enchantment,
 * clears its components and conditions and disables its GameObject rather than destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnchantmentController : DCBase {
	
	/// <summary>
	/// At most one enchantment per point; a key mapped to null is treated as an empty point by the
	/// lookups.
	/// </summary>
	private Dictionary<Vector3, Enchantment> _enchantmentDictionary;
	private Battlefield bf;

	private void OnEnable()
	{
		bf = GetComponent<Battlefield>();
		
		// Initial capacity is rows times columns, one slot per square.
		_enchantmentDictionary = new Dictionary<Vector3, Enchantment>(bf.rowNum * bf.columnNum);
		
		Quaritix.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, onUnitPositionChange);
	}
	
	private void OnDestroy()
	{
		Quaritix.NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);
	}
	
	/// <summary>
	/// Looks the chessman up through GamePlayManager.instance's battlefield rather than bf, then
	/// marks each enchantment taken or released; always returns true.
	/// </summary>
	private bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo)
	{
		GamePlayManager gpManager = GamePlayManager.instance;
		
		foreach (KeyValuePair<Vector3, Enchantment> pair in _enchantmentDictionary)
		{
			Vector3 point = pair.Key;
			Enchantment enchantment = pair.Value;
			
			if (enchantment != null)
			{
                        Chessman target;
				if (gpManager.bf.unitController.tryGetChessman(point, out target))
				{
					enchantment.taken(target);
				}
			    else
			    {
			        enchantment.release();
			    }
			}
		}
		
		return true;
	}
	
	public void postEnchantmentChange()
	{
	    Quaritix.NotificationCenter.DefaultCenter().postNotification("on enchantment change", null, null);   	
	}
	
	/// <summary>
	/// An empty or null point accepts any enchantment; an occupied one defers to the existing
	/// enchantment's canReplaceBy.
	/// </summary>
	public bool canPlaceOn(EnchantmentData data, Vector3 point)
	{
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			return _enchantmentDictionary[point].canReplaceBy(data);
		}
		
		return true;
	}
	
	/// <summary>
	/// A replaceable occupant is destroyed at once, without the fade, before the new enchantment
	/// takes its point; an irreplaceable one logs a warning and returns false with the board
	/// unchanged.
	/// </summary>
	public bool placeOn(Enchantment enchantment, Vector3 point)
	{   
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			if (_enchantmentDictionary[point].canReplaceBy(enchantment.getData()))
			{
				destroyEnchantment(_enchantmentDictionary[point]);
			}   
			else
			{
				Debug.LogWarning("Cannot replace enchantment(" + point.x + "," + point.y + ")");
				return false;
			}
		}
		
		enchantment.point = point;
		_enchantmentDictionary[point] = enchantment;
		
		// Activates the new enchantment's components before any chessman on the point is recorded
		// as taking it.
		enchantment.inBattle = true;
		
		Chessman target;
		if (bf.unitController.tryGetChessman(point, out target))
		{
			enchantment.taken(target);
		}

	    // When an occupant was replaced, destroyEnchantment has already posted once, so the change
	    // is announced twice.
	    this.postEnchantmentChange();
		
		return true;
	}
	
	public bool destroyEnchantmentWithAnimation(Vector3 point)
	{
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			return destroyEnchantmentWithAnimation(_enchantmentDictionary[point]);
		}
		
		return false;
	}
	
	public bool destroyEnchantmentWithAnimation(Enchantment enchantment)
	{
		if (enchantment == null)
		{
			return false;
		}
		
		// Removed by its stored point, so that point must still equal the key it was placed under.
		_enchantmentDictionary.Remove(enchantment.point);
		
		enchantment.inBattle = false;
		enchantment.release();
	    
        this.postEnchantmentChange();

		// Bookkeeping and the notification happen immediately; only the teardown and fade-out run
		// in the coroutine, which disables the object once hide finishes.
		StartCoroutine(_destroyEnchantment(enchantment));
		
		return true;
	}
	
	private IEnumerator _destroyEnchantment(Enchantment enchantment)
	{
		enchantment.clearComponents(true);
		enchantment.cm.clearConditions(true);
		yield return StartCoroutine(enchantment.hide());
		NGUITools.SetActiveSelf(enchantment.gameObject, false);
	}
	
	public bool destroyEnchantment(Vector3 point)
	{
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			return destroyEnchantment(_enchantmentDictionary[point]);
		}
		
		return false;
	}
	
	/// <summary>
	/// Same teardown as the animated version but done at once; the GameObject is deactivated, not
	/// destroyed.
	/// </summary>
	public bool destroyEnchantment(Enchantment enchantment)
	{
		if (enchantment == null)
		{
			return false;
		}
		
		_enchantmentDictionary.Remove(enchantment.point);
		
		enchantment.inBattle = false;
		enchantment.release();
		
		enchantment.clearComponents(true);
		enchantment.cm.clearConditions(true);
		NGUITools.SetActiveSelf(enchantment.gameObject, false);
		
		this.postEnchantmentChange();
		
		return true;
	}
	
	/// <summary>
	/// Returns null both for an unknown point and for a key that holds null.
	/// </summary>
	public Enchantment getEnchantment(Vector3 point)
	{
		if (_enchantmentDictionary.ContainsKey(point))
		{
			return _enchantmentDictionary[point];
		}
		
		return null;
	}
	
	public List<Enchantment> getEnchantments()
	{
		List<Enchantment> list = new List<Enchantment>(_enchantmentDictionary.Values);
		
		return list;
	}
	
	/// <summary>
	/// Camp.All returns everything; otherwise a copy is filtered to that camp, walking backwards so
	/// RemoveAt does not skip entries.
	/// </summary>
	public List<Enchantment> getEnchantments(DCPlayer.Camp camp)
	{
		if (camp == DCPlayer.Camp.All)
		{
			return getEnchantments();
		}
		
		List<Enchantment> list = getEnchantments();
		
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i].camp != camp)
			{
				list.RemoveAt(i);
			}
		}
		
		return list;
	}
	
	public void clearEnchantments()
	{
		if (_enchantmentDictionary.Count > 0)
		{
			// Each enchantment is torn down inside the loop without touching the dictionary, which
			// is cleared only afterwards because removing during foreach would invalidate the
			// enumerator.
			foreach (KeyValuePair<Vector3, Enchantment> pair in _enchantmentDictionary)
			{
				if (pair.Value != null)
				{
					Enchantment enchantment = pair.Value;
					enchantment.inBattle = false;
					enchantment.release();
					enchantment.clearComponents(true);
					enchantment.cm.clearConditions(true);
					NGUITools.SetActiveSelf(enchantment.gameObject, false);
				}
			}
			
			_enchantmentDictionary.Clear();
			
			// Posted once for the whole batch, and only if the dictionary was not empty.
			this.postEnchantmentChange();
		}
	}

	/// <summary>
	/// An empty or null point never blocks a summon; otherwise the enchantment's condition manager
	/// decides.
	/// </summary>
	public bool validateSummonWithEnchantment(Vector3 point, Chessman targetChessman)
	{
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			Enchantment enchantment = _enchantmentDictionary[point];
			return enchantment.cm.canSummonOnTerrain(targetChessman);
		}
	    
	    return true;
	}
	
	public bool validateSummonWithEnchantment(Vector3 point, ChessmanData data, DCPlayer.Camp camp)
	{
		if (_enchantmentDictionary.ContainsKey(point) && _enchantmentDictionary[point] != null)
		{
			Enchantment enchantment = _enchantmentDictionary[point];
			return enchantment.cm.canSummonOnTerrain(data, camp);
		}
		
		return true;
	}

	/// <summary>
	/// Scans the 3x3 block around the center truncated to integers, skipping points outside the
	/// battlefield and, unless containsCenter, the center itself; center (2,3) with containsCenter
	/// false tests the eight neighbours from (1,2) to (3,4).
	/// </summary>
	public List<Vector3> getValidPointAround(Vector3 centerPoint, EnchantmentData data, bool containsCenter)
	{
		int centerX = (int)centerPoint.x;
		int centerY = (int)centerPoint.y;

		List<Vector3> list = new List<Vector3>();
		
		for (int y = centerY - 1; y <= centerY + 1; y++)
		{
			for (int x = centerX - 1; x <= centerX + 1; x++)
			{
				Vector3 point = new Vector3(x, y);
				
				if (bf.isOutside(point) || (!containsCenter && point == centerPoint))
				{
					continue;
				}
				
				if (this.canPlaceOn(data,point))
				{
					list.Add(point);
				}
			}
		}
		
		return list;
	}

	/// <summary>
	/// Returns null when the battlefield gives no list for the range; otherwise filters that list
	/// in place, backwards, to the points canPlaceOn accepts.
	/// </summary>
	public List<Vector3> getValidPointBySpecialRange(Vector3 from, EnchantmentData data, Battlefield.SpecialAddonRange range)
	{
		List<Vector3> list = bf.getSpecialRangePoints(from, range);
		
		if (list == null)
		{
			return null;
		}
		
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (!this.canPlaceOn(data, list[i]))
			{
				list.RemoveAt(i);
			}
		}
		
		return list;
	}
}
