/// <summary>
/// Marks a poison condition; Detoxify finds poisons through it.
/// </summary>
public interface IPoison
{
}
