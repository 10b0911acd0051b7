/*
 * A lazily created singleton for team requests. After the server confirms a change, it writes that
 * change into PlayerPostman's cached player data and then calls onSuccess.
 */
using UnityEngine;
using System.Collections;

public class TeamPostman {

	static TeamPostman mInstance;

	public TeamPostman() {

	}

	public static TeamPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new TeamPostman();
			}
			return mInstance;
		}
	}


	public void changeSelectedTeam(int teamIndex, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int teamIndex", teamIndex);


		APIPostman.instance.send<string>("team/changeSelectedTeam", param, (ConnectionData<string> response) => {

			// The local update uses the requested index, not a value from the server.
			// PlayerPostman's playerData and its box must exist at this point.
			PlayerPostman.instance.playerData._box.selectedTeam = teamIndex;

			onSuccess();
		}, onFail);
	}


	public void editTeam(int teamIndex, string leaderId, string[] memberIdList, System.Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int teamIndex", teamIndex);
		param.Add("string leader", leaderId);
		// Member ids are joined with commas, e.g. ["a","b","c"] → "a,b,c"; a null list is sent as
		// "".
		param.Add("string member", memberIdList == null ? string.Empty : string.Join(",", memberIdList));

		APIPostman.instance.send<BoxData>("team/editTeam", param, (ConnectionData<BoxData> response) => {

			// The box returned by the server replaces the local team data through updateBoxData.
			PlayerPostman.instance.playerData.updateBoxData(response.result);

			onSuccess();

		}, onFail);
	}

}
