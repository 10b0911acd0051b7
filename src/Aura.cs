/*
 * Tracks the chessmen an aura currently affects in effectList and leaves the actual effect to
 * subclasses through onFindNewUnit and onAffectedUnitLeave. Activation registers for battlefield
 * enter and leave events and the "on unit position change" notification, then scans units already
 * in range. A unit is tracked only when onFindNewUnit accepts it, and every removal path calls
 * onAffectedUnitLeave before dropping it. A position change or deactivation resets everything, and
 * a position change then rescans. Range selects both the unit list used for scans and the point
 * area used to filter events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

/**
 * 光环
 */
public class Aura : ChessmanComponent, IAddonSender, IAura
{
	#region 光环作用范围

	/// <summary>
	/// Near is the enum's zero value, so an aura whose parameters have no "range" key behaves as
	/// Near.
	/// </summary>
	public enum Range
	{
		Near, NearAndSelf, Map, MapExceptSelf, Self
	}

	#endregion



	// 光环作用目标
	protected List<Chessman> effectList;
	// 光环作用范围
	protected Range range;

	#region override

	public override void onAddToContainer (IComponentContainer componentContainer, object data, IAddonSender sender)
	{
		base.onAddToContainer (componentContainer, data, sender);

		// The list exists only after this call, so every other member depends on onAddToContainer
		// having run; 25 is just the starting capacity.
		effectList = new List<Chessman>(25);
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		if (param != null)
		{
			if (param.ContainsKey("range"))
			{
				// Enum.Parse needs an exact member name such as "MapExceptSelf" and throws on an
				// unknown one; without the key, range keeps its current value.
				range = (Range)System.Enum.Parse(typeof(Range), param["range"]);
			}
		}
	}

	// 处理位置改变通知。
	public bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo)
	{
		// Resetting first undoes the effect on every tracked unit, so units that moved out of
		// range lose it; the rescan then re-adds only units still in range.
		reset();
		checkEffectRange();
		return true;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman target = e.sender as Chessman;
		// Events are handled only when the sender is a Chessman standing on a point returned by
		// getArea.
		if (target != null && isPointInRange(target.point))
		{
			// The index check stops a unit that is already tracked from being offered to
			// onFindNewUnit a second time.
			int effectIndex = effectList.IndexOf(target);
			if (e.type == Type.DidEnterBattlefield)
			{
				// A unit is tracked only when the subclass actually applied something to it, so
				// effectList holds affected units only.
				if (effectIndex < 0 && onFindNewUnit(target))
				{// 侦测到新目标。
					effectList.Add(target);
				}
			}
			else if (e.type == Type.LeaveBattlefield && effectIndex >= 0)
			{
				// The undo hook runs before removal, while the unit is still known to be tracked.
				onAffectedUnitLeave(target);
				effectList.RemoveAt(effectIndex);
			}
		}
		yield return null;
	}


	protected override void _activate()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.register(Type.DidEnterBattlefield, this);
		gpm.eventCenter.register(Type.LeaveBattlefield, this);

		NotificationCenter.DefaultCenter().onNotification("on unit position change", null, onUnitPositionChange);

		// The initial scan picks up units that were already on the field before the aura became
		// active.
		checkEffectRange();
	}

	protected override void _deactivate()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		gpm.eventCenter.unregister(Type.DidEnterBattlefield, this);
		gpm.eventCenter.unregister(Type.LeaveBattlefield, this);

		NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);

		// Reset runs after unregistering, so no enter event can add units back to the list once it
		// has been emptied.
		reset();
	}

	#endregion

	protected virtual bool onFindNewUnit(Chessman targetChessman)
	{ 
		// Returning false by default means a plain Aura never tracks or affects anyone.
		return false;
	}
	protected virtual void onAffectedUnitLeave(Chessman targetChessman)
	{}

	protected void reset()
	{
		// Calls the undo hook for every tracked unit, starting with the one added last, and
		// empties the list afterwards.
		for (int i = effectList.Count - 1; i >= 0; i--)
		{
			onAffectedUnitLeave(effectList[i]);
		}
		effectList.Clear();
	}

	// 检查已处于位置的单位是否有受到作用。
	protected void checkEffectRange()
	{
		List<Chessman> chessmanList = getChessmanListInRange();
		if (chessmanList != null)
		{
			for (int i = 0; i < chessmanList.Count; i++)
			{
				// Each listed unit not yet tracked is offered once; units already in effectList
				// are skipped.
				if (effectList.IndexOf(chessmanList[i]) < 0 && onFindNewUnit(chessmanList[i]))
				{
					effectList.Add(chessmanList[i]);
				}
			}
		}
	}
	
	// 受到作用的单位。
	protected List<Chessman> getChessmanListInRange()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		List<Chessman> result = null;
		if (range == Range.Map)
		{
			// Map takes the unit controller's full list at the ImmuneLeaderSkill filter level.
			result = gpm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else if (range == Range.MapExceptSelf)
		{
			result = gpm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			// Removes the aura's own chessman from the list it got from the controller.
			result.Remove(_chessman);
		}
		else if (range == Range.Near)
		{
			result = gpm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else if (range == Range.NearAndSelf)
		{
			result = gpm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			// The aura's own chessman is appended only when its capability filter level is below
			// ImmuneLeaderSkill.
			if (_chessman.cm.getCapabilityFilterLevel() < (int)UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)
			{
				result.Add(_chessman);
			}
		}
		else
		{
			Chessman chessman;
			// Self looks up the chessman on the container's point; if none is found, or for any
			// other range value, result stays null and the scan adds nothing.
			if (range == Range.Self && gpm.bf.unitController.tryGetChessman(_componentContainer.point, out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
			{
				List<Chessman> temp = new List<Chessman>();
				temp.Add(chessman);
				result = temp;
			}
		}

		return result;
	}

	// 目标位置点是否处于作用范围中。
	protected bool isPointInRange(Vector3 targetPoint)
	{
		List<Vector3> area = getArea();
		return area.Contains(targetPoint);
	}
	
	// 获取光环区域坐标。
	protected List<Vector3> getArea()
	{
		GamePlayManager gpm = GamePlayManager.instance;
		if (range == Range.Map)
		{
			// Map covers every point the unit controller reports for the map.
			return gpm.bf.unitController.getFullMapPoints();
		}
		else if (range == Range.MapExceptSelf)
		{
			List<Vector3> arr = gpm.bf.unitController.getFullMapPoints();
			// MapExceptSelf is the full map without the container's own point.
			arr.Remove(_componentContainer.point);
			return arr;
		}
		else if (range == Range.Near)
		{
			List<Vector3> nearPoints = new List<Vector3>();
			if (range == Range.NearAndSelf)
			{
				nearPoints.Add(_componentContainer.point);
			}
			Vector3 checkPoint;
			// Walks offsets -1..1 on x and y around the container point, skips the centre and
			// drops points outside the battlefield; a point on one edge therefore yields 5 of the
			// 8 neighbours.
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					if (i == 0 && j == 0)
					{ continue; }
					checkPoint = _componentContainer.point + new Vector3(i, j);
					if (!gpm.bf.isOutside(checkPoint))
					{
						nearPoints.Add(checkPoint);
					}
				}
			}
			return nearPoints;
		}
		else if (range == Range.NearAndSelf)
		{
			List<Vector3> nearPoints = new List<Vector3>();
			if (range == Range.NearAndSelf)
			{
				nearPoints.Add(_componentContainer.point);
			}
			Vector3 checkPoint;
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					// This loop does not skip the centre, so it covers the whole 3×3 block that
					// isOutside allows.
					checkPoint = _componentContainer.point + new Vector3(i, j);
					if (!gpm.bf.isOutside(checkPoint))
					{
						nearPoints.Add(checkPoint);
					}
				}
			}
			return nearPoints;
		}
		else if (range == Range.Self)
		{
			// Self covers only the container's own point.
			List<Vector3> temp = new List<Vector3>();
			temp.Add(_componentContainer.point);
			return temp;
		}

		// Any other range value yields null.
		return null;
	}
}
