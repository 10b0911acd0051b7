using System.Collections;

/// <summary>
/// A page of the lobby. LobbyManager finds it among its pages by getPageName, and on a switch runs
/// the old page's leave, deactivates it, activates the new page, sets the bottom tabs from its
/// tabName, isTabEnabled and isTabHidden, then runs its enter. checkNews offers the news only while
/// the current page says canChangeToNews.
/// </summary>
public abstract class LobbyPage : DCBase {

	public abstract string getPageName();

	public abstract bool canChangeToNews();

	public abstract bool isTabEnabled();

	public abstract bool isTabHidden();

	public abstract LobbyBottomFrame.TabNames tabName();

	public abstract IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param);

	/// <summary>
	/// A page with nothing to undo on leaving ends at once.
	/// </summary>
	public virtual IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		yield break;
	}
}
