/*
 * Implementation contract a component plugs in to report and run its action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IComponentImplement {
	/// <summary>
	/// Receives the owning chessman, its action and string-keyed parameters.
	/// </summary>
	void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param);
	string getIconSpriteName();
	int getActionSP();
	SkillIcon.SkillType getActionType();
	bool canDoAction();
	List<Vector3> getValidPoints();
	string descriptionForCannotPlayDialog();
	IEnumerator onConfirmPoint(Vector3 placeOn);
	List<Vector3> getActionArea(Vector3 fromPoint);
}
