/*
 * Tracks which chessman stands on each grid point of the battlefield and answers board queries for
 * skills, summoning and combat. A dictionary maps each point to its chessman, and moveChessman and
 * tryAddUnit keep each chessman's point equal to its key. A rising counter hands out order
 * numbers, and sortByOrder turns them into dense order indices after each add or shift. Many
 * queries drop chessmen whose capability level is above the requested CapabilityFilterLevel, then
 * filter by camp. OnEnable has to run before the other methods, since it fetches the Battlefield
 * and creates the dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitController : DCBase {

  // module ref
  private Battlefield bf;

  // Unit collection
  private Dictionary<Vector3, Chessman> _unitDictionary;
  // temp list
  private List<Chessman> _tempList;

  // battle order number
  private int _currentOrderNum;

  /// <summary>
  /// Sizes the dictionary for a full board of bf.rowNum by bf.columnNum cells.
  /// </summary>
  private void OnEnable() {
    // init module ref.
    bf = transform.GetComponent<Battlefield>();

    // init list
    _unitDictionary = new Dictionary<Vector3, Chessman>(bf.rowNum * bf.columnNum);
  }

  // return The order of all chessman from low to high.
  public List<Chessman> sortByOrder() {
    List<Chessman> sortedList = new List<Chessman>(_unitDictionary.Values);
    // remove null chessman
    for(int i = sortedList.Count - 1; i >= 0 ; --i) {
      if (sortedList[i] == null) {
        Vector3 emptyKey = sortedList[i].point;
        if (_unitDictionary.ContainsKey(emptyKey)) {
          _unitDictionary.Remove(emptyKey);
        }
        sortedList.RemoveAt(i);
      }
    }

    // sort by orderNumber.
    sortedList.Sort ( delegate(Chessman x, Chessman y) {
      return x.orderNumber.CompareTo(y.orderNumber);
    });
    // set order number of each chessman from low to high.
    for(int i = 0, length = sortedList.Count; i < length; ++i) {
      sortedList[i].order = i;
    }
    return sortedList;
  }

  /// <summary>
  /// Moves the given chessmen behind every other unit in battle order. It sorts the caller's list
  /// in place by orderNumberNoOffset, then gives each one the next counter value, so among
  /// themselves they keep that relative order. Example: with the counter at 10, targets whose
  /// orderNumberNoOffset values are 7 and 3 get orderNumber 11 and 10.
  /// </summary>
  public void shiftBattleOrderLate(List<Chessman> targets) {
    if (targets == null) {
      return;
    }
    // sort order by low to high.
    targets.Sort( delegate(Chessman x, Chessman y) {
      return x.orderNumberNoOffset.CompareTo(y.orderNumberNoOffset);
    });
    // give new order number to each one.
    for(int i = 0; i < targets.Count; ++i) {
      targets[i].orderNumber = _currentOrderNum;
      _currentOrderNum ++;
    }
    // sort!
    sortByOrder();
  }

  // move chessman pos
  public void moveChessman(Chessman chessman, Vector3 targetPoint) {
    if (chessman.point == targetPoint) {
      // Same point
      return;
    }

    Vector3 oldPoint = chessman.point;

    // If the target cell is occupied, the two chessmen swap cells. Otherwise the mover takes the
    // cell and its old key is removed, so the old cell reads as empty.
    if (_unitDictionary.ContainsKey(targetPoint)
        && _unitDictionary[targetPoint] != null ) {
      Chessman targetChessman = _unitDictionary[targetPoint];

      _unitDictionary[targetPoint] = chessman;
      chessman.point = targetPoint;

      _unitDictionary[oldPoint] = targetChessman;
      targetChessman.point = oldPoint;

    } else {
      _unitDictionary[targetPoint] = chessman;
      chessman.point = targetPoint;

      _unitDictionary.Remove(oldPoint);

    }
  }


  // call when units' position have been changed.
  public void postUnitPositionChange()
  {
    // Sends the "on unit position change" notification with no sender or payload. moveChessman
    // does not call this, so callers do it after changing positions.
    Quaritix.NotificationCenter.DefaultCenter().postNotification("on unit position change", null, null);
  }

  // try add a chessman to battle.
  public bool tryAddUnit(Chessman chessman, Vector3 point) {
    // A point holding a non-null chessman is refused with a warning and false, and nothing
    // changes. A key holding null may be overwritten.
    if (_unitDictionary.ContainsKey(point)
        && _unitDictionary[point] != null ) {
      Debug.LogWarning("[UnitController][tryAddUnit] Add chessman on a duplicated point, " + point);
      return false;
    }

    _unitDictionary[point] = chessman;
    chessman.point = point;
    chessman.inBattle = true;
    // A new unit takes the next order number and so acts last. The re-sort then rewrites order for
    // every unit.
    chessman.orderNumber = _currentOrderNum;
    _currentOrderNum ++;

    sortByOrder();

    return true;
  }

  // 根据point得到Chessman
  public bool tryGetChessman(Vector3 point, out Chessman chessman) {
      return tryGetChessman(point, out chessman, CapabilityFilterLevel.All);
  }
  public bool tryGetChessman(Vector3 point, out Chessman chessman, CapabilityFilterLevel filterLevel) {
    if ( _unitDictionary.ContainsKey(point)
        && _unitDictionary[point] != null ) {
      chessman = _unitDictionary[point];

      // The filter admits a chessman only when the requested level is at least its capability
      // level. Example: a unit at level 1 is found with ImmuneLeaderSkill (1) or All (2) but not
      // with Regular (0). When it is filtered out, the method returns false but the out parameter
      // still holds the unit.
      if ((int)filterLevel < chessman.cm.getCapabilityFilterLevel()) {
        return false;
      }

      return true;
    }
    chessman = null;
    return false;
  }

  public Chessman getChessman(Vector3 point) {
    return getChessman(point, CapabilityFilterLevel.All);
  }
  /// <summary>
  /// Unlike tryGetChessman, a chessman that is filtered out gives null here.
  /// </summary>
  public Chessman getChessman(Vector3 point, CapabilityFilterLevel filterLevel ) {
    if ( _unitDictionary.ContainsKey(point) )  {

      if ((int)filterLevel < _unitDictionary[point].cm.getCapabilityFilterLevel()) {
        return null;
      }

      return _unitDictionary[point];
    }
    return null;
  }

  // remove chessman
  public void removeUnit(Vector3 point) {
    // The dictionary entry is removed first, then the chessman's UI handler is cleared.
    if ( _unitDictionary.ContainsKey(point) ) {
      Chessman ch = _unitDictionary[point];
      _unitDictionary.Remove (point);
      if (ch != null) {
        ch.setUIHandler(null);
      }
    }
  }

  // remove chessman
  public void removeUnitsTemporarily(List<Chessman> units) {
    // Keeps a reference to the caller's list, not a copy, so changes to that list before the
    // revert change which units come back.
    _tempList = units;

    for(int i = 0; i < _tempList.Count; ++ i) {
      _unitDictionary.Remove(_tempList[i].point);
    }
  }

  /// <summary>
  /// Must follow removeUnitsTemporarily. Each unit is written back under its current point,
  /// replacing whatever that key holds at that time.
  /// </summary>
  public void revertTemporarilyRemovedUnits() {
    for(int i = 0; i < _tempList.Count; ++ i) {
      _unitDictionary[_tempList[i].point] = _tempList[i];
    }
    _tempList = null;
  }


  // 得到 list of alive Chessman
  public List<Chessman> getChessmanList(CapabilityFilterLevel filterLevel = CapabilityFilterLevel.Regular) {
    List<Chessman> retList = new List<Chessman>( _unitDictionary.Values);


    // All skips filtering and returns every dictionary value.
    if(filterLevel == CapabilityFilterLevel.All)
    {
      return retList;
    }

    int levelInt = (int)filterLevel;

    // The loop runs backward so RemoveAt does not shift elements that are still to be checked.
    for(int i = retList.Count - 1; i >= 0; -- i) {
      if (levelInt < retList[i].cm.getCapabilityFilterLevel()) {
        retList.RemoveAt(i);
      }
    }
    return retList;
  }

  // 得到 list of alive Chessman
  public List<Chessman> getChessmanList(DCPlayer.Camp camp, CapabilityFilterLevel filterLevel = CapabilityFilterLevel.Regular) {
    List<Chessman> retList = getChessmanList(filterLevel);

    if (retList != null) {

      // Camp.All means no camp filter; otherwise only exact camp matches stay.
      if (camp == DCPlayer.Camp.All) {
        return retList;
      }

      for(int i = retList.Count - 1; i >= 0; -- i) {
        if( !retList[i].camp.Equals(camp)) {
          retList.RemoveAt(i);
        }
      }
    }

    return retList;
  }

  // 得到 list of alives Chessman which in battle.
  public List<Chessman> getNearChessman(Vector3 point, CapabilityFilterLevel filterLevel = CapabilityFilterLevel.Regular) {
    // The eight cells around the point, not the point itself. Offsets past the board edge simply
    // match no key.
    Vector3[] deltaPoints = new Vector3[]
    {
      new Vector3(-1, -1), new Vector3( 0, -1), new Vector3( 1, -1),
      new Vector3(-1,  0), /* origin point */       new Vector3( 1,  0),
      new Vector3(-1,  1), new Vector3( 0,  1), new Vector3( 1,  1),
    };

    List<Chessman> chessmanList = new List<Chessman>(8);
    Vector3 pointTemp;

    int levelInt = (int)filterLevel;

    for(int i = 0; i < deltaPoints.Length; ++i) {
      pointTemp = point + deltaPoints[i];
      if (_unitDictionary.ContainsKey(pointTemp)
        && _unitDictionary[pointTemp] != null
        && levelInt >= _unitDictionary[pointTemp].cm.getCapabilityFilterLevel()) {
        chessmanList.Add(_unitDictionary[pointTemp]);
      }
    }

    return chessmanList;
  }

  // 得到 list of alives Chessman which in battle.
  public List<Chessman> getNearChessman(Vector3 point, DCPlayer.Camp targetCamp, CapabilityFilterLevel filterLevel) {
    // A specific camp is passed to getNearAllies, so only units of exactly that camp are returned.
    if (targetCamp == DCPlayer.Camp.All) {
      return getNearChessman(point, filterLevel);
    }

    return getNearAllies(targetCamp, point, filterLevel);
  }

  public List<Chessman> getNearAllies(DCPlayer.Camp camp, Vector3 point, CapabilityFilterLevel filterLevel = CapabilityFilterLevel.Regular) {
    Vector3[] deltaPoints = new Vector3[]
    {
      new Vector3(-1, -1), new Vector3( 0, -1), new Vector3( 1, -1),
      new Vector3(-1,  0), /* origin point */       new Vector3( 1,  0),
      new Vector3(-1,  1), new Vector3( 0,  1), new Vector3( 1,  1),
    };

    List<Chessman> chessmanList = new List<Chessman>(8);
    Vector3 pointTemp;

    int levelInt = (int)filterLevel;

    for(int i = 0; i < deltaPoints.Length; ++i) {
      pointTemp = point + deltaPoints[i];
      if (_unitDictionary.ContainsKey(pointTemp)
        && _unitDictionary[pointTemp] != null
        && _unitDictionary[pointTemp].camp == camp
        && levelInt >= _unitDictionary[pointTemp].cm.getCapabilityFilterLevel()) {

        chessmanList.Add(_unitDictionary[pointTemp]);
      }
    }

    return chessmanList;
  }

  /// <summary>
  /// Keeps neighbours whose camp differs from the given camp.
  /// </summary>
  public List<Chessman> getNearEnemies(DCPlayer.Camp camp, Vector3 point, CapabilityFilterLevel filterLevel) {
    Vector3[] deltaPoints = new Vector3[]
    {
      new Vector3(-1, -1), new Vector3( 0, -1), new Vector3( 1, -1),
      new Vector3(-1,  0), /* origin point */       new Vector3( 1,  0),
      new Vector3(-1,  1), new Vector3( 0,  1), new Vector3( 1,  1),
    };

    List<Chessman> chessmanList = new List<Chessman>(8);
    Vector3 pointTemp;

    int levelInt = (int)filterLevel;

    for(int i = 0; i < deltaPoints.Length; ++i) {
      pointTemp = point + deltaPoints[i];
      if (_unitDictionary.ContainsKey(pointTemp)
        && _unitDictionary[pointTemp] != null
        && _unitDictionary[pointTemp].camp != camp
        && levelInt >= _unitDictionary[pointTemp].cm.getCapabilityFilterLevel()) {

        chessmanList.Add(_unitDictionary[pointTemp]);
      }
    }

    return chessmanList;
  }


  public List<Vector3> pointListFromChessmanList(List<Chessman> chessmanList) {
    List<Vector3> pointList = new List<Vector3>();

    // A null or empty input gives an empty list, not null.
    if(chessmanList != null && chessmanList.Count > 0) {
      for(int i = 0; i < chessmanList.Count; ++i) {
        pointList.Add(chessmanList[i].point);
      }
    }

    return pointList;
  }

  public List<Chessman> chessmanListFromPoints(List<Vector3> points, DCPlayer.Camp camp, CapabilityFilterLevel filterLevel) {
    // A null or empty input gives null. Any other input gives a list, which may be empty.
    if (points == null || points.Count <= 0) {
      return null;
    }

    List<Chessman> targets = new List<Chessman>();
    Chessman candidate;

    for(int i = 0; i < points.Count; ++i) {
      if (tryGetChessman(points[i], out candidate, filterLevel)) {
        bool campOK = false;

        // Camp.All accepts every camp.
        if (camp == DCPlayer.Camp.All || candidate.camp == camp) {
          campOK = true;
        }

        if (campOK) {
          targets.Add (candidate);
        }
      }
    }

    return targets;
  }

  public List<Vector3> getChessmanPoints(CapabilityFilterLevel filterLevel = CapabilityFilterLevel.Regular) {
    List<Vector3> pList = new List<Vector3>(_unitDictionary.Count);

    int levelInt = (int)filterLevel;

    foreach(KeyValuePair<Vector3, Chessman> kvp in _unitDictionary){
      if (levelInt >= kvp.Value.cm.getCapabilityFilterLevel()) {
        // Adds each chessman's own point, which matches its key.
        pList.Add(kvp.Value.point);
      }
    }

    return pList;
  }

  // 得到 阵地的空白点
  public List<Vector3> getEmptyPoints() {
    List<Vector3> pointList = new List<Vector3>(bf.rowNum * bf.columnNum);

    Vector3 pTemp;

    // Scans rows (y) and columns (x) of bf's size. Missing keys and keys holding null both count
    // as empty.
    for(int i = 0; i < bf.rowNum; ++i) {
      for(int j = 0; j < bf.columnNum; ++j) {
        pTemp = new Vector3(j, i);
        if (!_unitDictionary.ContainsKey(pTemp)
            || _unitDictionary[pTemp] == null ) {
          pointList.Add(pTemp);
        }
      }
    }
    return pointList;
  }

  /// <summary>
  /// Empty cells that the enchantment controller also accepts for summoning this chessman.
  /// </summary>
  public List<Vector3> getValidSummonPoints(Chessman targetChessman) {
    List<Vector3> pointList = new List<Vector3>(bf.rowNum * bf.columnNum);

    Vector3 pTemp;

    for(int i = 0; i < bf.rowNum; ++i) {
      for(int j = 0; j < bf.columnNum; ++j) {
        pTemp = new Vector3(j, i);
        if (!_unitDictionary.ContainsKey(pTemp)
          || _unitDictionary[pTemp] == null ) {
          if(bf.enchantmentController.validateSummonWithEnchantment(pTemp, targetChessman)) {
            pointList.Add(pTemp);
          }
        }
      }
    }
    return pointList;
  }

  public List<Vector3> getValidSummonPoints(ChessmanData data, DCPlayer.Camp camp) {
    List<Vector3> pointList = new List<Vector3>(bf.rowNum * bf.columnNum);

    Vector3 pTemp;

    for(int i = 0; i < bf.rowNum; ++i) {
      for(int j = 0; j < bf.columnNum; ++j) {
        pTemp = new Vector3(j, i);
        if (!_unitDictionary.ContainsKey(pTemp)
          || _unitDictionary[pTemp] == null ) {
          if(bf.enchantmentController.validateSummonWithEnchantment(pTemp, data, camp)) {
            pointList.Add(pTemp);
          }
        }
      }
    }
    return pointList;
  }

  public List<Vector3> getValidSummonPointsNear(Chessman targetChessman, Vector3 from) {
    List<Vector3> pointList = new List<Vector3>(8);

    Vector3 pTemp;

    // Covers the 3x3 block centred on from, including from itself, so up to nine points may be
    // added despite the initial capacity of 8. Cells that bf reports as outside are skipped.
    for(int i = -1; i < 2; ++i) {
      for(int j = -1; j < 2; ++j) {
        pTemp = from + new Vector3(j, i);
        if (bf.isOutside(pTemp)) {
          continue;
        }
        if (!_unitDictionary.ContainsKey(pTemp)
          || _unitDictionary[pTemp] == null ) {
          if(bf.enchantmentController.validateSummonWithEnchantment(pTemp, targetChessman)) {
            pointList.Add(pTemp);
          }
        }
      }
    }
    return pointList;
  }

  public List<Vector3> getValidSummonPointsNear(ChessmanData data, DCPlayer.Camp camp, Vector3 from) {
    List<Vector3> pointList = new List<Vector3>(8);

    Vector3 pTemp;

    for(int i = -1; i < 2; ++i) {
      for(int j = -1; j < 2; ++j) {
        pTemp = from + new Vector3(j, i);
        if (bf.isOutside(pTemp)) {
          continue;
        }
        if (!_unitDictionary.ContainsKey(pTemp)
          ||  _unitDictionary[pTemp] == null ) {
          if(bf.enchantmentController.validateSummonWithEnchantment(pTemp, data, camp)) {
            pointList.Add(pTemp);
          }
        }
      }
    }
    return pointList;
  }

  public List<Vector3> getFullMapPoints() {
    // Uses the BattlefieldConst sizes rather than bf.rowNum and bf.columnNum, and includes
    // occupied cells.
    List<Vector3> points = new List<Vector3>(BattlefieldConst.ROW_SIZE * BattlefieldConst.COLUMN_SIZE);

    for(int i = 0; i < BattlefieldConst.ROW_SIZE; ++i) {
      for (int j = 0; j < BattlefieldConst.COLUMN_SIZE; ++j) {
        points.Add(new Vector3(j, i));
      }
    }

    return points;
  }


  public List<Chessman> getChessmanInGraveyard(DCPlayer.Camp camp) {
    GameObject graveyard = null;
    // Dungeon reads the dungeon stack; any other camp, All included, reads the hero stack.
    if (camp == DCPlayer.Camp.Dungeon) {
      graveyard = GamePlayManager.instance.dungeonGraveyardStack;
    } else {
      graveyard = GamePlayManager.instance.heroGraveyardStack;
    }

    // Returns null when the stack object has no children. Passing true to GetComponentsInChildren
    // also collects inactive chessmen.
    if (graveyard.transform.childCount > 0) {
      List<Chessman> chessmanList = new List<Chessman>();
      graveyard.GetComponentsInChildren<Chessman>(true, chessmanList);

      return chessmanList;
    }

    return null;
  }

  public int getNumberInGraveyard(DCPlayer.Camp camp) {
    List<Chessman> lst = getChessmanInGraveyard(camp);

    // A null list from an empty graveyard counts as zero.
    if (lst == null ) {
      return 0;
    }
    return lst.Count;
  }

  // 得到 攻击的区域, 并且把 区域里面的 Chessman 得到
  public List<Chessman> getUnitsInCombatArea(Chessman attacker, DCPlayer.Camp camp,
    CapabilityFilterLevel filterLevel = CapabilityFilterLevel.ImmuneLeaderSkill) {

    // Only the first IUnitCombat component is used. Its action area is taken from the attacker's
    // current point.
    List<IUnitCombat> components = attacker.getComponents<IUnitCombat>();
    if(components == null || components.Count == 0) {
      return null;
    }

    // Get Action range
    List<Vector3> pointList = components[0].getActionArea(attacker.point);
    // Returns null when there is no combat component or the area is empty. Otherwise returns a
    // list, which may be empty.
    if(pointList == null || pointList.Count == 0) {
      return null;
    }

    // Get Chessman list by 8 (or less) positions
    List<Chessman> targets = new List<Chessman>();
    Chessman candidate = null;

    for(int i = 0; i < pointList.Count; ++i) {
      if(this.tryGetChessman(pointList[i], out candidate, filterLevel)) {
        // Check opponent
        if (camp != DCPlayer.Camp.All && camp != candidate.camp) {
          continue;
        }
        // check alive
        if (candidate.hp <= 0) {
          continue;
        }
        targets.Add (candidate);
      }

    }

    // return 获取到的目标 Chessman列表
    return targets;
  }

  /// <summary>
  /// Removes entries from the given list in place and returns that same list.
  /// </summary>
  public List<Chessman> filterZeroHp(List<Chessman> targets) {
    if (targets == null) { return null; }

    for(int i = targets.Count - 1; i >= 0; --i) {
      if (targets[i].hp <= 0) {
        targets.RemoveAt(i);
      }
    }

    return targets;
  }

  public bool canDoOneEnemySkill(DCPlayer.Camp userCamp) {
    GamePlayManager gm = GamePlayManager.instance;
    // The opposing camp comes from the user's player record. A Dungeon user also reaches
    // ImmuneLeaderSkill-level enemies, while any other user reaches only Regular ones.
    DCPlayer.Camp theOpposite = gm.getPlayer(userCamp).againstCamp;

    if (userCamp == DCPlayer.Camp.Dungeon) {
      return getChessmanList(theOpposite, CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
    }
    return getChessmanList(theOpposite, CapabilityFilterLevel.Regular).Count > 0;
  }

  public List<Vector3> getValidPointsForOneEnemySkill(DCPlayer.Camp userCamp) {

    // get enemy camp.
    GamePlayManager gm = GamePlayManager.instance;
    DCPlayer.Camp theOpposite = gm.getPlayer(userCamp).againstCamp;

    List<Chessman> targets = null;
    // Uses the same filter rule as canDoOneEnemySkill, so the two agree on whether any target
    // exists.
    if (userCamp == DCPlayer.Camp.Dungeon) {
      targets = getChessmanList(theOpposite, CapabilityFilterLevel.ImmuneLeaderSkill);
    } else {
      targets = getChessmanList(theOpposite, CapabilityFilterLevel.Regular);
    }

    if (targets == null) { return null; }

    List<Vector3> validPoints = new List<Vector3>(targets.Count);

    for(int i = 0; i < targets.Count; ++i) {
      validPoints.Add(targets[i].point);
    }


    return validPoints;
  }


  public bool canDoOneAllySkill(DCPlayer.Camp userCamp) {
    // Same rule as for enemies, but counts the user's own camp.
    if (userCamp == DCPlayer.Camp.Dungeon) {
      return getChessmanList(userCamp, CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
    }
    return getChessmanList(userCamp, CapabilityFilterLevel.Regular).Count > 0;
  }

  /// <summary>
  /// Returns the points of the chessmen that canDoOneAllySkill counts.
  /// </summary>
  public List<Vector3> getValidPointsForOneAllySkill(DCPlayer.Camp userCamp) {

    List<Chessman> targets = null;
    if (userCamp == DCPlayer.Camp.Dungeon) {
      targets = getChessmanList(userCamp, CapabilityFilterLevel.ImmuneLeaderSkill);
    } else {
      targets = getChessmanList(userCamp, CapabilityFilterLevel.Regular);
    }

    if (targets == null) { return null; }

    List<Vector3> validPoints = new List<Vector3>(targets.Count);

    for(int i = 0; i < targets.Count; ++i) {
      validPoints.Add(targets[i].point);
    }


    return validPoints;
  }

  /// <summary>
  /// Values are compared as integers with each chessman's capability level; a higher value admits
  /// more chessmen.
  /// </summary>
  public enum CapabilityFilterLevel
  {
    Regular = 0,
    ImmuneLeaderSkill,
    All
  };

}
