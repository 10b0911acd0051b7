/// <summary>
/// Marks a component that acts after a unit enters the battlefield; it registers for ChessmanComponent.Type.DidEnterBattlefield.
/// </summary>
public interface IDidEnterBattlefield
{
}
