/// <summary>
/// Marks a component that acts before a unit dies; it registers for ChessmanComponent.Type.WillDie.
/// </summary>
public interface IWillDie
{
}
