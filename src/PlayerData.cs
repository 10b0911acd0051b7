/*
 * Holds the player's profile as JSON data and merges partial updates into it. The constructor
 * fills every field with a marker meaning not supplied (-1, null or the zero DateTime), and update
 * copies only those fields of the incoming object that differ from their marker. When a box
 * arrives, its chesspiece list is merged through updateBoxData and then the favorite flags are
 * overwritten from locally stored favorites.
 */
using UnityEngine;
using System;

public class PlayerData : JsonData<PlayerData>
{
    public string playerName;
    public int displayId;
    public int coin;
    public int gem;
    public int rank;
    public int exp;
    public float maxStamina;
    public float lastStamina;
    public DateTime lastFreeRechargeTime;
    public DateTime lastPlayTime;
    public BoxData _box;
	public AchievementData _achievement;
	public MessageBoxData _messageBox;

    public PlayerData()
    {
        playerName = null;
        displayId = -1;
        coin = -1;
        gem = -1;
        rank = -1;
        exp = -1;
        maxStamina = -1f;
        lastStamina = -1f;
        lastFreeRechargeTime = new DateTime(0);
        lastPlayTime = new DateTime( 0 );
        _box = null;
		_achievement = null;
    }
    
    /// <summary>
    /// Pads to nine digits with thousands groups; 12345 gives "000,012,345" where the group
    /// separator is a comma.
    /// </summary>
    public static string getDisplayId( int displayId )
    {
        return string.Format ("{0:000,000,000}", displayId );
    }

    /// <summary>
    /// Accepts the current culture's group separators, so "000,012,345" gives 12345 there; anything
    /// unparsable returns -1, the same marker used for an unset id.
    /// </summary>
    public static int toNumberDisplayId( string displayId )
    {
        int res = -1;
        if (int.TryParse(displayId, System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out res))
        {
            return res;
        }
        return -1;
    }

    public string getDisplayId()
    {
        return PlayerData.getDisplayId( this.displayId );
    }

    /// <summary>
    /// A real value equal to its marker cannot be applied through this path: a coin count of -1 or
    /// a zero DateTime in the incoming data leaves the current value in place.
    /// </summary>
    public void update( PlayerData data )
    {
        if( null != data.playerName )
        {
            this.playerName = data.playerName;
        }
        if( -1 != data.displayId )
        {
            this.displayId = data.displayId;
        }
        if( -1 != data.coin )
        {
            this.coin = data.coin;
        }
        if( -1 != data.gem )
        {
            this.gem = data.gem;
        }
        if( -1 != data.rank )
        {
            this.rank = data.rank;
        }
        if( -1 != data.exp )
        {
            this.exp = data.exp;
        }
        if( -1 != data.maxStamina )
        {
            this.maxStamina = data.maxStamina;
        }
        if( -1 != data.lastStamina )
        {
            this.lastStamina = data.lastStamina;
        }
        if( new DateTime( 0 ) != data.lastFreeRechargeTime )
        {
            this.lastFreeRechargeTime = data.lastFreeRechargeTime;
        }
        if( new DateTime( 0 ) != data.lastPlayTime )
        {
            this.lastPlayTime = data.lastPlayTime;
        }
        if ( null != data._box )
        {
            this.updateBoxData( data._box );
			applyLocalBoxFavor();
        }
        if ( null != data._achievement )
        {
            this._achievement = data._achievement;
        }
        if ( null != data._messageBox )
        {
            this._messageBox = data._messageBox;
        }
    }

    /// <summary>
    /// A box carrying a non-empty chesspieces array replaces the stored box and becomes the visible
    /// list. A box without pieces still replaces the stored box, but keeps the previously visible
    /// list when it brings none of its own.
    /// </summary>
    public void updateBoxData( BoxData boxData )
    {
        if ( null != boxData && null != boxData.chesspieces && boxData.chesspieces.Length > 0 )
        {
            boxData.vChesspieces = boxData.chesspieces;
            this._box = boxData;
        }
        else if ( null != boxData )
        {
            BoxData.ChessData []v = null;
            if ( null != this._box )
            {
                v = _box.vChesspieces;
            }
            this._box = boxData;
            if ( null == boxData.vChesspieces )
            {
                _box.vChesspieces = v;   
            }
        }
    }
    
    private void applyLocalBoxFavor()
    {
        // Favorites are read from persistent data under the "d_6" key and applied only when that
        // data is marked as changed and a visible chesspiece list exists.
        BoxFavorData mData = DCIo.instance.readPersistentData<BoxFavorData>( "d_6" );
        if ( mData != null&&mData.isChanged == true && _box.vChesspieces != null ) {
			string [] favors = mData.favorChesspieces;
			if(favors==null) {
				favors=new string[0];
			}
			for(int i=0;i < _box.vChesspieces.Length; i++) {
				// Each piece is favorite exactly when its _id appears in the stored list; a null
				// list marks every piece as not favorite.
				if(Array.IndexOf(favors,_box.vChesspieces[i]._id)>=0) {
					_box.vChesspieces[i].favorite=true;
				}else {
					_box.vChesspieces[i].favorite=false;
				}
			}
		}
    }
}
