/// <summary>
/// Marks a component that acts after an item is used; it registers for ChessmanComponent.Type.DidActivateItem.
/// </summary>
public interface IDidActivateItem
{
}
