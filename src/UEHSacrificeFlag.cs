/*
 * Input handler for a sacrifice flag. Each click flips the flag between selected and unselected,
 * updates its style and tells a StepSacrificeUnit cached on the first press.
 */
using UnityEngine;

public class UEHSacrificeFlag : IUIEventHandler { 

	protected IChessmanAction _action;

	protected StepSacrificeUnit _step;

	protected bool _selected;

	public virtual void onClick(GameObject o) {
		toggle(o.GetComponent<GamePlayFlag>());
		_step.init(_action);
		// The step begins only when toggleOblation returns true. For example, a flag initialised
		// as unselected becomes selected with the SacrificeSelected style, and
		// toggleOblation(true) then decides.
		if(_step.toggleOblation(_selected)) {
			GamePlayManager.instance.stepController.beginStep(_step);
		}
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepSacrificeUnit>();
			if( _step == null ) {
				_step = o.AddComponent<StepSacrificeUnit>();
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

	public void init(IChessmanAction action, bool selected) {
		_action = action;
		_selected = selected;
	}

	public IChessmanAction getAction() {
		return _action;
	}

	public bool isSelected() {
		return _selected;
	}

	void toggle(GamePlayFlag flag) {
		if(_selected) {
			_selected = false;
			flag.style = GamePlayFlag.Style.Sacrifice;
		} else {
			_selected = true;
			flag.style = GamePlayFlag.Style.SacrificeSelected;
		}
	}
}
