using System;
using UnityEngine;

/// <summary>
/// A row showing another player: their data and, as avatar, their support leader.
/// </summary>
public class FriendButton : LobbyAvatarButton {
	public RelationshipData.CompanionData friendData;

	public ChessmanData getAvatarData() {
		return ResourceLoader.instance.getChessmanData(friendData.player.getSupportLeader());
	}

	/// <summary>
	/// How long ago, on the server's clock: in minutes under an hour, in hours under a day, else in
	/// days.
	/// </summary>
	public static string lastLoginString(DateTime lastLogin) {
		DCLocalization l10n = DCLocalization.instance;
		TimeSpan span = Authentication.instance.getNow() - lastLogin.ToUniversalTime();
		if (span.TotalHours < 1) {
			return l10n.Get("friend_login_minutes").Replace("{num}", Math.Max(0, (int)span.TotalMinutes).ToString());
		}
		if (span.TotalDays < 1) {
			return l10n.Get("friend_login_hours").Replace("{num}", ((int)span.TotalHours).ToString());
		}
		return l10n.Get("friend_login_days").Replace("{num}", ((int)span.TotalDays).ToString());
	}
}
