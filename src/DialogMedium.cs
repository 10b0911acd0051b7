/// <summary>
/// A titled message with buttons, and the parts some uses add: a "don't show again" toggle and
/// the input fields for the login key, the player name and a friend's id.
/// </summary>
public class DialogMedium : Dialog {
	public UIToggle descToggle;
	public UILabel descToggleLabel;
	public UIInput loginKeyInput;
	public UIInput userNameInput;
	public UIInput friendIDInput;
}
