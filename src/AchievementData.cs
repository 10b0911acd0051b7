/*
 * Holds a player's progress flags as JSON data: tutorial steps, whether a leader was chosen, and,
 * per group, which missions, puzzles, special puzzles and training stages were passed or played.
 */
using UnityEngine;
using JsonFx.Json;

public class AchievementData : JsonData<AchievementData>
{
    // 新手指导
    public bool[] tutorial;

    // 是否选择过主将
    public bool firstLeaderSelected;
    
    public MissionAchievementData[] mission;

    // 谜题系统
    public MissionAchievementData[] puzzle;

    // 特殊谜题系统
    public MissionAchievementData[] special;

    public string firstPoke;

    public bool firstPokeFinished;

    public MissionAchievementData[] training;

    // MissionAchievementData
    public class MissionAchievementData
    {
        public string groupId;
        
        public bool allPassed;
        
        public string[] passed;
        
        public string[] played;
    }

    #region tutorial
    /// <summary>
    /// Returns the index of the first false entry in tutorial, scanning in order. Returns -1 when
    /// tutorial is null or every entry is true; for example {true, false, false} gives 1.
    /// </summary>
    public int getNextTutorialIndex()
    {
        if( tutorial == null )
        {
            return -1;
        }

        int count = tutorial.Length;
        for( int i=0; i<count; ++i )
        {
            if( tutorial[i] == false )
            {
                return i;
            }
        }

        return -1;
    }

    #endregion
}
