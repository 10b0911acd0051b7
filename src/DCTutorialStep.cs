using System.Collections.Generic;
using UnityEngine;

using Quaritix;

/// <summary>
/// A tutorial step played on a lobby page through the page's adapter. It lives on the step's
/// prefab until the step ends: finish leaves the step's index in "finished tutorial" for the
/// tutorial menu to report, backToMenu leaves nothing; both go back to the tutorial menu and remove
/// the prefab.
/// </summary>
public class DCTutorialStep : DCBase {

	protected void showGuide(string messageKey) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		List<ButtonInfo> buttons = new List<ButtonInfo>() { lm.dialogController.okThenCloseButton() };
		DialogLarge dialog = lm.dialogController.showLargeDialog(null, l10n.Get("tutorial_guide"), l10n.Get(messageKey), buttons);
		dialog.portraitChessman.useTutorialGuide();
	}

	protected void finish(int tutorialIndex) {
		leave(tutorialIndex.ToString());
	}

	protected void backToMenu() {
		leave(null);
	}

	void leave(string finishedTutorial) {
		DataCenter.DefaultCenter().setData("finished tutorial", finishedTutorial);
		LobbyManager lm = LobbyManager.instance;
		lm.changePage(lm.getPage("tutorial menu"));
		Destroy(gameObject);
	}
}
