/*
 * Holds the friend list and the companion candidates as snapshots that expire a fixed time after
 * creation, measured on Authentication's clock: 30 seconds for the relationship data and 20 for
 * the candidates. isExpired tells callers when to fetch fresh data.
 */
using UnityEngine;
using System;

public class RelationshipData
{
    public class CompanionData
    {
        public PlayerInfoData player;
        public DateTime createAt;
        public bool favorite;
        public bool available;
        public bool isStranger;

        public CompanionData()
        {
            isStranger = false;
        }
    }

    public class CompanionCandidates
    {
        public CompanionData[] friends;
        public PlayerInfoData[] strangers;
        public DateTime expired;

        public CompanionCandidates()
        {
            // A candidate list created at 12:00:00 on that clock counts as expired from 12:00:20
            // on, since the check uses >=.
            expired = Authentication.instance.getNow();
            expired = expired.AddSeconds( 20 );
        }

        public bool isExpired()
        {
            return Authentication.instance.getNow() >= expired;
        }

        /// <summary>
        /// Any displayId not found among friends counts as a stranger, including ids that are not
        /// among strangers either.
        /// </summary>
        public bool isStranger( int displayId )
        {
            for( int i=0; i<this.friends.Length; i++ )
            {
                if( this.friends[i].player.displayId == displayId )
                {
                    return false;
                }
            }
            return true;
        }
        #region リセット処理
        ~CompanionCandidates( )
        {
            this.friends = null;
            this.strangers = null;
        }
        #endregion
    }

    public CompanionData[] friends;
    public int friendLimit;
    public int extendTimes;
    public DateTime expired;

    public RelationshipData()
    {
        expired = Authentication.instance.getNow();
        expired = expired.AddSeconds( 30 );
    }

    public bool isExpired()
    {
        return Authentication.instance.getNow() >= this.expired;
    }
    #region リセット処理

    ~RelationshipData( )
    {
        this.friends = null;
    }
	#endregion
}
