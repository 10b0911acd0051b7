/// <summary>
/// Single boolean query reporting whether the implementer is elite.
/// </summary>
public interface IIsElite {
	bool isElite();
}
