using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A world for one test: the server's stand-in on a free loopback port, a fresh data folder, the
/// engine reset with the start's scenes and prefabs registered. logIn makes a new account and
/// fetches what the game keeps on disk, through the game's own postmen, as the logo scene does.
/// </summary>
public class GameWorld : IDisposable
{
	public readonly GameServer server = new GameServer();
	public readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public GameWorld()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server.Start(port);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		Engine.Reset();
		forgetSingletons();
		Program.register();
		Authentication.instance.reset();
	}

	/// <summary>The game's singletons start afresh, as in a new process: no cache of another test's server.</summary>
	static void forgetSingletons()
	{
		foreach (Type type in typeof(Program).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (field.FieldType == type && !field.IsInitOnly && !type.IsGenericTypeDefinition) field.SetValue(null, null);
	}

	public void Dispose()
	{
		Engine.Reset();
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	/// <summary>Runs frames until done holds; replies come over real HTTP, so real time bounds the wait.</summary>
	public static void waitFor(Func<bool> done, int seconds = 30)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
		Assert.True(done(), "not so in time; the screen:\n" + Device.Screenshot());
	}

	public static void fail(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		Assert.Fail("refused: " + errorCode + " " + code + " " + errorMessage);
	}

	public ConnectionData<Dictionary<string, string>> requestToken()
	{
		Hashtable result = new Hashtable();
		Authentication.instance.requestToken(result);
		waitFor(() => result["response"] != null);
		return (ConnectionData<Dictionary<string, string>>)result["response"];
	}

	/// <summary>A new account: settings, no account, create, token.</summary>
	public void createAccount()
	{
		Authentication auth = Authentication.instance;
		bool done = false;
		auth.requestServerSetting(settings => done = true, fail);
		waitFor(() => done);
		Assert.Equal(ServerConnection.ErrorCode.NoAccount, requestToken().errorCode);
		done = false;
		auth.createAccount("Player", "", () => done = true, fail);
		waitFor(() => done);
	}

	/// <summary>A new account and everything the game keeps: player, pieces, enchantments, strings, smelt guide, asset bundles.</summary>
	public void logIn()
	{
		createAccount();
		Assert.Equal(ServerConnection.ErrorCode.OK, requestToken().errorCode);
		step(PlayerPostman.instance.getPlayerFullData);
		step(ChessPostman.instance.checkChessmanDictionaryVersion);
		step(DownloadPostman.instance.checkEnchantmentVersion);
		step(DownloadPostman.instance.checkStringDictionaryVersion);
		step(DownloadPostman.instance.checkSmeltVersion);
		AssetBundleData info = null;
		DownloadPostman.instance.checkAssetBundleInfo(i => info = i, fail);
		waitFor(() => info != null);
		DCBase runner = new GameObject("download").AddComponent<DCBase>();
		bool downloaded = false;
		runner.StartCoroutine(DownloadPostman.instance.downloadAssetBundle(runner, info,
			progress => downloaded |= progress.everythingOK, error => Assert.Fail("download " + error)));
		waitFor(() => downloaded);
		UnityEngine.Object.Destroy(runner.gameObject);
	}

	static void step(Action<Action, APIPostman.OnFail> call)
	{
		bool done = false;
		call(() => done = true, fail);
		waitFor(() => done);
	}
}
