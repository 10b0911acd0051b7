using UnityEngine;
using System;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Service that access player instance
/// </summary>
public class PlayerPostman {
	/// <summary>
	/// Server error codes. The leading digits group them by feature: stamina, box, free recharge,
	/// added stamina and gift code.
	/// </summary>
	public enum ErrorCode : int {
		StaminaNotEnoughGem = 10401,
		StaminaNoNeedToRecharge = 10402,

		ExtendBoxCapacityLimit = 10501,
		ExtendBoxNotEnoughGem = 10502,

		FreeRechargeNoNeed = 10601,
		FreeRechargeUsedToday = 10602,

		AddStaminaNotEnoughGem = 10702,
		AddStaminaNoNeedToAdd = 10703,

		CheckCodeNotFound = 130101,
		CheckCodeExpire = 130102,
		CheckCodeUsed = 130103
	}

	private static PlayerPostman mInstance;
	
	private PlayerData _playerData;

	public PlayerPostman () {
		
	}
	
	public static PlayerPostman instance {
		get {
			if (mInstance == null)
				mInstance = new PlayerPostman ();
			return mInstance;
		}
	}

	/// <summary>
	/// Example: "  Bob\n " becomes "Bob". Only "\n" is removed, and only after the trim, so a lone
	/// "\r" stays. A name that is empty after this falls back to the localized default.
	/// </summary>
	public string correctPlayerName (string playerName) {
		// trim space
		playerName = playerName.Trim ();
		// remove [enter]
		playerName = playerName.Replace ("\n", string.Empty);
		// check is empty
		if (string.IsNullOrEmpty(playerName)) {
			playerName = DCLocalization.instance.Get ("default_player_name");
		}
		return playerName;
	}

	/// <summary>
	/// Rejects any name that holds a backslash, slash or square bracket; every other character
	/// passes.
	/// </summary>
	public bool validatePlayerName(string playerName) {
		// forbid "\" , "/" , "[" , "]"
		Match match = Regex.Match(playerName, @"[\\\/\[\]]+");
		if(match.Success){
			return false;
		}
		return true;
	}

	/// <summary>
	/// set the player"s display name
	/// </summary>
	/// <param name="playerName">player name</param>
	/// <param name="onSuccess">what to do after success</param>
	public void setPlayerName (string playerName, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("string playerName", playerName);
		
		APIPostman.instance.send<string> ("setPlayerName", hashtable, 
			(ConnectionData<string> response) => {
				// save player name
				savePlayerName (response.result);
				
				onSuccess ();
			},
			onFail
		);
	}

	/// <summary>
	/// Throws if no player data has been loaded yet.
	/// </summary>
	public int getDisplayId() {
		return _playerData.displayId;
	}
	
	/// <summary>
	/// Extends player boxCapacity.
	/// </summary>
	/// <param name="onSuccess">what to do after success</param>
	public void requestExtendBox (Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		
		APIPostman.instance.send<PlayerData> ("extendBox", hashtable, 
			(ConnectionData<PlayerData> response) => {
				updatePlayerData (response.result);
				if (onSuccess != null) {
					onSuccess ();
				}
			},
			onFail
		);
	}

	/// <summary>
	/// Recharges player stamina with the free recharge.
	/// </summary>
	/// <param name="onSuccess">what to do after success</param>
	public void requestRechargeStamina (Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		
		APIPostman.instance.send<PlayerData> ("player/freeRechargeStamina", hashtable, 
			(ConnectionData<PlayerData> response) => {
				updatePlayerData (response.result);
				if (onSuccess != null) {
					onSuccess ();
				}
			},
			onFail
		);
	}
	
	/// <summary>
	/// Adds player stamina.
	/// </summary>
	/// <param name="stamina">how much stamina to be added</param>
	/// <param name="onSuccess">what to do after success</param>
	public void requestAddStamina (int stamina, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		// The server expects the amount as a string, not an int.
		hashtable.Add ("string stamina", stamina.ToString ());
		
		APIPostman.instance.send<PlayerData> ("player/addStamina", hashtable, 
			(ConnectionData<PlayerData> response) => {
				updatePlayerData (response.result);
				if (onSuccess != null) {
					onSuccess ();
				}
			},
			onFail
		);
	}

	/// <summary>
	/// Gets the full player data include player and achievement data
	/// </summary>
	/// <param name="onSuccess">what to do after success</param>
	public void getPlayerFullData (Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		
		// Both the player and mission caches are filled from one response, and the friend list
		// must load before onSuccess runs. A failure in either request goes to onFail.
		APIPostman.instance.send<PlayerAndMissionData> ("getPlayerData", hashtable, 
			(ConnectionData<PlayerAndMissionData> response) => {
				updatePlayerData (response.result.player);
				MissionPostman.instance.updatePlayerMissionData (response.result.missionData);
				RelationshipPostman.instance.getFriendList (
					(RelationshipData res) => {
						onSuccess ();
					},
					onFail
				);
			},
			onFail
		);
	}

	public PlayerData playerData {
		get{
			return _playerData;
		}
	}

	// Gift code
	/// <summary>
	/// Check whether a gift code is valid or not.
	/// </summary>
	/// <param name="giftCode">Gift code.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	public void checkGiftCode (string giftCode, Action<RewardData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("string giftCode", giftCode);
		
		APIPostman.instance.send<RewardData> ("key/checkGiftCode", hashtable, 
			(ConnectionData<RewardData> response) => {
				if (onSuccess != null) {
					onSuccess (response.result);
				}
			},
			onFail
		);
	}

	/// <summary>
	/// Use a gift code.
	/// </summary>
	/// <param name="giftCode">Gift code.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	public void useGiftCode (string giftCode, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("string giftCode", giftCode);
		
		APIPostman.instance.send<PlayerData> ("key/useGiftCode", hashtable, 
			(ConnectionData<PlayerData> response) => {
				updatePlayerData (response.result);
				if (onSuccess != null) {
					onSuccess ();
				}
			},
			onFail
		);
	}

	// Update data
	public void updatePlayerData (PlayerData data) {
		// The first data received becomes the cached object. Later data is merged into it, so
		// references held elsewhere stay current.
		if (data == null) return;
		if (_playerData == null) {
			_playerData = data;
		} else {
			_playerData.update (data);
		}
		// The display id is saved on every update, using the id of the merged data.
		this.saveDisplayId (_playerData.getDisplayId());
	}
	
	private void savePlayerName (string playerName) {
		if (this._playerData != null) {
			this._playerData.playerName = playerName;
		}
	}
	
	private void saveDisplayId (string displayId) {
		var Io = DCIo.instance;
		// The key name and the stored value are both run through DCIo before they go into
		// PlayerPrefs.
		PlayerPrefs.SetString (Io.toPrivacy ("display id"), Io.encrypt(displayId));
	}
}
