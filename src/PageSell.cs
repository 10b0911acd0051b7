using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Picks box pieces to sell: a tap selects a piece or drops it again, up to Constants.MaxSellNumber
/// at once. A piece in a team or a favourite can't be picked.
/// </summary>
public class PageSell : LobbyPage {
	List<BoxData.ChessData> selectedList = new List<BoxData.ChessData>();

	public override string getPageName() {
		return "sell";
	}

	public override bool canChangeToNews() {
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Chesspieces;
	}

	public override bool isTabEnabled() {
		return true;
	}

	public override bool isTabHidden() {
		return false;
	}

	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		yield break;
	}

	public void toggleChessman(BoxData.ChessData chessData, ChessmanData chessmanData) {
		LobbyManager lm = LobbyManager.instance;
		if (selectedList.Contains(chessData)) {
			lm.playCancelSound();
			selectedList.Remove(chessData);
		} else if (chessData.favorite || selectedList.Count >= Constants.MaxSellNumber
			|| BoxData.isChesspieceInTeam(PlayerPostman.instance.playerData._box, chessData._id)) {
			lm.playAlertSound();
		} else {
			lm.playConfirmSound();
			selectedList.Add(chessData);
		}
	}
}
