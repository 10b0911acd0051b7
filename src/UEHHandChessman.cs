/*
 * Input handler for a chessman card in hand. A click starts a StepHandChessman found or added on
 * the object, a press plays the card's button animation, a long press shows the card's details,
 * and a wide sideways drag opens the coin redraw dialog.
 */
using UnityEngine;

public class UEHHandChessman : IUIEventHandler {

	protected Chessman _chessman;

	protected float acceptSwipeDelta = 150;

	protected float acceptSwiptYRange = 128;

	public UEHHandChessman() {}

	public UEHHandChessman(Chessman chessman) {
		_chessman = chessman;
	}

	public virtual void onClick(GameObject o) {
		var gm = GamePlayManager.instance;
		var step = o.GetComponent<StepHandChessman>();
		if(step == null) {
			step = o.AddComponent<StepHandChessman>();
		}
		gm.stepController.beginStep(step);
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown) {
			_chessman.buttonAnimation(o, null, false);
		}
	}

	public virtual void onLongPress(GameObject o) {
		GamePlayManager.instance.uiController.detailPanel.showDetail(_chessman);
	}

	public void onSelect(GameObject o, bool selected) {}

	public virtual void onDrag(GameObject o, Vector2 delta) {
		// Only Hero cards react. The total drag must exceed 150 across and stay under 128
		// vertically; for example, (200, 40) opens the dialog, while (200, 130) does not.
		if(_chessman.camp == DCPlayer.Camp.Hero && 
			Mathf.Abs(UICamera.currentTouch.totalDelta.x) > acceptSwipeDelta && 
			Mathf.Abs(UICamera.currentTouch.totalDelta.y) < acceptSwiptYRange) {

			GamePlayManager.instance.showCoinRedrawDialog();
		}
	}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {}

	~UEHHandChessman() {
		_chessman = null;
	}
}
