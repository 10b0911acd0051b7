/// <summary>
/// Takes the old max HP and returns an updated float value.
/// </summary>
public interface IModifyMaxHp
{
	float updateMaxHp(float oldMaxHp);
}
