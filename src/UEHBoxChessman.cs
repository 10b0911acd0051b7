/*
 * Handles input on box pieces. A click plays the confirm sound and opens the piece dialog of the
 * current PageBox. A long press posts the show detail info notification, which LobbyManager
 * answers by opening the detail panel. The other callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

using Quaritix;

public class UEHBoxChessman : IUIEventHandler {

	public void onClick (GameObject o) {
		LobbyManager lm = LobbyManager.instance;
		lm.playConfirmSound ();

		DisplayChessman chessman = o.GetComponent<DisplayChessman> ();

		(lm.getCurrentPage () as PageBox).showChessmanDialog (chessman.getChessData (), chessman.getChessmanData ());
	}

	public void onPress (GameObject o, bool isDown) {
		
	}

	public void onLongPress (GameObject o) {
		DisplayChessman chessman = o.GetComponent<DisplayChessman> ();
		Dictionary<string, object> notify = new Dictionary<string, object>();
		notify.Add ("chessmanData", chessman.getChessmanData());
		NotificationCenter.DefaultCenter ().postNotification ("show detail info", null, notify);
	}

	public void onSelect (GameObject o, bool selected) {

	}

	public void onDrag (GameObject o, Vector2 delta) {

	}

	public void onDrop (GameObject o, GameObject drop) {

	}

    public void willRemove(GameObject o)
    {

    }
}
