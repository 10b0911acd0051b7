/*
 * Input handler for a confirm flag. The first press finds or adds a StepConfirmPoint on the object
 * and caches it, and each click gives that step the action from init and begins it.
 */
using UnityEngine;

public class UEHConfirmFlag : IUIEventHandler { 

	protected IChessmanAction _action;

	protected StepConfirmPoint _step;

	public virtual void onClick(GameObject o) {
		_step.init(_action);
		GamePlayManager.instance.stepController.beginStep(_step);
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepConfirmPoint>();
			if( _step == null ) {
				_step = o.AddComponent<StepConfirmPoint>();
			}
		}
	}

	public void onLongPress(GameObject o) {}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	/// <summary>
	/// Clearing both fields makes the next press fetch the step again.
	/// </summary>
	public void willRemove(GameObject o) {
		_action = null;
		_step = null;
	}

	public void init(IChessmanAction action) {
		_action = action;
	}

	public IChessmanAction getActionComponent() {
		return _action;
	}
}
