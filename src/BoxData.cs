/*
 * Holds a player's box of chesspieces as JSON data: capacity, extension count, selected team, the
 * pieces and the teams made from them. Team helpers match pieces by _id. The kind search compares
 * chessId after ChessmanData.getChessId. updateFavor and isBoxFull work on vChesspieces.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

using Quaritix;

public class BoxData : JsonData<BoxData>
{
    // fields
    public int space;

    public int extendTimes;

    public int selectedTeam;

    /// <summary>
    /// _id tells owned pieces apart, and team membership and favourites compare it. Several pieces
    /// can share one chessId, which is why findChesspiecesByChessId returns a list.
    /// </summary>
    public class ChessData
    {
        public string _id;
        
        public string chessId;
        
        public bool favorite;
        
        public System.DateTime createAt;
    }

    public ChessData[] chesspieces;

    public ChessData[] vChesspieces;

    public class TeamData
    {
        public ChessData leader;
        
        public ChessData[] member;
    }

    public TeamData[] teams;


    //
    // methods
    //
    public static bool isChesspieceInTeam(BoxData boxData, string _id)
    {
        if (boxData == null)
        {
            return false;
        }
        
        if (boxData.teams == null)
        {
            return false;
        }

        for (int i = 0; i < boxData.teams.Length; ++i)
        {
            if (isTeamContainsChesspiece(boxData.teams[i], _id) == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks every team instead of stopping at the first. A piece in teams 0 and 2 gives teamIndex
    /// {0, 2} and true. teamIndex is always a new list, left empty when the box or its teams are
    /// null.
    /// </summary>
    public static bool isChesspieceInTeam(BoxData boxData, string _id, out List<int> teamIndex)
    {
        teamIndex = new List<int>();

        if (boxData == null)
        {
            return false;
        }
        
        if (boxData.teams == null)
        {
            return false;
        }

        for (int i = 0; i < boxData.teams.Length; ++i)
        {
            if (isTeamContainsChesspiece(boxData.teams[i], _id) == true)
            {
                teamIndex.Add( i );
            }
        }

        return teamIndex.Count > 0;
    }

    /// <summary>
    /// Checks the leader first, then each member. Leader and member are dereferenced without null
    /// checks.
    /// </summary>
    private static bool isTeamContainsChesspiece(BoxData.TeamData teamData, string _id)
    {
        if (teamData.leader._id == _id)
        {
            return true;
        }
        
        for(int i = 0; i < teamData.member.Length; ++i)
        {
            if (teamData.member[i]._id == _id)
            {
                return true;
            }
        }
        
        return false;
    }


    /// <summary>
    /// Reduces both the query and each piece's chessId with ChessmanData.getChessId before
    /// comparing, so pieces match on that derived code. A null box gives an empty list, but
    /// vChesspieces itself is read unchecked.
    /// </summary>
    public static List<ChessData> findChesspiecesByChessId( BoxData boxData, string chessId )
    {
        List<ChessData> arr = new List<ChessData>();
        
        if( boxData == null )
        {
            return arr;
        }
        
        string chessCode = ChessmanData.getChessId( chessId );
        for( int i=0; i<boxData.vChesspieces.Length; ++i )
        {
            if( ChessmanData.getChessId( boxData.vChesspieces[i].chessId ) == chessCode )
            {
                arr.Add( boxData.vChesspieces[i] );
            }
        }
        
        return arr;
    }


    /// <summary>
    /// Sets favorite to true exactly for the pieces whose _id is in favorList and to false for all
    /// others, so a null or empty list clears every flag.
    /// </summary>
    public void updateFavor( string[] favorList )
    {
        if (favorList == null || favorList.Length == 0)
        {
            favorList = new string[0];
        }
        
        for( int i = 0; i < vChesspieces.Length; ++i )
        {
            if( System.Array.IndexOf( favorList, vChesspieces[i]._id ) >= 0 )
            {
                vChesspieces[i].favorite = true;
            }
            else
            {
                vChesspieces[i].favorite = false;
            }
        }
    }

    
    /// <summary>
    /// Full once the piece count reaches space; for example 50 pieces with space 50 gives true.
    /// </summary>
    public bool isBoxFull()
    {
        return vChesspieces.Length >= space;
    }
}
