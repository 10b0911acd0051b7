/// <summary>
/// Holds a player record together with reward data in one object.
/// </summary>
public class PlayerAndRewardData
{
	public PlayerData player;
	public RewardData reward;
}
