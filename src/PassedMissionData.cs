using System;
using System.Collections.Generic;

/// <summary>
/// Played and passed missions per group, stored as arrays so they serialize directly to JSON.
/// </summary>
public class PassedMissionData : JsonData<PassedMissionData>
{
	public class GroupState
	{
		public bool passed;
		public string[] playedMissions;
		public string[] passedMissions;
	}

	public Dictionary<string, GroupState> groups;

	/// <summary>
	/// Creates the group and array on demand; a mission already recorded is not added twice.
	/// </summary>
	public void playMission (string groupId, string missionId)
	{
		if (groups == null) {
			groups = new Dictionary<string, GroupState>();
		}
		if (!groups.ContainsKey(groupId)) {
			groups.Add(groupId, new GroupState());
		}

		if (groups[groupId].playedMissions == null) {
			groups[groupId].playedMissions = new string[0];
		}

		// Arrays are copied to a list for the duplicate check and written back only when something
		// was added.
		List<string> playedMissions = new List<string>(groups[groupId].playedMissions);
		if (!playedMissions.Contains(missionId)) {
			playedMissions.Add(missionId);
			
			groups[groupId].playedMissions = playedMissions.ToArray();
		}
	}

	/// <summary>
	/// Records a mission as passed; the group is marked passed only when the mission is new and
	/// isCleared is true, and is never reset to false here.
	/// </summary>
	public void passMission (string groupId, string missionId, bool isCleared)
	{
		if (groups == null) {
			groups = new Dictionary<string, GroupState>();
		}
		if (!groups.ContainsKey(groupId)) {
			groups.Add(groupId, new GroupState());
		}

		if (groups[groupId].passedMissions == null) {
			groups[groupId].passedMissions = new string[0];
		}
		
		List<string> passedMissions = new List<string>(groups[groupId].passedMissions);
		if (!passedMissions.Contains(missionId)) {
			passedMissions.Add(missionId);
			
			groups[groupId].passedMissions = passedMissions.ToArray();

			// A repeat pass of an already recorded mission cannot set the group flag.
			if (isCleared) {
				groups[groupId].passed = true;
			}
		}
	}

	/// <summary>
	/// Determines whether the specified group has been played.
	/// </summary>
	/// <returns><c>true</c>, if the group was played, <c>false</c> otherwise.</returns>
	/// <param name="groupId">Group identifier.</param>
	public bool isGroupPlayed (string groupId)
	{
		if (groups == null) {
			return false;
		}
		
		// A group counts as played once any mission in it has been played or passed, since both
		// create the entry.
		return groups.ContainsKey (groupId);
	}

	/// <summary>
	/// Determines whether this instance is group passed the specified groupId.
	/// </summary>
	/// <returns><c>true</c> if this instance is group passed the specified groupId; otherwise, <c>false</c>.</returns>
	/// <param name="groupId">Group identifier.</param>
	public bool isGroupPassed (string groupId)
	{
		if (groups != null && groups.ContainsKey(groupId)) {
			return groups[groupId].passed;
		}
		
		return false;
	}

	/// <summary>
	/// Determines whether the specified mission has been played.
	/// </summary>
	/// <returns><c>true</c>, if the mission was played, <c>false</c> otherwise.</returns>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="missionId">Mission identifier.</param>
	public bool isMissionPlayed (string groupId, string missionId)
	{
		if (groups == null) {
			return false;
		}
		
		if (!groups.ContainsKey (groupId)) {
			return false;
		}

		if (groups [groupId].playedMissions == null) {
			return false;
		}
		
		return Array.IndexOf (groups [groupId].playedMissions, missionId) >= 0;
	}
	
	/// <summary>
	/// Missions the mission passed.
	/// </summary>
	/// <returns><c>true</c>, if mission passed was ised, <c>false</c> otherwise.</returns>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="missionId">Mission identifier.</param>
	public bool isMissionPassed (string groupId, string missionId)
	{
		if (groups == null) {
			return false;
		}
		
		if (!groups.ContainsKey (groupId)) {
			return false;
		}

		if (groups [groupId].passedMissions == null) {
			return false;
		}
		
		return Array.IndexOf (groups [groupId].passedMissions, missionId) >= 0;
	}

}
