using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a random unit on a valid point that lacks the "notHasAddonName" addon and, when set, has
/// the "hasAddonName" addon. Addons are matched by their runtime class name.
/// </summary>
public class AddonTargeting : DCScriptBase, ITargeting
{
	/// <summary>
	/// These are fields, so a value set by one call stays for the next call on the same instance
	/// when that key is missing.
	/// </summary>
	private string targetCamp;
	private string notHasAddonName;
	private string hasAddonName;

	#region ITargeting implementation
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;
		if(param != null)
		{
			if(param.ContainsKey("notHasAddonName"))
				notHasAddonName = param["notHasAddonName"];
			if(param.ContainsKey("hasAddonName"))
				hasAddonName = param["hasAddonName"];
			if(param.ContainsKey("camp"))
				targetCamp = param["camp"];
		}

		// get point passed check
		List<Chessman> targetChessmenList = new List<Chessman>();
		if(validPoints != null)
		{
			Chessman chessman = null;
			for(int i = 0; i < validPoints.Count; ++i)
			{
				if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
				{
					targetChessmenList.Add(chessman);
				}
			}
		}

		// filter camp
		if(!string.IsNullOrEmpty(targetCamp))
		{
			// The camp string must match an enum name exactly, since this parse is case sensitive.
			DCPlayer.Camp theCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for(int i = targetChessmenList.Count - 1; i >= 0; --i)
			{
				if(targetChessmenList[i].camp != theCamp)
				{
					targetChessmenList.RemoveAt(i);
				}
			}
		}

		List<IAddon> addonList = null;
		List<string> addonNameList = new List<string>();

		// Walks backwards so RemoveAt does not shift the entries still to be checked.
		for(int i = targetChessmenList.Count - 1; i >= 0; i--)
		{
			addonList = targetChessmenList[i].getAllAddons();
			addonNameList.Clear();
			for( int j = 0; j < addonList.Count; j++ )
			{
				addonNameList.Add(addonList[j].GetType().Name);
			}

			// With no notHasAddonName the lookup is for null, which never matches a type name, so
			// this filter is off.
			if(addonNameList.Contains(notHasAddonName))
			{
				targetChessmenList.RemoveAt(i);
			}
			else if(!string.IsNullOrEmpty(hasAddonName) && !addonNameList.Contains(hasAddonName))
			{
				targetChessmenList.RemoveAt(i);
			}
		}

		// random get target
		if(targetChessmenList.Count > 0)
		{
			Chessman chessman = targetChessmenList[UnityEngine.Random.Range(0, targetChessmenList.Count)];
			targetPoint = chessman.point;
			return true;
		}

		return false;
	}
	#endregion
}

/// <summary>
/// Alliese count in combat area targeting.
/// </summary>
public class AlliseCountInCombatAreaTargeting : DCScriptBase, ITargeting
{
	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was validated, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">Parameters, contain 'atLeast'(int) and 'filterCondition'(string).</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// handle params
		int atLeast = 0;
		string filterCondition = null;
		if(param != null)
		{
			if(param.ContainsKey("atLeast"))
				atLeast = int.Parse(param["atLeast"]);
			if(param.ContainsKey("filterCondition"))
				filterCondition = param["filterCondition"];
		}

		// prepare search
		Chessman chessman = null;
		List<Vector3> area = null;
		// Holds one entry per valid point, with -1 for points that cannot score, so index i still
		// maps to validPoints[i].
		List<int> countList = new List<int>(validPoints.Count); // Must have the same arrangement with validPoints
		List<Chessman> allies = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

		for(int i = 0; i < validPoints.Count; i++)
		{
			if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)
				&& chessman.camp == DCPlayer.Camp.Dungeon)
			{
				area = getCombatArea(chessman);
				if(area != null)
				{
					countList.Add(getAlliesCountInArea(area, allies, chessman));
				}
				else
				{
					countList.Add(-1);
				}
			}
			else
			{
				countList.Add(-1);
			}
		}

		// get most priority chessmans' point list
		List<Chessman> prepareResult = getMostPriorityChessmanList(countList, validPoints, atLeast);
		// Null means even the best score is below atLeast.
		if(prepareResult == null)
		{
			targetPoint = Vector3.zero;
			return false;
		}

		// Condition filter
		if(!string.IsNullOrEmpty(filterCondition))
		{
			ConditionData para = new ConditionData();
			para.name = filterCondition;
			for(int i = prepareResult.Count-1; i >= 0; i--)
			{
				// Units that already have the named condition are dropped, so the filter excludes
				// rather than requires it.
				if(prepareResult[i].cm.findCondition(para) != null)
					prepareResult.RemoveAt(i);
			}
		}


		// Random point
		if(prepareResult.Count > 0)
		{
			int i = UnityEngine.Random.Range(0, prepareResult.Count);
			targetPoint = prepareResult[i].point;
			return true;
		}
		else
		{
			targetPoint = Vector3.zero;
			return false;
		}
	}
	#endregion

	private List<Vector3> getCombatArea(Chessman chessman)
	{
		List<IUnitCombat> combatList = chessman.getComponents<IUnitCombat>();
		// A unit with no combat components gets a null area and scores -1.
		if(combatList == null)
			return null;
		
		List<Vector3> area = new List<Vector3>();
		for(int i = 0; i < combatList.Count; i++)
		{
			// Areas from several combat components are joined without removing duplicates. That is
			// harmless because only Contains is used.
			area.AddRange(combatList[i].getActionArea(chessman.point));
		}
		return area;
	}

	private int getAlliesCountInArea(List<Vector3> area, List<Chessman> units, Chessman chessman)
	{
		int count = 0;
		for(int i = 0; i < units.Count; i++)
		{
			// The unit is not counted in its own area.
			if(units[i] != chessman && area.Contains(units[i].point))
				count += 1;
		}
		return count;
	}

	/// <summary>
	/// Gets the most priority chessman list.
	/// </summary>
	/// <returns>The most priority action list.</returns>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="atLeast">At least combatable counts.</param>
	private List<Chessman> getMostPriorityChessmanList(List<int> countList, List<Vector3> validPoints, int atLeast)
	{
		// find max count
		List<int> sortedList = new List<int>(countList);
		sortedList.Sort(
			delegate(int x, int y)
			{
				int compareValue = x.CompareTo(y);
				return compareValue * (-1);
			}
		);
		int maxCount = sortedList[0];
		
		// compare
		if(maxCount < atLeast)
		{
			return null;
		}
		else
		{
			List<Chessman> chessmanList = new List<Chessman>();
			Chessman chessman = null;
			for(int i = 0; i < countList.Count; i++)
			{
				if(countList[i] == maxCount && GamePlayManager.instance.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill) && chessman.camp == DCPlayer.Camp.Dungeon)
					chessmanList.Add(chessman);
			}
			return chessmanList;
		}
	}
}

/// <summary>
/// Good position to combat targeting.
/// NOTE: This strategy only work for attacker at this time.
/// </summary>
public class GoodPositionToCombatTargeting : DCScriptBase, ITargeting
{
	/// <summary>
	/// Defaults apply only on the first call; params set by an earlier call persist on this
	/// instance.
	/// </summary>
	private string combatType = "AttackNearOne";
	private int combatRange = 1;

	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was validated, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">Parameters, contain 'combatType'(string) and 'combatRange'(int).</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// init variables
		targetPoint = Vector3.zero;

		// handle params
		if(param != null)
		{
			if(param.ContainsKey("combatType"))
				combatType = param["combatType"];
			if(param.ContainsKey("combatRange"))
				combatRange = int.Parse(param["combatRange"]);
		}
		
		// prepare search
		List<Chessman> enemies = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if(enemies == null || enemies.Count == 0)
			return false;
		
		List<Vector3> fallInAreaPoints = new List<Vector3>();
		for(int i = 0; i < validPoints.Count; i++)
		{
			if(isGoodPositionToCombat(validPoints[i], enemies))
				fallInAreaPoints.Add(validPoints[i]);
		}
		
		// Random get skill target
		if(fallInAreaPoints.Count > 0)
		{
			targetPoint = fallInAreaPoints[UnityEngine.Random.Range(0, fallInAreaPoints.Count)];
			return true;
		}
		return false;
	}
	#endregion

	private bool isGoodPositionToCombat(Vector3 fromPoint, List<Chessman> enemies)
	{
		int combatableCount = 0;
		List<Vector3> combatArea;

		switch(combatType)
		{
		case "RemoteAttack":
			combatArea = RemoteAttack.getActionArea(fromPoint, combatRange);
			break;
		case "PenetrationAttack":
			combatArea = PenetrationAttack.getActionArea(fromPoint, combatRange);
			break;
		case "CrossOne":
			combatArea = CrossOne.getActionArea(fromPoint, combatRange);
			break;
		case "AttackNearOne":
		// Unknown combat types fall back to AttackNearOne.
		default:
			combatArea = AttackNearOne.getActionArea(fromPoint, combatRange);
			break;
		}

		for(int i = 0; i < enemies.Count; i++)
		{
			if(combatArea.Contains(enemies[i].point))
				combatableCount += 1;
		}
		
		return combatableCount > 0;
	}
}

/// <summary>
/// High power targeting. Targeting the chessman whose power is over the threshold.
/// </summary>
public class HighPowerTargeting : DCScriptBase, ITargeting
{
	private DCPlayer.Camp camp = DCPlayer.Camp.All;
	private int threshold = 1;

	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was gotten, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">Parameters, contain 'camp'(string) and 'threshold'(int). Default camp is All, and threshold is 1.</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// setting default value
		targetPoint = Vector3.zero;

		// check valid value
		if(validPoints == null || validPoints.Count == 0)
			return false;

		// override settings
		if(param != null)
		{
			if(param.ContainsKey("camp"))
				camp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), param["camp"], true);
			if(param.ContainsKey("threshold"))
				threshold = int.Parse(param["threshold"]);
		}

		// prepare chessman list
		List<Chessman> candidatesList = new List<Chessman>();
		Chessman chessman = null;
		for(int i = validPoints.Count - 1; i >= 0; i--)
		{
			if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.All))
			{
				if(camp != DCPlayer.Camp.All && camp != chessman.camp)
					continue;
				if(chessman.power < threshold)
					continue;
				candidatesList.Add(chessman);
			}
		}

		if(candidatesList.Count > 0)
		{
			// Random chose
			targetPoint = candidatesList[UnityEngine.Random.Range(0, candidatesList.Count)].point;
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
}

public class HighestHpTargeting : DCScriptBase, ITargeting
{
	private string targetCamp;

	#region ITargeting implementation
	/// <summary>
	/// Picks randomly among the units that tie for the highest hp, after the camp filter.
	/// </summary>
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// init
		targetPoint = Vector3.zero;
		if(param != null && param.ContainsKey("camp"))
			targetCamp = param["camp"];

		// get point camp passed check
		List<Chessman> targetChessmenList = new List<Chessman>();
		if(validPoints != null)
		{
			Chessman chessman = null;
			for(int i = 0; i < validPoints.Count; ++i)
			{
				if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
				{
					targetChessmenList.Add(chessman);
				}
			}
		}
		
		//filter camp
		if(!string.IsNullOrEmpty(targetCamp))
		{
			DCPlayer.Camp theCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for(int i = targetChessmenList.Count - 1; i >= 0; --i)
			{
				if(targetChessmenList[i].camp != theCamp)
				{
					targetChessmenList.RemoveAt(i);
				}
			}
		}

		// find the most hp's chessman list
		float highHp = Single.MinValue;
		for(int i = 0; i < targetChessmenList.Count; i++)
		{
			if(targetChessmenList[i].hp > highHp)
			{
				highHp = targetChessmenList[i].hp;
			}
		}

		// If still at the starting value, no unit passed the filters.
		if(highHp == Single.MinValue)
		{
			return false;
		}

		for( int i = targetChessmenList.Count - 1; i >= 0; i-- )
		{
			// Everything below the max is removed, so at least one unit is always left for the
			// random pick below.
			if(targetChessmenList[i].hp < highHp)
			{
				targetChessmenList.RemoveAt(i);
			}
		}

		// get random point
		targetPoint = targetChessmenList[UnityEngine.Random.Range(0, targetChessmenList.Count)].point;

		return true;
	}
	#endregion
}

public class LowestHpTargeting : DCScriptBase, ITargeting
{
	private string targetCamp;

	#region ITargeting implementation
	/// <summary>
	/// Picks randomly among the units that tie for the lowest hp, after the camp filter.
	/// </summary>
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// init
		targetPoint = Vector3.zero;
		if(param != null && param.ContainsKey("camp"))
			targetCamp = param["camp"];
		
		// get point camp passed check
		List<Chessman> targetChessmenList = new List<Chessman>();
		if(validPoints != null)
		{
			Chessman chessman = null;
			for(int i = 0; i < validPoints.Count; ++i)
			{
				if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
				{
					targetChessmenList.Add(chessman);
				}
			}
		}
		
		//filter camp
		if(!string.IsNullOrEmpty(targetCamp))
		{
			DCPlayer.Camp theCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for(int i = targetChessmenList.Count - 1; i >= 0; --i)
			{
				if(targetChessmenList[i].camp != theCamp)
				{
					targetChessmenList.RemoveAt(i);
				}
			}
		}
		
		// find the lowest hp's chessman list
		float lowHp = Single.MaxValue;
		for(int i = 0; i < targetChessmenList.Count; i++)
		{
			if(targetChessmenList[i].hp < lowHp)
			{
				lowHp = targetChessmenList[i].hp;
			}
		}
		
		// If still at the starting value, no unit passed the filters.
		if(lowHp == Single.MaxValue)
		{
			return false;
		}
		
		for( int i = targetChessmenList.Count - 1; i >= 0; i-- )
		{
			if(targetChessmenList[i].hp > lowHp)
			{
				targetChessmenList.RemoveAt(i);
			}
		}
		
		// get random point
		targetPoint = targetChessmenList[UnityEngine.Random.Range(0, targetChessmenList.Count)].point;
		
		return true;
	}
	#endregion
}

public class PointsTargeting : DCScriptBase, ITargeting
{
	private Vector3[] points;

	#region ITargeting implementation

	/// <summary>
	/// Keeps only valid points listed in "points", written "x,y;x,y" with integers and z 0, then
	/// picks one at random.
	/// </summary>
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;

		if(validPoints == null || validPoints.Count == 0)
			return false;

		if(param != null && param.ContainsKey("points"))
		{
			// A trailing ';' gives an empty entry, and int.Parse throws on it.
			string[] strArr = param["points"].Split(';');
			points = new Vector3[strArr.Length];
			for(int i = 0; i < strArr.Length; i++)
			{
				string[] subStrArr = strArr[i].Split(',');
				points[i] = new Vector3(int.Parse(subStrArr[0]), int.Parse(subStrArr[1]), 0);
			}
		}

		// remove point out of the range of available points
		for(int i = validPoints.Count - 1; i >= 0; i--)
		{
			// Without a "points" param on this or an earlier call, points is null and
			// Array.IndexOf throws.
			if(Array.IndexOf<Vector3>(points, validPoints[i]) < 0)
				validPoints.RemoveAt(i);
		}

		if(validPoints.Count > 0)
		{
			// Random chose
			targetPoint = validPoints[DCUtility.RandomRange(0,validPoints.Count)];
			return true;
		}

		return false;
	}
	#endregion
}

/// <summary>
/// Random camp unit targeting.
/// </summary>
public class RandomCampUnitTargeting : DCScriptBase, ITargeting
{
	private string targetCamp;

	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was gotten, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">param. Contain 'camp'(Hero or Dungeon).</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// init
		targetPoint = Vector3.zero;
		if(param != null && param.ContainsKey("camp"))
			targetCamp = param["camp"];

		// get point camp passed check
		List<Chessman> targetChessmenList = new List<Chessman>();
		if(validPoints != null)
		{
			Chessman chessman = null;
			for(int i = 0; i < validPoints.Count; ++i)
			{
				if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
				{
					targetChessmenList.Add(chessman);
				}
			}
		}

		//filter camp
		if(!string.IsNullOrEmpty(targetCamp))
		{
			DCPlayer.Camp theCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for(int i = targetChessmenList.Count - 1; i >= 0; --i)
			{
				if(targetChessmenList[i].camp != theCamp)
				{
					targetChessmenList.RemoveAt(i);
				}
			}
		}

		// get random point
		if(targetChessmenList.Count > 0)
		{
			targetPoint = targetChessmenList[UnityEngine.Random.Range(0, targetChessmenList.Count)].point;
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
}

public class RandomEmptySpaceTargeting : DCScriptBase, ITargeting
{
	#region ITargeting implementation

	/// <summary>
	/// Picks a random valid point with no unit. The lookup uses the default filter level, unlike
	/// the other strategies. A null validPoints throws here.
	/// </summary>
	public bool getTargetPoint (GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// get empty points
		List<Vector3> targetPointsList = new List<Vector3>();
		Chessman chessman = null;
		for(int i = 0; i < validPoints.Count; ++i)
		{
			if(!gm.bf.unitController.tryGetChessman(validPoints[i], out chessman))
			{
				targetPointsList.Add(validPoints[i]);
			}
		}
		
		// get random point
		if(targetPointsList.Count > 0)
		{
			targetPoint = targetPointsList[UnityEngine.Random.Range(0, targetPointsList.Count)];
			return true;
		}
		else
		{
			targetPoint = Vector3.zero;
			return false;
		}
	}
	#endregion
}

/// <summary>
/// Random injured unit targeting.
/// Targeting one unit in validPoints camp who's hp isn't max.
/// Return false if all validPoint unit camp unit's hp find to max
/// </summary>
public class RandomInjuredUnitTargeting : DCScriptBase, ITargeting
{
	private string targetCamp;

	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was gotten, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">Parameters, contain 'camp'(string).</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		// init
		targetPoint = Vector3.zero;
		if(param != null && param.ContainsKey("camp"))
			targetCamp = param["camp"];
		
		// get point camp passed check
		List<Chessman> targetChessmenList = new List<Chessman>();
		if(validPoints != null)
		{
			Chessman chessman = null;
			for(int i = 0; i < validPoints.Count; ++i)
			{
				if(gm.bf.unitController.tryGetChessman(validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
				{
					targetChessmenList.Add(chessman);
				}
			}
		}
		
		//filter camp
		if(!string.IsNullOrEmpty(targetCamp))
		{
			DCPlayer.Camp theCamp = (DCPlayer.Camp)Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
			for(int i = targetChessmenList.Count - 1; i >= 0; --i)
			{
				if(targetChessmenList[i].camp != theCamp)
				{
					targetChessmenList.RemoveAt(i);
				}
			}
		}
		
		// filter full hp chessman
		for( int i = targetChessmenList.Count - 1; i >= 0; i-- )
		{
			// Units whose hp is at or above maxHp count as uninjured and are dropped.
			if(targetChessmenList[i].hp >= targetChessmenList[i].maxHp)
			{
				targetChessmenList.RemoveAt(i);
			}
		}
		
		// get random point
		if(targetChessmenList.Count > 0)
		{
			targetPoint = targetChessmenList[UnityEngine.Random.Range(0, targetChessmenList.Count)].point;
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion
}

/// <summary>
/// Random targeting
/// Randomly get one point on the validPoints(for example: can reach points will pass to validPoints).
/// </summary>
public class RandomTargeting : DCScriptBase, ITargeting
{
	#region ITargeting implementation
	/// <summary>
	/// Gets the target point.
	/// </summary>
	/// <returns><c>true</c>, if target point was gotten, <c>false</c> otherwise.</returns>
	/// <param name="gm">Gm.</param>
	/// <param name="action">Action.</param>
	/// <param name="validPoints">Valid points.</param>
	/// <param name="param">Parameters, no parameter in this targeting.</param>
	/// <param name="targetPoint">Target point.</param>
	public bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint)
	{
		if(validPoints != null && validPoints.Count > 0)
		{
			// Random chose
			targetPoint = validPoints[UnityEngine.Random.Range(0, validPoints.Count)];
			return true;
		}

		targetPoint = Vector3.zero;
		return false;
	}
	#endregion
}
