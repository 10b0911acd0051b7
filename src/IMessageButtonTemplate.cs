/// <summary>
/// Message button data: localized subject, avatar chessman data, and a dialog to show.
/// </summary>
public interface IMessageButtonTemplate
{
	string getSubject(DCLocalization l10n);
	ChessmanData getAvatarData();
	void showDialog();
}
