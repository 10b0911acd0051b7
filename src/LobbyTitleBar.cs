/*
 * Slides a title bar between an inactive and an active position, setting its text, width and
 * back-button behaviour before the slide. Both show and hide return the tween duration, so callers
 * can wait that long before going on.
 */
using UnityEngine;

public class LobbyTitleBar : DCBase {
	public enum Size {
		Normal,
		Long,
	};

	public Vector3 inactivePosition;
	public Vector3 activePosition;
	public int normalWidth;
	public int longWidth;

	public UISprite icon;
	public UILabel label;
	public UIButton button;
	public UISprite background;
	public UIPlaySound playSound;

	float animateDuration = 0.4f;

	public float show(string titleText, Size size, EventDelegate.Callback callback) {
		label.text = titleText;
		if (size == Size.Normal) background.width = normalWidth;
		else background.width = longWidth;

		// A callback turns the bar into a back button that plays a click sound. Without one, the
		// click list is cleared and the icon becomes decoration.
		if (callback != null) {
			icon.spriteName = "back button";
			EventDelegate.Set(button.onClick, callback);
			playSound.enabled = true;

		} else {
			icon.spriteName = "title deco";
			button.onClick.Clear();
			playSound.enabled = false;
		}

		var t = DCTweenPosition.Begin(gameObject, animateDuration, activePosition);
		t.method = UITweener.Method.EaseInOut;

		return animateDuration;
	}

	public float hide() {
		var t = DCTweenPosition.Begin(gameObject, animateDuration, inactivePosition);
		t.method = UITweener.Method.EaseInOut;
		return animateDuration;
	}
}
