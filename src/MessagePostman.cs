/*
 * Fetches, caches and changes the player's message box through APIPostman, keeping the box on
 * PlayerPostman's player data rather than in this class. getMessageData serves that shared box
 * until it is null or expired, and forceRefreshMessageData pushes the box's expiry back so the
 * next getMessageData asks the server. Read and delete requests write the server's reply back into
 * the shared player data.
 */
using System;
using System.Collections;

public class MessagePostman {
	private static MessagePostman mInstance;

	public MessagePostman () {
	
	}

	public static MessagePostman instance {
		get {
			if (mInstance == null)
				mInstance = new MessagePostman ();
			return mInstance;
		}
	}

	/// <summary>
	/// Serves the cached box without a request while it exists and isExpired reports false;
	/// otherwise it requests a new box and stores it on the player data before calling onSuccess.
	/// </summary>
	public void getMessageData (Action<MessageBoxData> onSuccess, APIPostman.OnFail onFail) {
		PlayerData playerData = PlayerPostman.instance.playerData;
		if (playerData._messageBox != null && playerData._messageBox.isExpired () == false) {
			onSuccess (playerData._messageBox);
			return;
		}

		Hashtable parameters = new Hashtable ();
		APIPostman.instance.send<MessageBoxData> ("message/getMessage", parameters, 
			response => {
				PlayerPostman.instance.playerData._messageBox = (MessageBoxData)response.result;
				onSuccess (playerData._messageBox);
			},
			onFail
		);
	}

	/// <summary>
	/// Sets the cached box's expired field to Authentication's current time; with no cached box
	/// nothing changes.
	/// </summary>
	public void forceRefreshMessageData () {
		if (PlayerPostman.instance.playerData._messageBox != null) {
			PlayerPostman.instance.playerData._messageBox.expired = Authentication.instance.getNow ();
		}
	}

	/// <summary>
	/// The server replies with player data, which is merged through updatePlayerData instead of
	/// replacing the message box.
	/// </summary>
	public void firstReadMessage (MessageData message, Action onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string messageId", message._id);
		APIPostman.instance.send<PlayerData> ("message/readMessage", parameters, 
			response => {
				PlayerPostman.instance.updatePlayerData ((PlayerData)response.result);
				onSuccess ();
			},
			onFail
		);
	}

	/// <summary>
	/// The server returns the whole remaining box, which replaces the cached one.
	/// </summary>
	public void deleteMessage (string messageId, Action<MessageBoxData> onSuccess, APIPostman.OnFail onFail) {
		Hashtable parameters = new Hashtable ();
		parameters.Add ("string messageId", messageId);
		APIPostman.instance.send<MessageBoxData> ("message/deleteMessage", parameters, 
			response => {
				PlayerPostman.instance.playerData._messageBox = (MessageBoxData)response.result;
				onSuccess (PlayerPostman.instance.playerData._messageBox);
			},
			onFail
		);
	}

	/// <summary>
	/// Counts messages whose isRead is false; with no box or no message array it returns 0.
	/// </summary>
	public int getUnraedMessageCount () {
		PlayerData playerData = PlayerPostman.instance.playerData;
		if (playerData._messageBox != null && playerData._messageBox.messages != null) {
			int count = 0;
			for (int i = 0; i < playerData._messageBox.messages.Length; i++) {
				if (playerData._messageBox.messages [i].isRead == false) {
					count += 1;
				}
			}
			return count;
		} else {
			return 0;
		}
	}

	~MessagePostman () {
	}
}
