/*
 * Amounts granted as a reward for each resource kind, plus the ids of granted chesspieces.
 */
using UnityEngine;

public class RewardData : JsonData<RewardData>
{
    public int exp;
    public int coin;
    public string[] chesspieces;
    public int gem;
    public int team;
    public int stamina;
    public int friend;
    public int box;

    public RewardData(){}
}
