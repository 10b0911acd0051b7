/// <summary>
/// Marks a component that acts when the battle phase ends; it registers for ChessmanComponent.Type.BattleEnd.
/// </summary>
public interface IBattleEnd
{
}
