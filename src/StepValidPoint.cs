/*
 * Step for a valid board point, built like the select-point step. The point comes from the
 * GamePlayFlag on the same GameObject, and enter, leave and quit are relayed to the action passed
 * to init beforehand.
 */
using UnityEngine;

public class StepValidPoint : Step { 

	IChessmanAction _action = null;

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var flag = this.GetComponent<GamePlayFlag>();
		return "StepValidPoint : " + flag.point;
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
