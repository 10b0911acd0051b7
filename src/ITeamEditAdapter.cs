/*
 * Team edit page adapter: readiness, back, clear, team verification and save confirmation.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ITeamEditAdapter {
	void pageReady();
	void onClickBackButton();
	void onClickClearButton();
	bool verifyTeam(List<string> teamMembers);
	void saveOK();
}
