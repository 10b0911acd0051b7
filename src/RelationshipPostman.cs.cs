/*
 * A lazily created singleton for the friend endpoints. It caches two server results: the friend
 * list (RelationshipData) and the companion candidates. The two get methods return the cached
 * object while it is still fresh and hit the server only otherwise. Calls that change friendships
 * do not refetch; they set the cached list's expired time to now, so the next getFriendList
 * reloads it. Calls that spend gems copy the returned gem count into PlayerPostman's player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RelationshipPostman {

	public enum ErrorCode {
		DeleteNotFriend = 60203,
		SendTargetNotFound = 60302,
		SendTargetIsSelf = 60303,
		SendTargetFriendFull = 60304,
		SendAlreadyFriend = 60305,
		ConfirmTargetFriendFull = 60405,
		ConfirmAlreadyFriend = 60406,
		ConfirmPlayerFriendFull = 60407,
		ExtendNotEnoughGem = 60601,
		ExtendCapacityLimit = 60602,
		CooldownNotEnoughGem = 60701,
		CooldownNoNeedToReset = 60702,
	}

	static RelationshipPostman mInstance;
	/// <summary>
	/// Stays null until the first successful getFriendList, and is replaced whole on each refetch.
	/// </summary>
	RelationshipData relationshipData;
	RelationshipData.CompanionCandidates companionCandidates;
	public RelationshipPostman() {

	}

	public static RelationshipPostman instance {
		get {
			if (mInstance == null) {
				mInstance = new RelationshipPostman();
			}
			return mInstance;
		}
	}




	/// <summary>
	/// Returns the cached object as is, possibly null or expired, without sending a request.
	/// </summary>
	public RelationshipData getRelationshipData() {
		return this.relationshipData;
	}

	public RelationshipData.CompanionCandidates getCompanionData() {
		return this.companionCandidates;
	}





	//
	// Request
	//

	public void getFriendList(Action<RelationshipData> onSuccess, APIPostman.OnFail onFail) {
		// When a cached list is used, onSuccess runs synchronously before this method returns.
		// After a request, it runs later from the response.
		if (shouldRefershFriendList()) {
			Hashtable param = new Hashtable();
			APIPostman.instance.send<RelationshipData>("friend/getFriendList", param, (ConnectionData<RelationshipData> response) => {
				this.relationshipData = response.result;
				// The callback receives the same object held in the cache, so changes made to it
				// show up in later calls.
				onSuccess(this.relationshipData);
			}, onFail);
		} else {
			onSuccess(this.relationshipData);
		}
	}

	public void deleteFriend(int displayId, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int displayId", displayId);

		APIPostman.instance.send<string>("friend/deleteFriend", param, (ConnectionData<string> response) => {

			if (relationshipData != null) {
				// The friend is not removed locally; expiring the cache makes the next
				// getFriendList fetch the updated list.
				relationshipData.expired = Authentication.instance.getNow();
			}
			onSuccess();
		}, onFail);
	}

	public void sendFriendRequest(int displayId, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("int displayId", displayId);

		// This call leaves both caches untouched.
		APIPostman.instance.send<string>("friend/sendFriendRequest", param, (ConnectionData<string> response) => {

			// no data back.
			onSuccess();
		}, onFail);
	}

	public void confirmFriendRequest(string messageId, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();
		param.Add("string messageId", messageId);

		APIPostman.instance.send<string>("friend/confirmFriend", param, (ConnectionData<string> response) => {
			// As with deleteFriend, the list is expired rather than edited, so the new friend
			// appears after the next fetch.
			if (this.relationshipData != null) {
				this.relationshipData.expired = Authentication.instance.getNow();
			}
			onSuccess();
		}, onFail);
	}

	public void getCompanionCandidates(Action<RelationshipData.CompanionCandidates> onSuccess, APIPostman.OnFail onFail) {
		// Same rule as the friend list: cached candidates are returned synchronously unless they
		// are null or expired.
		if (shouldRefreshCompanionCandidates()) {
			Hashtable param = new Hashtable();

			APIPostman.instance.send<RelationshipData.CompanionCandidates>("friend/getCompanionCandidates", param, (ConnectionData<RelationshipData.CompanionCandidates> response) => {
				this.companionCandidates = response.result;
				onSuccess(this.companionCandidates);
			}, onFail);
		} else {
			onSuccess(this.companionCandidates);
		}
	}

	public void requestExtendFriendSpace(Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();

		APIPostman.instance.send<Dictionary<string, int>>("friend/extendSpace", param, (ConnectionData<Dictionary<string, int>> response) => {
			// The result is read by fixed keys; if a key is missing from the response, the indexer
			// throws before onSuccess is reached.
			Dictionary<string, int> data = response.result;

			if (relationshipData != null) {
				relationshipData.friendLimit = data["friemdLimit"];
				relationshipData.extendTimes = data["extendTimes"];
			}
			if (PlayerPostman.instance.playerData != null) {
				PlayerPostman.instance.playerData.gem = data["gem"];
			}

			// Unlike the other requests, a null onSuccess is allowed here.
			if (onSuccess != null) {
				onSuccess();
			}

		}, onFail);
	}

	public void requestResetFriendCooldown(Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable param = new Hashtable();

		APIPostman.instance.send<Dictionary<string, int>>("friend/resetCompanionCooldown", param, (ConnectionData<Dictionary<string, int>> response) => {

			if (companionCandidates != null) {
				// Resetting the cooldown expires the candidate cache, so the next
				// getCompanionCandidates refetches.
				companionCandidates.expired = Authentication.instance.getNow();
			}

			Dictionary<string, int> data = response.result;

			if (PlayerPostman.instance.playerData != null) {
				PlayerPostman.instance.playerData.gem = data["gem"];
			}

			if (onSuccess != null) {
				onSuccess();
			}

		}, onFail);
	}



	//
	// Private
	//

	bool shouldRefershFriendList() {
		// An empty friend list is never trusted. For example, a cached list with zero friends
		// refetches on every call.
		if (this.relationshipData == null || relationshipData.friends == null || relationshipData.friends.Length == 0) {
			return true;
		}
		// Only the first entry is checked. A displayId of 0 or below there is treated as
		// incomplete data and forces a refetch, whatever the expiry.
		if (this.relationshipData.friends[0].player.displayId <= 0) {
			return true;
		}

		return this.relationshipData.isExpired();
	}

	bool shouldRefreshCompanionCandidates() {
		if (this.companionCandidates == null) {
			return true;
		}
		return this.companionCandidates.isExpired();
	}

	void clearData() {
		// Clearing both caches makes the next get calls go to the server.
		this.relationshipData = null;
		this.companionCandidates = null;
	}


	//
	// Destructor
	//
	~RelationshipPostman() {
		this.clearData();
	}
}
