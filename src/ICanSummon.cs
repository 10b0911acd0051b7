
/// <summary>
/// Checks summoning on terrain, either by existing chessman or by chessman data and camp.
/// </summary>
public interface ICanSummon
{
	bool canSummonOnTerrain(Chessman target);
	bool canSummonOnTerrain(ChessmanData data, DCPlayer.Camp camp);
}
