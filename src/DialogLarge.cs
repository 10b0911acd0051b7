using UnityEngine;

/// <summary>
/// A large dialog: a portrait, a title, a message and buttons, with one of its menus shown for
/// some uses (the EULA, account transfer, the battle menu, a row of cards, a radio group).
/// </summary>
public class DialogLarge : Dialog {
	public DisplayChessman portraitChessman;

	public GameObject eulaMenu;
	public DCButton readEULAButton;
	public DCButton agreeEULAButton;
	public DCButton disagreeEULAButton;

	public GameObject transferMenu;
	public UIInput displayIdInput;
	public UIInput transferCodeInput;

	public GameObject battleMenu;
	public UIToggle speedUpToggle;
	public UIToggle passWarningToggle;
	public DCButton continueBattleButton;
	public DCButton retreatButton;

	public GameObject cardRow;
	public DCButton viewBattlefieldButton;

	public GameObject radioGroup;
	public UIToggle[] radioToggles;

	/// <summary>
	/// Hides every menu but the one given; null hides them all.
	/// </summary>
	public void showMenu(GameObject menu) {
		GameObject[] menus = { eulaMenu, transferMenu, battleMenu, cardRow, radioGroup };
		for (int i = 0; i < menus.Length; ++i) {
			NGUITools.SetActiveSelf(menus[i], menus[i] == menu);
		}
	}
}
