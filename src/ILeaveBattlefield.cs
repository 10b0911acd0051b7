/// <summary>
/// Marks a component that acts when a unit leaves the battlefield; it registers for ChessmanComponent.Type.LeaveBattlefield.
/// </summary>
public interface ILeaveBattlefield
{
}
