/*
 * Input handler for a hand card that can only be inspected. A click plays the alert sound, and a
 * long press opens the detail panel for the chessman given to the constructor.
 */
using UnityEngine;

public class UEHHandDetailOnly : IUIEventHandler {

	protected Chessman chessman;

	public UEHHandDetailOnly() {}

	public UEHHandDetailOnly(Chessman owner) {
		chessman = owner;
	}

	public void onClick(GameObject o) {
		GamePlayManager.instance.playAlertSound();
	}

	public void onPress(GameObject o, bool isDown) {}

	public virtual void onLongPress(GameObject o) {
		GamePlayManager.instance.uiController.detailPanel.showDetail(chessman);
	}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {}

	~UEHHandDetailOnly() {
		chessman = null;
	}
}
