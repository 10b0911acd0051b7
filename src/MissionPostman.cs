/*
 * Requests and caches the player's mission data, starts missions and reports battle results and
 * redraws through APIPostman, and works out "new" and "clear" tags for mission lists. The cached
 * mission data counts as stale when missing or when Authentication's current time has reached its
 * expired field. Starting a mission and verifying a result both expire the cache, so the next
 * requestPlayerMissionData call goes to the server. Tags come from the achievement arrays on
 * PlayerPostman's player data, so that data must be loaded before the tag methods run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MissionPostman {
	/// <summary>
	/// Error code the server can send when a battle result is reported again.
	/// </summary>
	public enum ErrorCode : int {
		ResultDoneBefore = 20004
	}
	public enum ButtonTag : int {
		None = 0,
		New = 1,
		Clear = 2
	}

	public enum MissionType : int {
		mission = 0,
		special = 1,
		training = 2,
		puzzle = 3
	}

	private static MissionPostman mInstance;

	/// <summary>
	/// Cached mission data, set by a server request or by updatePlayerMissionData; null until one
	/// of them runs.
	/// </summary>
	private PlayerMissionData _missionData;


	public MissionPostman () {

	}

	public static MissionPostman instance {
		get {
			if (mInstance == null)
				mInstance = new MissionPostman ();
			return mInstance;
		}
	}

	/// <summary>
	/// Goes to the server only when isMissionDataExpired is true; otherwise onSuccess gets the
	/// cached data at once, without a request.
	/// </summary>
	public void requestPlayerMissionData (Action<PlayerMissionData> onSuccess, APIPostman.OnFail onFail) {
		if (isMissionDataExpired ()) {
			Hashtable parameters = new Hashtable ();
			APIPostman.instance.send<PlayerMissionData> ("mission/getMissionData", parameters, 
				response => {
					_missionData = (PlayerMissionData)response.result;
					onSuccess (_missionData);
				},
				onFail
			);
		} else {
			onSuccess (_missionData);
		}
	}

	public PlayerMissionData getPlayerMissionData () {
		return this._missionData;
	}

	public void updatePlayerMissionData (PlayerMissionData missionData) {
		this._missionData = missionData;
	}

	public void requestPlayMission (string missionType, string groupId, string missionId, Action<string, DungeonData> onSuccess, APIPostman.OnFail onFail) {
		// Plays without a companion: companionId -1 and a null supportLeader.
		requestPlayMission (missionType, groupId, missionId, -1, null, onSuccess, onFail);
	}
	public void requestPlayMission (string mType, string gId, string mId, int companionId, string supportLeader, Action<string, DungeonData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string missionType", mType);
		parameters.Add ("string groupId", gId);
		parameters.Add ("string missionId", mId);

		// Only the mission type string "puzzle" leaves out the companion and support leader
		// parameters; any other string, including one differing only in case, sends both.
		if (mType != "puzzle") {//puzzle mode doesnt need companion
			parameters.Add ("int companionId", companionId);
			parameters.Add ("string supportLeader", supportLeader);
		}

		APIPostman.instance.send<ServerDungeonData> ("mission/playMission", parameters, 
			(ConnectionData<ServerDungeonData> response) => {
				// Playing a mission changes the player's mission progress, so the cache is expired
				// before the caller gets the battle id and dungeon.
				expireMissionData ();
				onSuccess (response.result.battleId, response.result.dungeonData);
			}, 
			onFail
		);
	}

	public void verifyBattleResult (BattlefieldData battlefieldData, Action<Dictionary<string, RewardData>> onSuccess, APIPostman.OnFail onFail) {
		string battleId = battlefieldData.battleId;
		BattlefieldData.BattleStatus status = battlefieldData.status;

		// Each chest array becomes a comma string of "1"/"0" flags, or null when the array is null
		// or empty, and a null or empty string leaves that parameter out of the request.
		string dropChestStatus = parseChestStatus (battlefieldData.dungeonData.dropChest);
		string specialChestStatus = parseChestStatus (battlefieldData.dungeonData.specialChest);

		Hashtable parameters = new Hashtable ();
		parameters.Add ("string battleId", battleId);
		// The battle status goes out as its enum member name.
		parameters.Add ("string status", status.ToString ());
		if (string.IsNullOrEmpty (dropChestStatus) == false) {
			parameters.Add ("string drop", dropChestStatus);
		}
		if (string.IsNullOrEmpty (specialChestStatus) == false) {
			parameters.Add ("string special", specialChestStatus);
		}

		APIPostman.instance.send<ServerBattleRewardData> ("mission/verifyResult", parameters, 
			(ConnectionData<ServerBattleRewardData> response) => {
				// Expires the cache and merges the returned player data before handing the rewards
				// to the caller.
				expireMissionData ();
				ServerBattleRewardData data = (ServerBattleRewardData)response.result;
				PlayerPostman.instance.updatePlayerData (data.player);
				onSuccess (data.reward);
			}, 
			onFail
		);
	}

	/// <summary>
	/// Request a second redraw in a battle.
	/// </summary>
	/// <param name="battleId">Battle identifier.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	public void requestRedraw (string battleId, Action<int> onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string battleId", battleId);

		APIPostman.instance.send<int> ("mission/battleRedraw", parameters, 
			response => {
				onSuccess ((int)response.result);
			},
			onFail
		);
	}

	/// <summary>
	/// Sends the number of redraws asked for; the server answers with the new coin total and the
	/// redraw count it granted, which may differ from the one sent.
	/// </summary>
	public void requestCoinRedraw (string battleId, int redrawCount, Action<int> onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string battleId", battleId);
		parameters.Add ("int redrawCount", redrawCount);

		APIPostman.instance.send<Dictionary<string, int>> ("mission/coinRedraw", parameters, 
			response => {
				// Both "coin" and "redrawCount" are read from the reply; the coin total is written
				// straight onto the shared player data.
				Dictionary<string, int> payloadDict = response.result;

				// Update coin
				PlayerPostman.instance.playerData.coin = payloadDict ["coin"];

				// Return the result
				int realRedrawCount = payloadDict ["redrawCount"];
				onSuccess (realRedrawCount);
			},
			onFail
		);
	}

	/// <summary>
	/// Picks the achievement array for the mission type, then looks up the first entry with this
	/// groupId. No array or no entry gives New, an entry with allPassed gives Clear, and any other
	/// entry gives None.
	/// </summary>
	public ButtonTag getGroupTag (MissionType missionType, string groupId) {
		PlayerData playerData = PlayerPostman.instance.playerData;
		AchievementData.MissionAchievementData[] achievementArray = null;
		switch (missionType) {
		case MissionType.mission:
			achievementArray = playerData._achievement.mission;
			break;
		case MissionType.puzzle:
			achievementArray = playerData._achievement.puzzle;
			break;
		case MissionType.special:
			achievementArray = playerData._achievement.special;
			break;
		case MissionType.training:
			achievementArray = playerData._achievement.training;
			break;
		}
		if (achievementArray == null) {
			return ButtonTag.New;
		} else {
			AchievementData.MissionAchievementData achievement = null;
			for (int i = 0; i < achievementArray.Length; i++) {
				if (achievementArray [i].groupId == groupId) {
					achievement = achievementArray [i];
					break;
				}
			}

			if (achievement == null) {
				return ButtonTag.New;
			} else {
				if (achievement.allPassed) {
					return ButtonTag.Clear;
				} else {
					return ButtonTag.None;
				}
			}
		}
	}

	/// <summary>
	/// Same array and group lookup as getGroupTag, but then checks this one mission: passed is
	/// searched before played, so a mission listed in both gives Clear. A mission in neither list,
	/// or a group with no entry, gives New.
	/// </summary>
	public ButtonTag getMissionTag (MissionType missionType, string groupId, string missionId) {
		PlayerData playerData = PlayerPostman.instance.playerData;
		AchievementData.MissionAchievementData[] achievementArray = null;
		switch (missionType) {
		case MissionType.mission:
			achievementArray = playerData._achievement.mission;
			break;
		case MissionType.puzzle:
			achievementArray = playerData._achievement.puzzle;
			break;
		case MissionType.special:
			achievementArray = playerData._achievement.special;
			break;
		case MissionType.training:
			achievementArray = playerData._achievement.training;
			break;
		}
		if (achievementArray == null) {
			return ButtonTag.New;
		}
		AchievementData.MissionAchievementData achievement = null;
		for (int i = 0; i < achievementArray.Length; i++) {
			if (achievementArray [i].groupId == groupId) {
				achievement = achievementArray [i];
				break;
			}
		}
		if (achievement == null) {
			return ButtonTag.New;
		}
		// Null passed or played arrays are skipped, so that list counts as holding no missions.
		if (achievement.passed != null) {
			for (int i = 0; i < achievement.passed.Length; i++) {
				if (achievement.passed [i] == missionId) {
					return ButtonTag.Clear;
				}
			}
		}
		if (achievement.played != null) {
			for (int i = 0; i < achievement.played.Length; i++) {
				if (achievement.played [i] == missionId) {
					return ButtonTag.None;
				}
			}
		}
		return ButtonTag.New;
	}

	/// <summary>
	/// Parses the chest status.
	/// Chest data will be an array, but this array will contain only one element by design.
	/// </summary>
	/// <returns>The chest status.</returns>
	/// <param name="chestData">Chest data in array form.</param>
	private string parseChestStatus (DungeonData.ChestData[] chestData) {
		// Null or empty input gives null, which verifyBattleResult treats as "send no chest
		// parameter".
		if (chestData == null || chestData.Length == 0) 
			return null;
		
		string[] statusArray = new string[chestData.Length];
		for (int i = 0; i < chestData.Length; i++) {
			// One flag per chest in array order, joined by commas; for chests [got, not got] the
			// result is "1,0".
			statusArray[i] = chestData[i].got ? "1" : "0";
		}
		return string.Join (",", statusArray);
	}
	/// <summary>
	/// True with no cached data, or once the current time is at or past the data's expired value;
	/// equal times already count as expired.
	/// </summary>
	public bool isMissionDataExpired () {
		if (_missionData == null) {
			return true;
		}
		return Authentication.instance.getNow () >= _missionData.expired;
	}
	/// <summary>
	/// Setting expired to the current time makes isMissionDataExpired true from then on, since its
	/// test uses &gt;=.
	/// </summary>
	private void expireMissionData () {
		if (_missionData != null) {
			_missionData.expired = Authentication.instance.getNow ();
		}
	}
}
