/// <summary>
/// The board's size in cells: columns along x, rows along y.
/// </summary>
public class BattlefieldConst
{
	public const int ROW_SIZE = 5;
	public const int COLUMN_SIZE = 5;
}
