using System.Collections.Generic;

/// <summary>
/// Tutorial step 2 on the team edit page: the new leader's team gets its members. The team can't
/// be cleared meanwhile, and is saved only with a member in it.
/// </summary>
public class DCTutorial3 : DCTutorialStep, ITeamEditAdapter {

	public void pageReady() {
		showGuide("tutorial_3_team_edit");
	}

	public void onClickBackButton() {
		backToMenu();
	}

	public void onClickClearButton() {
		LobbyManager.instance.playAlertSound();
	}

	public bool verifyTeam(List<string> teamMembers) {
		if (teamMembers.Count > 0) {
			return true;
		}
		showGuide("tutorial_3_need_member");
		return false;
	}

	public void saveOK() {
		finish(2);
	}
}
