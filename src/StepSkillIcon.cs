/// <summary>
/// Step for a skill icon. On enter it plays the confirm sound, and it relays enter, leave and quit
/// to the action set by init; its name shows the icon's sprite name.
/// </summary>
public class StepSkillIcon : Step
{
	IChessmanAction _action = null;

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var skillIcon = this.GetComponent<SkillIcon>();
		return "SkillIcon : " + skillIcon.spIcon.spriteName;
	}

	public override void enter() {
		GamePlayManager.instance.playConfirmSound();
		_action.onEnterStep(this);
	}

	public override void leave(Step nextStep) { 
		_action.onLeaveStep(nextStep);
	}

	public override void quit() { 
		_action.onQuitStep();
	}

	public void init(IChessmanAction action) {
		_action = action;
	}
}
