/// <summary>
/// Marks a component that acts when the battle phase starts; it registers for ChessmanComponent.Type.BattleStart.
/// </summary>
public interface IBattleStart
{
}
