using UnityEngine;

/// <summary>
/// Part of the start: the "testing" and "strategy testing" scenes, the battle scene with the
/// game's test chain on an object of its own ("TestingChain"). With a test name the chain runs
/// that script alone (Single), else its whole list (All).
/// </summary>
public static class TestingScene
{
	/// <summary>
	/// The script to run alone, from the command line; none runs the list.
	/// </summary>
	public static string testName;

	/// <summary>
	/// The chain of the scene last built, running while its coroutines are.
	/// </summary>
	public static MonoBehaviour chain;

	public static void build()
	{
		testData(GamePlayScene.buildBattle());
		GameObject go = SceneKit.child(null, "TestingChain");
		go.AddComponent<TestingPrefabs>().dialogControllerPrefab = Prefabs.dialogController();
		TestingChain testing = go.AddComponent<TestingChain>();
		if (!string.IsNullOrEmpty(testName))
		{
			testing.testMode = TestingChain.TestMode.Single;
			testing.currentTestName = testName;
		}
		chain = testing;
	}

	public static void buildStrategy()
	{
		testData(GamePlayScene.buildBattle());
		StrategyTestingChain testing = SceneKit.child(null, "TestingChain").AddComponent<StrategyTestingChain>();
		if (!string.IsNullOrEmpty(testName))
		{
			testing.testMode = StrategyTestingChain.TestMode.Single;
			testing.currentTestName = testName;
		}
		chain = testing;
	}

	/// <summary>
	/// The battle of a test scene starts from the test supplier of dungeon data: an empty board,
	/// no castles, no cards and both camps at the default hp, which the scripts set up themselves.
	/// </summary>
	static void testData(GamePlayManager gm)
	{
		Object.Destroy(gm.dungeonDataPostman);
		gm.dungeonDataPostman = gm.gameObject.AddComponent<FooDungeonDataPostman>();
	}

	/// <summary>
	/// Whether the chain is still running its scripts.
	/// </summary>
	public static bool running()
	{
		return chain != null && Engine.Busy(chain);
	}
}
