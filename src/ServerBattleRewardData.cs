/*
 * Battle outcome from the server: updated player data and rewards keyed by string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerBattleRewardData
{
    public PlayerData player;
    public Dictionary<string, RewardData> reward;
}
