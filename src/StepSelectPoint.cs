/*
 * Step for a selected board point. It reads the point from the GamePlayFlag on its own GameObject
 * and relays enter, leave and quit to the action given by init, so init must run before enter.
 */
using UnityEngine;

public class StepSelectPoint : Step { 

	IChessmanAction _action = null;

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var flag = this.GetComponent<GamePlayFlag>();
		return "StepSelectPoint : " + flag.point;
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

	public Vector3 getPoint() {
		var flag = this.GetComponent<GamePlayFlag>();
		return flag.point;
	}

	public void init(IChessmanAction action) {
		_action = action;
	}

	void OnDestroy() {
		_action = null;
	}
}
