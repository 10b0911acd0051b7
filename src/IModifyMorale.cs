/// <summary>
/// Returns a modified keep score computed from an original score and a score.
/// </summary>
public interface IModifyMorale
{
	float modifyKeepScore(float originalScore, float score);
}
