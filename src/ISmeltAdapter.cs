/*
 * Smelt page adapter: readiness, back button, material verification and a success callback.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISmeltAdapter {
	void pageReady();
	void onClickBackButton();
	bool verifyMaterial(List<BoxData.ChessData> materials);
	void smeltOK();
}
