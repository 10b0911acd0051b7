using System;
using UnityEngine;

/// <summary>
/// A menu row: an icon, a title and a comment under it. The comment can count down to a date; the
/// button stays disabled until the date comes, then clears the comment and enables itself.
/// </summary>
public class LobbyMenuButton : LobbyMidButton {
	public enum IconStyle {
		BuyGem,
		Gift,
		Gem,
		Friend,
	}

	public UISprite icon;
	public UILabel mainLabel;
	public UILabel commentLabel;

	DateTime countdownDate;

	/// <summary>
	/// Shows the sprite "menu " and the style, as "menu buygem".
	/// </summary>
	public void setButtonIcon(IconStyle style) {
		icon.spriteName = "menu " + style.ToString().ToLower();
	}

	public void noComment() {
		CancelInvoke("updateCountdown");
		NGUITools.SetActiveSelf(commentLabel.gameObject, false);
	}

	public void setComment(string comment) {
		CancelInvoke("updateCountdown");
		NGUITools.SetActiveSelf(commentLabel.gameObject, true);
		commentLabel.text = comment;
	}

	/// <summary>
	/// Counts on the server's clock, once a second, so a row reused for another action stops it
	/// through noComment or setComment.
	/// </summary>
	public void setCountdown(DateTime date) {
		countdownDate = date;
		CancelInvoke("updateCountdown");
		updateCountdown();
		if (!isEnabled) {
			InvokeRepeating("updateCountdown", 1f, 1f);
		}
	}

	void updateCountdown() {
		TimeSpan left = countdownDate - Authentication.instance.getNow();
		if (left <= TimeSpan.Zero) {
			noComment();
			isEnabled = true;
			return;
		}
		isEnabled = false;
		NGUITools.SetActiveSelf(commentLabel.gameObject, true);
		commentLabel.text = DCLocalization.instance.Get("lbl_countdown").Replace("{time}", clockText(left));
	}
}
