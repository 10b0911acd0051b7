/*
 * Input handler for a valid-point flag, with the same press-then-click order. The press caches a
 * StepValidPoint found or added on the object, and the click gives it the stored action and starts
 * it.
 */
using UnityEngine;

public class UEHEnableFlag : IUIEventHandler { 

	protected IChessmanAction _action;

	protected StepValidPoint _step;

	public virtual void onClick(GameObject o) {
		// The click relies on an earlier press having cached the step.
		_step.init(_action);
		GamePlayManager.instance.stepController.beginStep(_step);
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepValidPoint>();
			if( _step == null ) {
				_step = o.AddComponent<StepValidPoint>();
			}
		}
	}

	public void onLongPress(GameObject o) {}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {
		_action = null;
		_step = null;
	}

	public virtual void init(IChessmanAction action) {
		_action = action;
	}

	public IChessmanAction getActionComponent() {
		return _action;
	}
}
