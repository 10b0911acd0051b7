/*
 * Input handler for a skill icon that is also a DCScriptBase. The first press caches a
 * StepSkillIcon found or added on the object, and init stores the action and skill type that a
 * later click checks.
 */
using UnityEngine;

/// <summary>
/// Skill icon in the dialog: only Proactive skills start a step; other types play the alert
/// sound.
/// </summary>
public class UEHSkillDialogIcon : DCScriptBase, IUIEventHandler {

	protected IChessmanAction _action;

	protected SkillIcon.SkillType _skillType;

	protected StepSkillIcon _step;

	public virtual void onClick(GameObject o) {
		var gm = GamePlayManager.instance;
		// A Proactive click needs the step cached by an earlier press, and the step receives the
		// stored action before it begins.
		if(_skillType == SkillIcon.SkillType.Proactive) {
			_step.init(_action);
			gm.stepController.beginStep(_step);
		} else {
			gm.playAlertSound();
		}
	}

	public void onPress(GameObject o, bool isDown) {
		if(isDown && _step == null) {
			_step = o.GetComponent<StepSkillIcon>();
			if( _step == null ) {
				_step = o.AddComponent<StepSkillIcon>();
			}
		}
	}

	public void onLongPress(GameObject o) {}

	public void onSelect(GameObject o, bool selected) {}

	public void onDrag(GameObject o, Vector2 delta) {}

	public void onDrop(GameObject o, GameObject drop) {}

	public void willRemove(GameObject o) {}

	public void init(Chessman actionOwner, IChessmanAction action, SkillIcon.SkillType skillType) {
		_action = action;
		_skillType = skillType;
	}

	~UEHSkillDialogIcon() {
		_action = null;
	}

	public IChessmanAction getAction() {
		return _action;
	}

	public SkillIcon.SkillType getSkillType() {
		return _skillType;
	}
}
