using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The client's network classes against the server's stand-in, started on a free loopback port,
/// with a fresh data folder for each test.
/// </summary>
public class NetworkTests : IDisposable
{
	readonly GameServer server = new GameServer();
	readonly string folder = Path.Combine(Path.GetTempPath(), "game-net-" + Guid.NewGuid().ToString("N"));

	public NetworkTests()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server.Start(port);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		Engine.Reset();
		Authentication.instance.reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	/// <summary>Runs frames until done holds; the replies come over real HTTP, so real time bounds the wait.</summary>
	static void waitFor(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Frame();
			Thread.Sleep(1);
		}
		Assert.True(done(), "no reply in time");
	}

	static void fail(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		Assert.Fail("refused: " + errorCode + " " + code + " " + errorMessage);
	}

	ConnectionData<Dictionary<string, string>> requestToken()
	{
		Hashtable result = new Hashtable();
		Authentication.instance.requestToken(result);
		waitFor(() => result["response"] != null);
		return (ConnectionData<Dictionary<string, string>>)result["response"];
	}

	/// <summary>A new account as the logo scene makes it: settings, no account, create, token.</summary>
	void logIn()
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

	[Fact]
	public void NewAccountLogsInAndKeepsItsAccountForTheNextLaunch()
	{
		logIn();
		Authentication auth = Authentication.instance;
		Assert.True(auth.isAccountExist());
		Assert.True(File.Exists(Path.Combine(folder, DCIo.instance.toPrivacy(Constants.Keyfile))));
		Assert.Equal(300f, auth.getServerSetting().staminaRecoverSeconds);

		ConnectionData<Dictionary<string, string>> token = requestToken();

		Assert.Equal(ServerConnection.ErrorCode.OK, token.errorCode);
		Assert.Equal(token.result["token"], auth.token);
	}

	[Fact]
	public void RefusedRequestReachesOnFailWithItsCode()
	{
		logIn();
		string code = null;
		ServerConnection.ErrorCode errorCode = ServerConnection.ErrorCode.OK;
		Hashtable parameters = new Hashtable();
		parameters.Add("string giftCode", "NOSUCHCODE");

		APIPostman.instance.send<RewardData>("key/checkGiftCode", parameters, response => Assert.Fail("accepted"), (e, c, m) => { errorCode = e; code = c; });
		waitFor(() => code != null);

		Assert.Equal(ServerConnection.ErrorCode.Unknown, errorCode);
		Assert.True(ServerConnection.MatchErrorCode(130101, code));
	}
}
