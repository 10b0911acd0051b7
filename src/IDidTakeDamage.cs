/// <summary>
/// Marks a component that acts after a unit takes damage; it registers for ChessmanComponent.Type.DidTakeDamage.
/// </summary>
public interface IDidTakeDamage
{
}
