using System;

/// <summary>
/// Tutorial step 3 on the poke page: the first poke is free, and the piece it finds is kept.
/// </summary>
public class DCTutorial4 : DCTutorialStep, IPokeAdapter {
	string pokedChessId;

	public void pageReady() {
		showGuide("tutorial_4_poke");
	}

	public void onClickBackButton() {
		backToMenu();
	}

	public void requestPoke(Action<PokeResultData> onSuccess, APIPostman.OnFail onFail) {
		TutorialPostman.instance.requestTryPoke(delegate(string chessId) {
			pokedChessId = chessId;
			onSuccess(new PokeResultData());
		}, onFail);
	}

	public void handlePokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, null, lm.dialogController.hideConnectionDialog);
	}

	/// <summary>
	/// The server's "0" is no piece, given as null.
	/// </summary>
	public ChessmanData getLastPokedChessmanData() {
		if (pokedChessId == null || pokedChessId == "0") {
			return null;
		}
		return ResourceLoader.instance.getChessmanData(pokedChessId);
	}

	public void didPoke() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		TutorialPostman.instance.requestKeepPoke(delegate(PlayerData playerData) {
			lm.dialogController.hideConnectionDialogThen(delegate() {
				finish(3);
			});
		}, handleKeepPokeError);
	}

	void handleKeepPokeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, didPoke, lm.dialogController.hideConnectionDialog);
	}
}
