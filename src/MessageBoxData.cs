using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Cached inbox contents, valid for 30 seconds from creation on the authenticated clock.
/// </summary>
public class MessageBoxData
{
	public MessageData[] messages;
	public DateTime expired;

	public MessageBoxData ()
	{
		this.expired = Authentication.instance.getNow ();
		// 60 / 2 is integer division, giving 30 seconds.
		this.expired = this.expired.AddSeconds (60 / 2);
	}

	/// <summary>
	/// Determines whether this instance is expired.
	/// </summary>
	/// <returns><c>true</c> if this instance is expired; otherwise, <c>false</c>.</returns>
	public bool isExpired ()
	{
		// Expired at the exact expiry instant as well, since the test uses >=.
		return Authentication.instance.getNow () >= expired;
	}
}

/// <summary>
/// Message data.
/// </summary>
public class MessageData
{
	public enum MessageTemplate
	{
		Gift,
		EventGift,
		RequestFriend,
		FriendResponse,
		TransferCode,
		Message
	}
	
	public string _id;
	public MessageTemplate template;
	public DateTime createAt;
	public PlayerInfoData sendFrom;
	public bool isRead;
	public string readCommand;
	public object readParam;
	
	public string subject;
	public string message;
	public Dictionary<string, string> l10nSubject;
	public Dictionary<string, string> l10nContent;
	
	public object messageParam;
	
	/// <summary>
	/// Gets the subject.
	/// </summary>
	/// <returns>The subject.</returns>
	/// <param name="l10n">L10n.</param>
	public string getSubject (DCLocalization l10n)
	{
		// A plain subject takes priority over the localized ones; with neither, an empty string is
		// returned.
		if (!string.IsNullOrEmpty (subject)) {
			return subject;
		}
		
		if (l10nSubject != null && l10nSubject.ContainsKey (l10n.currentLanguage)) {
			return l10nSubject [l10n.currentLanguage];
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Gets the content.
	/// </summary>
	/// <returns>The content.</returns>
	/// <param name="l10n">L10n.</param>
	public string getContent (DCLocalization l10n)
	{
		// Same fallback as getSubject: plain text first, then the current language, else empty.
		if (!string.IsNullOrEmpty (message)) {
			return message;
		}
		
		if (l10nContent != null && l10nContent.ContainsKey (l10n.currentLanguage)) {
			return l10nContent [l10n.currentLanguage];
		}
		
		return string.Empty;
	}
}
