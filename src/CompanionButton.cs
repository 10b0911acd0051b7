/*
 * Fills a friend-list button with one companion's data: its avatar, name, localized rank and
 * last-login text, and a stranger or friend comment in its own color. The state icon is hidden.
 */
using System;
using UnityEngine;

public class CompanionButton : FriendButton {
	public void applyData (RelationshipData.CompanionData data, bool isStranger) {
		friendData = data;

		NGUITools.SetActiveSelf (stateIcon.gameObject, false);

		useDisplayChessman (getAvatarData (), null);

		DCLocalization localization = DCLocalization.instance;
		subjectLabel.text = friendData.player.playerName;
		rankLabel.text = localization.Get ("friend_message_rank").Replace ("{num}", friendData.player.rank.ToString());
		dateLabel.text = FriendButton.lastLoginString (friendData.player.lastTokenTime);

		if (isStranger) {
			commentLabel.text = localization.Get ("companion_stranger");
			commentLabel.color = Constants.CompanionStrangerColor;
		}
		else {
			commentLabel.text = localization.Get ("companion_friend");
			commentLabel.color = Constants.CompanionFriendColor;
		}

		// The button is clickable only while the companion is marked available.
		isEnabled = friendData.available;
	}
}
