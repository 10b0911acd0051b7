/// <summary>
/// Marks a component that acts when a leader skill is used; it registers for ChessmanComponent.Type.OnLeaderSkill.
/// </summary>
public interface IOnLeaderSkill
{
}
