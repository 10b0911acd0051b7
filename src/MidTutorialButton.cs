/*
 * A tutorial menu entry whose label and state depend on how its index compares with the next
 * tutorial due. Earlier entries are cleared and disabled, and so is every entry once the next
 * index is negative. The due entry is enabled and marked new. Later entries are disabled and show
 * no icon.
 */
using UnityEngine;
using Quaritix;

public class MidTutorialButton : LobbyMidButton {
	public UILabel mainLabel;
	public UISprite stateIcon;

	int tutorialIndex;

	public int getTutorialIndex() {
		return tutorialIndex;
	}

	public void setTutorialIndex(int nextTutorialIndex, int index) {
		tutorialIndex = index;
		mainLabel.text = DCLocalization.instance.Get("mission_tutorial_" + tutorialIndex);

		if (nextTutorialIndex < 0) {
			useClearLayout();

		} else if (index < nextTutorialIndex) {
			useClearLayout();

		} else if (index == nextTutorialIndex) {
			useNewLayout();

		} else {
			useNotYetLayout();
		}
	}

	private void useClearLayout() {
		isEnabled = false;
		setStateIcon(stateIcon, StateIconStyle.Clear);
	}

	private void useNewLayout() {
		isEnabled = true;
		setStateIcon(stateIcon, StateIconStyle.New);
	}

	private void useNotYetLayout() {
		isEnabled = false;
		setStateIcon(stateIcon, StateIconStyle.None);
	}
}
