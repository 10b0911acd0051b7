using System.Collections.Generic;

/// <summary>
/// Tutorial step 4 on the smelt page: the piece with chess id "15" goes into the smelt, as the
/// tutorial menu counts the step done once no such piece is left in the box.
/// </summary>
public class DCTutorial5 : DCTutorialStep, ISmeltAdapter {

	public void pageReady() {
		showGuide("tutorial_5_smelt");
	}

	public void onClickBackButton() {
		backToMenu();
	}

	public bool verifyMaterial(List<BoxData.ChessData> materials) {
		for (int i = 0; i < materials.Count; i++) {
			if (materials[i] != null && materials[i].chessId == "15") {
				return true;
			}
		}
		showGuide("tutorial_5_need_material");
		return false;
	}

	public void smeltOK() {
		finish(4);
	}
}
