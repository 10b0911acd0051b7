/// <summary>
/// Holds a player record together with mission data in one object.
/// </summary>
public class PlayerAndMissionData
{
	public PlayerData player;
	public PlayerMissionData missionData;
}
