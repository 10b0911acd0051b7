/// <summary>
/// Marks a component that acts after a unit goes to the graveyard; it registers for ChessmanComponent.Type.DidEnterGraveyard.
/// </summary>
public interface IDidEnterGraveyard
{
}
