/// <summary>
/// Supplies dungeon data that holds one strategy entry named FooStrategy and sets no other field.
/// </summary>
public class FooDungeonDataPostman : DungeonDataPostman {

	public FooDungeonDataPostman() {

	}

	public override DungeonData getDungeonData() {
		var data = new DungeonData();

		data.dungeonStrategy = new DungeonData.StrategyData[1];
		data.dungeonStrategy[0] = new DungeonData.StrategyData();
		data.dungeonStrategy[0].name = "FooStrategy";

		return data;
	}
}
