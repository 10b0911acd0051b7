/*
 * Contract for a chessman action: icon, SP cost, skill type and playability, Step enter, leave and
 * quit hooks, and coroutine confirmation among valid points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IChessmanAction
{
	string iconSpriteName();
	int actionSP();
	SkillIcon.SkillType skillType();
	bool canPlay();
	
	void onEnterStep(Step sender);
	void onLeaveStep(Step nextStep);
	void onQuitStep();
	
	IEnumerator onConfirmPoint(Vector3 placeOn);
	List<Vector3> getValidPoints();
	
	bool isUltimate();

	string getDungeonSkillTitle();
}
