using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dialog shown by DCDialogController: a title, a message and the buttons built from
/// ButtonInfo, each calling its info's callback when clicked. Parts left empty stay hidden.
/// </summary>
public class Dialog : DCBase {

	public enum ButtonColor {
		Blue,
		Red
	}

	public UILabel titleLabel;
	public UILabel messageLabel;
	public DCButton[] mediumButtons;

	public void setTitle(string text) {
		setText(titleLabel, text);
	}

	public void setMessage(string text) {
		setText(messageLabel, text);
	}

	/// <summary>
	/// One button a ButtonInfo, in order; the spare buttons are hidden. Null gives no buttons.
	/// </summary>
	public void setButtons(List<ButtonInfo> buttons) {
		for (int i = 0; i < mediumButtons.Length; ++i) {
			DCButton button = mediumButtons[i];
			bool used = buttons != null && i < buttons.Count;
			NGUITools.SetActiveSelf(button.gameObject, used);
			if (used) {
				ButtonInfo info = buttons[i];
				button.buttonLabel.text = info.buttonText;
				button.GetComponent<UISprite>().spriteName = info.buttonColor == ButtonColor.Red ? "btn red" : "btn blue";
				EventDelegate.Set(button.onClick, info.callback);
			}
		}
	}

	protected void setText(UILabel label, string text) {
		if (label == null) {
			return;
		}
		NGUITools.SetActiveSelf(label.gameObject, !string.IsNullOrEmpty(text));
		label.text = text ?? string.Empty;
	}
}
