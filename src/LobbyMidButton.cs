using System;
using UnityEngine;

/// <summary>
/// A row button of the lobby's lists. A tap calls onClickButton with the button, even while it is
/// disabled, so the page can tell the player why nothing happens (a step not reached, a free
/// recharge used today).
/// </summary>
public class LobbyMidButton : DCBase {
	public delegate void OnClickButton(LobbyMidButton button);

	public OnClickButton onClickButton;

	bool _enabled = true;

	public bool isEnabled {
		get {
			return _enabled;
		}
		set {
			_enabled = value;
		}
	}

	void OnClick() {
		if (onClickButton != null) {
			onClickButton(this);
		}
	}

	/// <summary>
	/// None hides the icon; New and Clear show the sprites "state new" and "state clear".
	/// </summary>
	public void setStateIcon(UISprite icon, StateIconStyle style) {
		NGUITools.SetActiveSelf(icon.gameObject, style != StateIconStyle.None);
		icon.spriteName = "state " + style.ToString().ToLower();
	}

	/// <summary>
	/// 3725 seconds give "1:02:05".
	/// </summary>
	protected static string clockText(TimeSpan time) {
		return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}
}
