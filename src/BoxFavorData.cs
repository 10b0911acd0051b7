/*
 * Keeps the favourite chesspiece _ids apart from BoxData. isChanged tells whether the list was
 * edited since initWithBox loaded it from the box's favorite flags. toStringParam joins the ids
 * with commas.
 */
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;
using Quaritix;

public class BoxFavorData : JsonData<BoxFavorData>
{
    public int displayId;

    public string[] favorChesspieces;

    // not need save
    public bool isChanged;


    /// <summary>
    /// Rebuilds the list from the flagged pieces and clears isChanged. When vChesspieces is null it
    /// returns early, leaving the list and the flag as they were.
    /// </summary>
    public void initWithBox( BoxData boxData )
    {
        BoxData.ChessData[] chesspieces = boxData.vChesspieces;
        if( chesspieces == null )
        {
            return;
        }

        List<string> arr = new List<string>();
        for( int i=0; i<chesspieces.Length; ++i )
        {
            if( chesspieces[i].favorite == true )
            {
                arr.Add( chesspieces[i]._id );
            }
        }

        favorChesspieces = arr.ToArray();

        isChanged = false;
    }


    /// <summary>
    /// Creates a one-element array when the list is null. An id already present changes nothing and
    /// leaves isChanged untouched, so the list holds no duplicates from this path.
    /// </summary>
    public void addChesspiece( string id )
    {
        if (favorChesspieces == null)
        {
            favorChesspieces = new string[]{ id };
            isChanged = true;
            return;
        }
        
        if (System.Array.IndexOf(favorChesspieces, id) >= 0)
        {
            // already exist
            return;
        }
        
        List<string> arr = new List<string>(favorChesspieces);
        arr.Add(id);
        favorChesspieces = arr.ToArray();
        // set flag
        isChanged = true;
    }


    /// <summary>
    /// Removes the id and sets isChanged only when the id is present. A null list or a missing id
    /// leaves everything unchanged.
    /// </summary>
    public void removeChesspiece( string id )
    {
        if (favorChesspieces == null)
        {
            return;
        }
        
        if (System.Array.IndexOf(favorChesspieces, id) >= 0)
        {
            // found, remove it
            List<string> arr = new List<string>(favorChesspieces);
            arr.Remove(id);
            favorChesspieces = arr.ToArray();
            // set flag
            isChanged = true;
        }
        else
        {
            // not found
            return;
        }
    }


    /// <summary>
    /// Returns an empty string for a null or empty list, else the ids joined by commas; for example
    /// {"a", "b"} gives "a,b".
    /// </summary>
    public string toStringParam()
    {
        if (favorChesspieces == null || favorChesspieces.Length == 0)
        {
            return string.Empty;
        }
        
        return string.Join(",", favorChesspieces);
    }
}
