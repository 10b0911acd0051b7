/// <summary>
/// Marks a component that acts at the start of a side's stage; it registers for ChessmanComponent.Type.StageStart.
/// </summary>
public interface IStageStart
{
}
