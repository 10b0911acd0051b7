/*
 * Records one battle as JSON data: its id, group and mission names, mission type, the stranger's
 * player info, its dungeon data and a BattleStatus of Init, Ongoing, Lose or Win.
 */
using UnityEngine;
using JsonFx.Json;


//
// a table for battle
//
public class BattlefieldData : JsonData<BattlefieldData>
{
    public enum BattleStatus
    {
        Init,
        Ongoing,
        Lose,
        Win

    };
    

    //
    // fields
    //
    public string battleId;


    public string groupName;

    public string missionName;

    public MissionPostman.MissionType missionType;

    public PlayerInfoData stranger;

    public DungeonData dungeonData;

    public BattleStatus status;
}
