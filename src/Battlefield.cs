using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battlefield of this game. Contain all controllers and items
/// </summary>
public class Battlefield : DCBase
{
    public float widthOfCheck;
    public float heightOfCheck;
    public int columnNum;
    public int rowNum;
    public UnitController unitController;
    public CastleController castleController;
    public ChestController chestController;
    public EnchantmentController enchantmentController;
    public Transform unitFolder;
    public Transform flagFolder;
    public Transform castleFolder;
    public Transform enchantmentFolder;
    public Transform chestFolder;
    public Transform numberFolder;
    public Transform effectFolder;

    public enum SpecialAddonRange : int
    {
        Row,
        Column,
        Cross,
        CrossExceptCenter,
    }

    // 战斗区域
    private float[] xOffset = new float[] { 0, 128f, 256f, 383f, 510 };
    private float[] yOffset = new float[] { 2f, 130f, 256f, 383, 508 };

    #region Position
    /// <summary>
    ///  Convert battlefield point to local position of chessman
    /// </summary>
    /// <returns>The local position for point.</returns>
    /// <param name="point">Battlefield point</param>
    /// <param name="z">layer, default = 0</param>
    public Vector3 pointToLocalPosition(Vector3 point, float z = 0)
    {
        // Points off the board use uniform cell sizes, so they can still be placed, for example
        // for effects beyond the edge.
        if(isOutside(point))
        {
            // outside
            return new Vector3(point.x * widthOfCheck, point.y * heightOfCheck, z);
        }
        return new Vector3(xOffset[(int)point.x], yOffset[(int)point.y], z);
    }

    /// <summary>
    /// Get local position by chessman's index in stack
    /// </summary>
    /// <returns>The local position by stack.</returns>
    /// <param name="index">Index.</param>
    public Vector3 localPositionByStack(int index)
    {
        switch (index)
        {
            case 0:
                return new Vector3(4, -189f); // top of stack
            case 1:
                return new Vector3(138, -189f); // second stack
            case 2:
                return new Vector3(373, -189f); // third stack
            case 3:
                return new Vector3(507, -189f); // last stack
            default:
                Debug.LogWarning("[Battlefield][localPositionByStack] Get position with incorrect index: " + index);
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Get local position of dungeon. (Above battle field)
    /// </summary>
    /// <returns>The local position of dungeon.</returns>
    public Vector3 localPositionOfDungeon()
    {
        return new Vector3(256, 760);
    }

    /// <summary>
    /// Get local position by chessman
    /// </summary>
    /// <returns>The local position by chessman.</returns>
    /// <param name="chessman">Chessman.</param>
    public Vector3 getLocalPositionByChessman(Chessman chessman)
    {
        GamePlayManager gm = GamePlayManager.instance;
        if(chessman.type == Chessman.ChessmanType.Leader)
        {
            // Leader in battlefield
            if(chessman.camp == DCPlayer.Camp.Hero)
            {
                // Leader slots are the stack positions after the two hand slots, so leader 0 uses
                // slot 2 and leader 1 uses slot 3.
                return localPositionByStack(gm.hero.leader.IndexOf(chessman) + 2);
            }
            else
            {
                return localPositionOfDungeon();
            }
        }
        else
        {
            if(chessman.inBattle)
            {
                // In battlefield
                return pointToLocalPosition(chessman.point);
            }
            else
            {
                // In stack
                if(chessman.camp == DCPlayer.Camp.Hero)
                {
                    return localPositionByStack(gm.hero.hand.IndexOf(chessman));
                }
                else
                {
                    return localPositionOfDungeon();
                }
            }
        }
    }

    /// <summary>
    /// Determine whether is outside of battlefield
    /// </summary>
    /// <returns><c>true</c>, if outside was ised, <c>false</c> otherwise.</returns>
    /// <param name="point">Point.</param>
    public bool isOutside(Vector3 point)
    {
        // The bounds come from columnNum and rowNum, but the offset tables hold five entries, so
        // larger values would overflow the index.
        if(point.x < 0 || point.y < 0 || point.x >= columnNum || point.y >= rowNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determine whether is neighbor
    /// </summary>
    /// <returns><c>true</c>, if neighbor was ised, <c>false</c> otherwise.</returns>
    /// <param name="point1">Point1.</param>
    /// <param name="point2">Point2.</param>
    public bool isNeighbor(Vector3 point1, Vector3 point2)
    {
        // This is Chebyshev adjacency: diagonals count, and a point is its own neighbor.
        if(Mathf.Abs(point1.x - point2.x) <= 1
            && Mathf.Abs(point1.y - point2.y) <= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The size 5 is hard-coded regardless of columnNum and rowNum. A Cross holds 9 points, and
    /// CrossExceptCenter holds 8.
    /// </summary>
    public List<Vector3> getSpecialRangePoints(Vector3 from, SpecialAddonRange range)
    {
        List<Vector3> points = new List<Vector3>(5);
        if(range == SpecialAddonRange.Row)
        {
            for(int c=0; c<5; ++c)
            {
                points.Add(new Vector3(c, from.y));
            }
        }
        else if(range == SpecialAddonRange.Column)
        {
            for(int r=0; r<5; ++r)
            {
                points.Add(new Vector3(from.x, r));
            }
        }
        else if(range == SpecialAddonRange.Cross
            || range == SpecialAddonRange.CrossExceptCenter)
        {
            if(range == SpecialAddonRange.Cross)
            {
                points.Add(from);
            }
            // row
            for(int c=0; c<5; ++c)
            {
                Vector3 p = new Vector3(c, from.y);
                if(p != from)
                {
                    points.Add(p);
                }
            }
            // column
            for(int r=0; r<5; ++r)
            {
                Vector3 p = new Vector3(from.x, r);
                if(p != from)
                {
                    points.Add(p);
                }
            }
        }
        return points;
    }
    #endregion Position
}
