/// <summary>
/// Answers whether an action can run, plus text for a cannot-play dialog.
/// </summary>
public interface ICanDoAction
{
	bool canDoAction();
    string descriptionForCannotPlayDialog();
}
