/*
 * Input handler for a selectable point flag. The first press caches a StepSelectPoint found or
 * added on the object, and a click passes it the action from init and begins the step.
 */
using UnityEngine;

public class UEHSelectFlag : IUIEventHandler { 

	protected IChessmanAction _action;

	protected StepSelectPoint _step;

	public virtual void onClick(GameObject o) {
		_step.init(_action);
		GamePlayManager.instance.stepController.beginStep(_step);
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepSelectPoint>();
			if( _step == null ) {
				_step = o.AddComponent<StepSelectPoint>();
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

	/// <summary>
	/// init is virtual, so subclasses can change how the action is stored.
	/// </summary>
	public virtual void init(IChessmanAction action) {
		_action = action;
	}

	public IChessmanAction getActionComponent() {
		return _action;
	}
}
