/*
 * Input handler for a chessman on the board. A press finds or adds a StepBattleinfo on the touched
 * object and caches it, a click starts that step for the chessman, and a long press opens its
 * detail panel.
 */
using UnityEngine;

public class UEHBattlefieldChessman : IUIEventHandler {

	protected Chessman _chessman;

	protected StepBattleinfo _step;

	public UEHBattlefieldChessman() {}

	public UEHBattlefieldChessman(Chessman chessman) {
		_chessman = chessman;
	}


	public void onClick(GameObject o) {
		// A click with no earlier press has no cached step and does nothing.
		if(_step == null) {
			return;
		}
		_step.init(_chessman);
		GamePlayManager.instance.stepController.beginStep(_step);
	}

	public virtual void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepBattleinfo>();
			if( _step == null ) {
				_step = o.AddComponent<StepBattleinfo>();
			}
		}
	}

	public virtual void onLongPress(GameObject o) {
		GamePlayManager.instance.uiController.detailPanel.showDetail(_chessman);
	}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {
		_chessman = null;
	}
}
