/// <summary>
/// modfiy combat count
/// </summary>
public interface IModifyCombatTarget
{
    /// <summary>
    /// Returns an int that changes the combat target count.
    /// </summary>
    int wouldBeTarget();
}
