using UnityEngine;

/// <summary>
/// Sits on the temporary focus object and calls its callback when that object loses the
/// selection, that is when the player touches something else.
/// </summary>
public class UEHLoseFocusSensor : DCScriptBase, IUIEventHandler {

	protected System.Action _onLoseFocus;

	/// <summary>
	/// Null clears the callback.
	/// </summary>
	public void onLoseFocus(System.Action callback) {
		_onLoseFocus = callback;
	}

	public System.Action getLoseFocusHandler() {
		return _onLoseFocus;
	}

	public void onClick(GameObject o) {}

	public void onPress(GameObject o, bool isDown) {}

	public void onLongPress(GameObject o) {}

	public void onSelect(GameObject o, bool selected) {
		if (!selected && _onLoseFocus != null) {
			_onLoseFocus();
		}
	}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {}
}
