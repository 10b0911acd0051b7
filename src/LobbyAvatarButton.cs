/*
 * A lobby middle button that shows a chessman avatar with a subject label, a state icon and extra
 * labels for news entries. Given piece data, the avatar shows that piece with a long-press detail
 * handler; given null, it shows a fallback icon and no handler.
 */
using UnityEngine;

public class LobbyAvatarButton : LobbyMidButton {
	public DisplayChessman displayChessman;
	public UILabel subjectLabel;
	public UISprite stateIcon;

	// For news event
	public UILabel rankLabel;
	public UILabel dateLabel;
	public UILabel commentLabel;

	private void Start() {
		displayChessman.resize88();
	}

	public void useDisplayChessman(ChessmanData chessmanData, BoxData.ChessData chessData) {
		if (chessmanData != null) {
			displayChessman.useData(chessmanData, chessData);
			displayChessman.handLayout();
			displayChessman.GetComponent<DCUIEventHandler>().setHandler(new UEHLongPressShowDetail());
		} else {
			displayChessman.useQuaritixIcon();
			displayChessman.GetComponent<DCUIEventHandler>().setHandler(null);
		}
	}

	public void setStateIcon(StateIconStyle style) {
		setStateIcon(stateIcon, style);
	}
}
