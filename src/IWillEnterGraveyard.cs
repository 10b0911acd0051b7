/// <summary>
/// Marks a component that acts before a unit goes to the graveyard; it registers for ChessmanComponent.Type.WillEnterGraveyard.
/// </summary>
public interface IWillEnterGraveyard
{
}
