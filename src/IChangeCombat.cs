/// <summary>
/// Marks a condition that changes how a unit fights (Condition.Category.ChangeCombat).
/// </summary>
public interface IChangeCombat
{
}
