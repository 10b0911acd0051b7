/*
 * Holds one castle's hero and dungeon keep and lose scores, its GamePlayCastle.Style and a Vector3
 * point as JSON data. Both constructors route through init. The parameterless one sets zero
 * scores, Style.None and Vector3.zero.
 */
using UnityEngine;
using JsonFx.Json;

//
// 里程碑
//
public class CastleData : JsonData<CastleData>
{
    public float heroKeepScore;
    public float heroLoseScore;
    public float dungeonKeepScore;
    public float dungeonLoseScore;
    public GamePlayCastle.Style style;
    public UnityEngine.Vector3 point;

    public CastleData()
    {
        init(0, 0, 0, 0, GamePlayCastle.Style.None, UnityEngine.Vector3.zero);
    }

    public CastleData(float hKeepScore,
                      float hLoseScore,
                      float dKeepScore,
                      float dLoseScore,
                      GamePlayCastle.Style s,
                      UnityEngine.Vector3 p)
    {
        init(hKeepScore, hLoseScore, dKeepScore, dLoseScore, s, p);
    }

    /// <summary>
    /// Assigns every field from its arguments, so each constructor sets all six values explicitly.
    /// </summary>
    private void init(float hKeepScore,
                      float hLoseScore,
                      float dKeepScore,
                      float dLoseScore,
                      GamePlayCastle.Style s,
                      UnityEngine.Vector3 p)
    {
        heroKeepScore = hKeepScore;
        heroLoseScore = hLoseScore;
        dungeonKeepScore = dKeepScore;
        dungeonLoseScore = dLoseScore;
        style = s;
        point = p;
    }
}
