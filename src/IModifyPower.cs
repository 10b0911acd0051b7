/// <summary>
/// Takes the old power and returns an updated float power value.
/// </summary>
public interface IModifyPower
{
	float updatePower(float oldPower);
}
