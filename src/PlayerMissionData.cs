/*
 * Describes the player's mission groups by category, with optional time windows and events. A
 * group is open when it has no time limit or when the current UTC time falls inside one of its
 * date windows. An active event can override the stamina of sub-missions through
 * getComputedMissionData. Every window check includes both the start and the end moment and takes
 * the first matching entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerMissionData : JsonData<PlayerMissionData>
{
    public DateTime expired;
    public MissionGroupData[] mission;
    public MissionGroupData[] puzzle;
    public MissionGroupData[] special;
    public MissionGroupData[] training;

    /// <summary>
    /// Maps "mission", "puzzle" and "special" to their arrays; any other type string returns null.
    /// </summary>
    public MissionGroupData[] getMissionGroupData( string missionType )
    {
        if ( missionType == "mission" )
        {
            return this.mission;
        }
        if ( missionType == "puzzle" )
        {
            return this.puzzle;
        }
        if ( missionType == "special" )
        {
            return this.special;
        }
        return null;
    }

	//JsonreaderのバグのためGenericにできない
    public class SubMissionEvent
    {
        /// <summary>
        /// Keyed by field name; only the "stamina" entry is read, by getComputedMissionData.
        /// </summary>
        public Dictionary<string, int> outer;
    }
	//JsonreaderのバグのためGenericにできない
    public class MissionEvent
    {        
        public string name;
        
        public DateTime startDate;
        public DateTime endDate;

        public Dictionary<string, SubMissionEvent> subMissions;
    }

    public class MissionData
    {
        public string missionId;
        public string missionName;
        public int stamina;
        public string keeperId;
        public string keeperDesc;
        
        /// <summary>
        /// Defaults for the keeper; they remain only when no later assignment replaces them.
        /// </summary>
        public MissionData()
        {
            keeperId = "1";
            keeperDesc = "keeper_description_1_1";
        }
    }

    public class MissionGroupData
    {
        public string groupId;
        public string groupName;
        public int rankLimit;
        public LobbyMissionButton.IconStyle buttonStyle;
        public bool limitedTime;
        public Dictionary<string, DateTime> [] date;
        public MissionEvent [] events;
        public MissionData [] subMissions;

        public MissionData [] getComputedMissionData()
        {
            // Without an active event, the original array itself is returned; with one, fresh
            // copies are built so the stored sub-missions keep their own stamina.
            MissionEvent ev = getCurrentEvent();
            if(ev==null)return subMissions;

            MissionData [] data = new MissionData[subMissions.Length];
            for(int i=0; i<subMissions.Length;i++)
            {   
                data[i]=new MissionData();

                string missionId=subMissions[i].missionId;
                data[i].missionId=missionId;
                data[i].missionName = subMissions[i].missionName;
                data[i].keeperId = subMissions[i].keeperId;
                data[i].keeperDesc = subMissions[i].keeperDesc;

                // Example: a sub-mission "m1" with stamina 10 and an active event whose
                // subMissions["m1"].outer holds stamina 5 yields 5; a sub-mission missing from the
                // event keeps 10.
                if( ev.subMissions.ContainsKey(missionId)
                    && ev.subMissions[ missionId ].outer != null
                    && ev.subMissions[ missionId ].outer.ContainsKey("stamina")
                    )
                {
                    data[i].stamina = ev.subMissions[ missionId ].outer["stamina"];
                }else
                {
                    data[i].stamina = subMissions[i].stamina;
                }
            }

            return data;
        }

        public bool isOpened()
        {
            if (this.limitedTime)
            {
                return null != this.getCurrentOpenDate();
            }
            return true;
        }

        private Dictionary<string, DateTime> getCurrentOpenDate()
        {
            if (this.limitedTime)
            {
                if (null != this.date)
                {
                    DateTime now = DateTime.UtcNow;
                    for (int i = 0; i < date.Length; i++)
                    {
                        // Each date entry needs "startDate" and "endDate" keys; the first window
                        // that contains now is returned.
                        if (now.CompareTo(this.date[i]["startDate"]) >= 0 && now.CompareTo(this.date[i]["endDate"]) <= 0)
                        {
                            return this.date[i];
                        }
                    }
                }
                return null;
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns -1 for groups without a time limit and 0 when no window is open; otherwise it
        /// returns the seconds until that window's end, rounded to the nearest whole second.
        /// </summary>
        public int getRemainOpenSeconds()
        {
            if (this.limitedTime)
            {
                Dictionary<string, DateTime> dayTime = this.getCurrentOpenDate();
                if (null == dayTime)
                {
                    return 0;
                }
                return Convert.ToInt32((dayTime["endDate"] - DateTime.UtcNow).TotalSeconds);
            }
            return -1;
        }
        
        public MissionEvent getCurrentEvent()
        {
            if (this.events == null)
            {
                return null;
            }
            DateTime now = DateTime.UtcNow;
            for (int i = 0; i < events.Length; i++)
            {
                // Events are checked in array order, so when windows overlap the earlier entry
                // wins.
                if (now.CompareTo(this.events[i].startDate) >= 0 && now.CompareTo(this.events[i].endDate) <= 0)
                {
                    return this.events[i];
                }
            }
            return null;
        }
    }
}
