using UnityEngine;

/// <summary>
/// The game's start: it does what the engine's scenes did, building each scene's objects from the
/// game's own classes (src/Start), then runs the frame loop on the stand-in device
/// (stubs/UnityEngine/Device.cs lists the commands the player types).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		register();
		string scene = args.Length > 0 ? args[0] : "logo";
		TestingScene.testName = args.Length > 1 ? args[1] : null;
		Device.Run(scene, System.Console.In, System.Console.Out, TestingScene.running);
	}

	/// <summary>
	/// Registers every scene the game loads and every prefab it loads by path.
	/// </summary>
	public static void register()
	{
		Prefabs.register();
		Engine.RegisterScene("game play", GamePlayScene.build);
		Engine.RegisterScene("logo", LogoScene.build);
		Engine.RegisterScene("testing", TestingScene.build);
		Engine.RegisterScene("strategy testing", TestingScene.buildStrategy);
		Engine.RegisterScene("lobby", LobbyScene.build);
	}
}
