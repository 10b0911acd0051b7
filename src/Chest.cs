using UnityEngine;

/// <summary>
/// A chest standing on the board.
/// </summary>
public class Chest : DCBase {
	/// <summary>
	/// Puts the chest, shown and at full size, under parent.
	/// </summary>
	public void reset(Transform parent) {
		gameObject.placeIn(parent);
		NGUITools.SetActiveSelf(gameObject, true);
	}
}
