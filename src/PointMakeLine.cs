/*
 * Finds straight runs of occupied board cells through a given point, in the style of a match-three
 * check. getMatches reads optional settings from a Hashtable. checkWithPoint walks right, left, up
 * and down from the point while isOK accepts each cell, and returns each horizontal or vertical
 * run that reaches the required length. getAllMatchPoints joins those runs into one point list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointMakeLine {

  public PointMakeLine() {

  }

  /// <summary>
  /// When both runs exist, the second is the vertical one, and its first element is the start point
  /// already held by the horizontal run, so it is dropped to avoid a duplicate. This edits the
  /// lists returned by getMatches in place.
  /// </summary>
  public static List<Vector3> getAllMatchPoints(GamePlayManager gm, Vector3 point, Hashtable param) {
    List<List<Vector3>> tmpList = getMatches(gm, point, param);
    if (tmpList != null) {
      List<Vector3> matches = tmpList[0];

      if (tmpList.Count > 1) {
        tmpList[1].RemoveAt(0);
        matches.AddRange( tmpList[1] );
      }

      return matches;
    }

    return null;
  }

  // object params
  //  length - over 3 match count, default is 3.  # optional
  //  mask - over targetPoint. Point will no checked. #optional

  public static List<List<Vector3>> getMatches(GamePlayManager gm, Vector3 point, Hashtable param) {

    // By default a run needs three cells and nothing is masked. "length" must be a boxed int for
    // the cast to succeed. A "mask" that is not a List<Vector3> becomes null and so masks nothing.
    int length = 3;
    List<Vector3> mask = null;

    if (param != null) {
      if( param.Contains("length")) {
        length = (int)param["length"];
      }

      if( param.Contains("mask")) {
        mask = param["mask"] as List<Vector3>;
      }
    }

    bool checkCamp = false;
    DCPlayer.Camp targetCamp = DCPlayer.Camp.Hero;
    // A "targetCamp" entry, stored as an int, limits runs to chessmen of that camp; without it any
    // camp counts.
    if( param != null && param.Contains("targetCamp")) {
      checkCamp = true;
      targetCamp = (DCPlayer.Camp)((int)param["targetCamp"]);
    }

    return checkWithPoint(gm, point, length, checkCamp, targetCamp, mask);
  }

  protected static List<List<Vector3>> checkWithPoint(GamePlayManager gm, Vector3 point, int length, bool checkCamp, DCPlayer.Camp targetCamp, List<Vector3> mask) {
    // Each run starts with the point itself, which isOK never tests. Example: from (2,0) with
    // chessmen at (3,0), (4,0) and (1,0), the run is [(2,0),(3,0),(4,0),(1,0)], four cells, enough
    // for length 3.
    List<Vector3> horizontal = new List<Vector3>(BattlefieldConst.COLUMN_SIZE);
    // check right
    horizontal.Add(point);
    for(float i = point.x + 1; i < BattlefieldConst.COLUMN_SIZE; ++i) {
      Vector3 tmp = new Vector3(i, point.y);
      if( mask != null && mask.Contains(tmp)) { break; }
      if (isOK(gm, tmp, checkCamp, targetCamp)) {
        horizontal.Add(tmp);
      } else {
        break;
      }
    }

    // check left
    for(float i = point.x - 1; i >= 0 ; --i) {
      Vector3 tmp = new Vector3(i, point.y);
      if( mask != null && mask.Contains(tmp)) { break; }
      if (isOK(gm, tmp, checkCamp, targetCamp)) {
        horizontal.Add(tmp);
      } else {
        break;
      }
    }

    List<Vector3> vertical = new List<Vector3>(BattlefieldConst.ROW_SIZE);
    // check up
    vertical.Add(point);
    for(float i = point.y + 1; i < BattlefieldConst.ROW_SIZE; ++i) {
      Vector3 tmp = new Vector3(point.x, i);
      if( mask != null && mask.Contains(tmp)) { break; }
      if (isOK(gm, tmp, checkCamp, targetCamp)) {
        vertical.Add(tmp);
      } else {
        break;
      }
    }

    // check down
    for(float i = point.y - 1; i >= 0 ; --i) {
      Vector3 tmp = new Vector3(point.x, i);
      if( mask != null && mask.Contains(tmp)) { break; }
      if (isOK(gm, tmp, checkCamp, targetCamp)) {
        vertical.Add(tmp);
      } else {
        break;
      }
    }

    // If None, return null;
    List<List<Vector3>> retList = null;

    // Horizontal is added first, so when only the vertical run qualifies it sits at index 0.
    if (horizontal.Count >= length) {
      if(retList == null) { retList = new List<List<Vector3>>(2); }
      retList.Add(horizontal);
    }

    if (vertical.Count >= length) {
      if(retList == null) { retList = new List<List<Vector3>>(2); }
      retList.Add(vertical);
    }

    return retList;
  }

  /// <summary>
  /// A cell counts when a chessman is found there at the ImmuneLeaderSkill filter level and, with
  /// checkCamp set, is of targetCamp.
  /// </summary>
  protected static bool isOK(GamePlayManager gm, Vector3 p, bool checkCamp, DCPlayer.Camp targetCamp) {
    Chessman candidate = null;
    if(gm.bf.unitController.tryGetChessman(p, out candidate, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
      if( checkCamp) {
        if (targetCamp == candidate.camp) {
          return true;
        }
        return false;
      }
      return true;
    }
    return false;
  }

}
