/*
 * Pairs a server battle id with the dungeon data for that battle.
 */
using UnityEngine;

public class ServerDungeonData
{
    public string battleId;
    public DungeonData dungeonData;
}
