/*
 * Routes touch input on a chessman in the team edit page. A click toggles that piece in the team,
 * and a long press posts a "show detail info" notification carrying its chessman data. The other
 * events do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaritix;

public class UEHTeamEditChessman : IUIEventHandler {

	public void onClick(GameObject o) {
		var dc = o.GetComponent<DisplayChessman>();
		var page = LobbyManager.instance.getCurrentPage() as PageTeamEdit;
		page.toggleChessman(dc.getChessData(), dc.getChessmanData());
	}

	public void onPress(GameObject o, bool isDown) {
	}

	public void onLongPress(GameObject o) {
		var dc = o.GetComponent<DisplayChessman>();
		var userInfo = new Dictionary<string, object>();
		userInfo.Add("chessmanData", dc.getChessmanData());
		NotificationCenter.DefaultCenter().postNotification("show detail info", null, userInfo);
	}

	public void onSelect(GameObject o, bool selected) {
	}

	public void onDrag(GameObject o, Vector2 delta) {
	}

	public void onDrop(GameObject o, GameObject drop) {
	}

	public void willRemove(GameObject o) {
	}
}
