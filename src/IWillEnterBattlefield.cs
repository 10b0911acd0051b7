/// <summary>
/// Marks a component that acts before a unit enters the battlefield; it registers for ChessmanComponent.Type.WillEnterBattlefield.
/// </summary>
public interface IWillEnterBattlefield
{
}
