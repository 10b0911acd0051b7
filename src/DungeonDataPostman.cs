/// <summary>
/// Abstract base on DCBase for components that hand out a DungeonData.
/// </summary>
public abstract class DungeonDataPostman : DCBase {
	public abstract DungeonData getDungeonData ();
}
