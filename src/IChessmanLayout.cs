/// <summary>
/// Two layout switches for a chessman, one hidden and one hand.
/// </summary>
public interface IChessmanLayout {
	void hiddenLayout();
	void handLayout();
}
