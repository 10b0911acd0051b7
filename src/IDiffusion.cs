/// <summary>
/// Supplies a diffusion power and adjusts an old power per target.
/// </summary>
public interface IDiffusion
{
	float getDiffusionPower();
	float updateDiffusionPower(Chessman target, float oldPower);
}
