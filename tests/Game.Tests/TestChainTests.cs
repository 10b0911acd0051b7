using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own test chains, run from the start as `dotnet run --project src -- testing` runs
/// them, on the data of a login: every listed script that exists reports PASS, and the scripts in
/// no list, and the one that passes on some draws only, pass alone.
/// </summary>
public class TestChainTests : IDisposable
{
	readonly GameWorld world = new GameWorld();
	readonly List<string> log = new List<string>();

	public TestChainTests()
	{
		world.logIn();
		Application.logMessageReceived += onLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= onLog;
		TestingScene.testName = null;
		world.Dispose();
	}

	void onLog(string condition, string stackTrace, LogType type)
	{
		log.Add(condition);
	}

	/// <summary>Builds the scene, leaves the named scripts out of its list, and runs it until its chain has ended.</summary>
	void run(string scene, string testName, params string[] leftOut)
	{
		TestingScene.testName = testName;
		Engine.LoadScene(scene);
		TestingChain testing = TestingScene.chain as TestingChain;
		if (testing != null) testing.testNameList = testing.testNameList.Except(leftOut).ToArray();
		Engine.Frame();
		Assert.True(Engine.RunUntil(() => !TestingScene.running(), 36000f), "the chain did not end");
	}

	void assertAllPassed(string scene, Func<MonoBehaviour, string[]> list)
	{
		// TestSuperCharm's "charm a charm" passes on some draws only, and DCUtility seeds the draws
		// from the clock as the chain goes: it runs alone, on the engine's fixed seed, below.
		run(scene, null, "TestSuperCharm");
		string[] names = list(TestingScene.chain).Where(name => Type.GetType(name + ", Game") != null).ToArray();
		Assert.NotEmpty(names);
		Assert.Empty(names.Where(name => !log.Contains(name + " PASS")));
	}

	[Fact]
	public void EveryListedScriptOfTheTestingChainPasses()
	{
		assertAllPassed("testing", chain => ((TestingChain)chain).testNameList);
	}

	[Fact]
	public void EveryListedScriptOfTheStrategyChainPasses()
	{
		assertAllPassed("strategy testing", chain => ((StrategyTestingChain)chain).testNameList);
	}

	[Fact]
	public void EachScriptInNoListAndTheDrawnOnePassesAlone()
	{
		foreach (string name in new[] { "TestBombing", "TestConnection", "TestDialog", "TestDungeonUltKeelung", "TestFireball", "TestUnitCountCondition", "TestSuperCharm" })
		{
			UnityEngine.Random.seed = 0;
			run("testing", name);
			Assert.Contains(name + " : 0 error(s)", log);
		}
	}
}
