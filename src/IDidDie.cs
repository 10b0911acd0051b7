/// <summary>
/// Marks a component that acts after a unit dies; it registers for ChessmanComponent.Type.DidDie.
/// </summary>
public interface IDidDie
{
}
