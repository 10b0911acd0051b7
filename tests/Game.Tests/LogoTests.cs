/*
 * Tests the logo scene by driving its UI as a player would: `click` and `type` act on objects
 * found by path through `Device`, `Engine.RunFor` moves time forward, and `GameWorld.waitFor`
 * blocks until an asynchronous outcome appears. The constructor registers the lobby, tutorial and
 * game play scenes so that loading one only appends its name to `routes`, and each test checks
 * where the flow ended by reading that list. A test that needs different server data calls
 * `serverWith`, which edits a copy of the data files and points `GAME_SERVER_URL` at a new
 * `GameServer` on that copy. `Dispose` stops those servers, deletes their folders and disposes the
 * shared world.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The logo scene as the player meets it: its jobs run from the start through the game's own code,
/// against the server's stand-in. The scenes it goes on to are recorded instead of built.
/// </summary>
public class LogoTests : IDisposable
{
	/// <summary>
	/// Path prefix shared by every dialog the scene opens, so the dialog paths below stay readable.
	/// </summary>
	const string Dialogs = "Logo/dialogController/";
	readonly GameWorld world = new GameWorld();
	/// <summary>
	/// Scene names in the order the game asked to load them; a test asserting an exact list also
	/// proves that no scene was loaded twice.
	/// </summary>
	readonly List<string> routes = new List<string>();
	/// <summary>
	/// Servers and temporary folders this test created, owned here so that `Dispose` can stop and
	/// delete them even when an assertion failed partway.
	/// </summary>
	readonly List<GameServer> servers = new List<GameServer>();
	readonly List<string> folders = new List<string>();

	public LogoTests()
	{
		// A fresh device: the dictionary an earlier test left in memory goes too.
		ChessPostman.instance.clearDictionary();
		foreach (string scene in new[] { "lobby", "tutorial 1", "game play" })
		{
			string name = scene;
			// The registered callback replaces building the scene, so a scene change shows up only
			// as an entry in `routes`.
			Engine.RegisterScene(name, () => routes.Add(name));
		}
	}

	public void Dispose()
	{
		// The world is disposed first, then the extra servers are stopped, and only then are the
		// folders they served from deleted.
		world.Dispose();
		foreach (GameServer server in servers) server.Stop();
		foreach (string folder in folders) Directory.Delete(folder, true);
	}

	/// <summary>The logo until its start button shows.</summary>
	static void start()
	{
		Application.LoadLevel("logo");
		// Three and a half seconds is long enough for the fade to finish: the first test also
		// waits 1 s, then 2.5 s more, before the start button is shown.
		Engine.RunFor(3.5f);
	}

	static void click(string path)
	{
		StringWriter output = new StringWriter();
		Device.Execute("click " + path, output);
		// Any output from the click command fails the test at this step, not at some later
		// assertion.
		Assert.Equal("", output.ToString());
	}

	static void type(string path, string text)
	{
		Device.Find(path).GetComponent<UIInput>().value = text;
	}

	static string text(string path)
	{
		return Device.Find(path).GetComponent<UILabel>().text;
	}

	static bool shown(string path)
	{
		// `shown` is true only when `Device.Find` returns an object for the path.
		return Device.Find(path) != null;
	}

	/// <summary>Tap to start, agree to the EULA: the create-or-transfer dialog.</summary>
	static void agreeEula()
	{
		start();
		click("Logo/clickHandler");
		Engine.RunFor(1f);
		click(Dialogs + "largeDialog(Clone)/eulaMenu/agreeEULAButton");
		Engine.RunFor(1f);
	}

	/// <summary>A server of its own on a free port from a copy of the data files, edited first.</summary>
	void serverWith(Action<string> edit)
	{
		// A GUID in "N" format gives each call a folder name of its own, so several servers in one
		// test never share files.
		string folder = Path.Combine(Path.GetTempPath(), "game-logo-" + Guid.NewGuid().ToString("N"));
		// The folder is recorded before anything is copied, so `Dispose` deletes it even if a copy
		// throws.
		folders.Add(folder);
		string data = Path.Combine(AppContext.BaseDirectory, "Data");
		foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps the subfolder layout of the data directory inside the copy.
			string copy = Path.Combine(folder, Path.GetRelativePath(data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// The edit runs before the server is created, so the server only ever reads the edited
		// files.
		edit(folder);
		GameServer server = new GameServer(folder);
		server.Start(freePort());
		servers.Add(server);
		// The URL is set for the whole process; the game's later requests go to this server
		// instead of the world's.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
	}

	static int freePort()
	{
		// Port 0 asks the OS for any free loopback port; the probe is stopped at once so the
		// server can bind to that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static void replace(string file, string from, string to)
	{
		string content = File.ReadAllText(file);
		// Without this check, `Replace` would leave the file unchanged whenever `from` is absent,
		// and the test would then run against unedited data without any sign of it.
		Assert.Contains(from, content);
		File.WriteAllText(file, content.Replace(from, to));
	}

	[Fact]
	public void theLogoShowsTheVersionAndSavedIdThenTheStartButtonAfterItsFade()
	{
		world.logIn();
		Application.LoadLevel("logo");
		Engine.RunFor(1f);
		// The label is the localized template with `{ver}` filled in, so the test does not depend
		// on the template's wording.
		Assert.Equal(DCLocalization.instance.Get("version_info").Replace("{ver}", "1.5.2"), text("Logo/versionInfo"));
		Assert.Contains(PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId()), text("Logo/displayId"));
		Assert.True(shown("Logo/quaritixLogo"));
		Assert.False(shown("Logo/startButton"));
		// This tap comes during the fade, before the start button exists; the 2.5 s that follow
		// bring the total to the same 3.5 s that `start` waits.
		click("Logo/clickHandler");

		Engine.RunFor(2.5f);
		Assert.False(shown("Logo/quaritixLogo"));
		Assert.False(shown("Logo/whiteSprite"));
		Assert.True(shown("Logo/startButton"));
		Assert.False(shown(Dialogs + "connectionDialog"));
		// A tap once the button is shown hides it and opens the connection dialog, which was
		// checked as absent just before.
		click("Logo/clickHandler");
		Assert.False(shown("Logo/startButton"));
		Assert.True(shown(Dialogs + "connectionDialog"));
	}

	[Fact]
	public void aFirstRunAgreesToTheEulaCreatesTheAccountAndNamesThePlayer()
	{
		start();
		click("Logo/clickHandler");
		Engine.RunFor(1f);
		click(Dialogs + "largeDialog(Clone)/eulaMenu/readEULAButton");
		Engine.RunFor(1f);
		// The EULA text opens in another large dialog, addressed with `#2`, while the menu dialog
		// stays open beneath it.
		Assert.Equal(Resources.Load<TextAsset>("EULA/eula zhTW").text, text(Dialogs + "largeDialog(Clone)#2/messageLabel"));
		click(Dialogs + "largeDialog(Clone)#2/button0");
		Engine.RunFor(1f);
		click(Dialogs + "largeDialog(Clone)/eulaMenu/agreeEULAButton");
		Engine.RunFor(1f);
		click(Dialogs + "mediumDialog(Clone)/button0");
		GameWorld.waitFor(() => shown(Dialogs + "mediumDialog(Clone)/userNameInput"));
		// The account already exists once the name input appears, before any name has been
		// accepted.
		Assert.True(Authentication.instance.isAccountExist());

		// A name in brackets is refused with the invalid-name message; after that dialog is
		// closed, the name dialog can be used again.
		type(Dialogs + "mediumDialog(Clone)/userNameInput", "[Alice]");
		click(Dialogs + "mediumDialog(Clone)/button0");
		Assert.Equal(DCLocalization.instance.Get("dialog_msg_invalid_player_name"), text(Dialogs + "smallDialog(Clone)/messageLabel"));
		click(Dialogs + "smallDialog(Clone)/button0");
		Engine.RunFor(1f);
		// The spaces around the name are dropped before it is saved, as the assertion on
		// `playerName` shows.
		type(Dialogs + "mediumDialog(Clone)/userNameInput", " Alice ");
		click(Dialogs + "mediumDialog(Clone)/button0");
		GameWorld.waitFor(() => routes.Count > 0);
		Assert.Equal("Alice", PlayerPostman.instance.playerData.playerName);
	}

	[Fact]
	public void withALoginKeyNeededAWrongKeyIsRefusedAndAskedAgain()
	{
		serverWith(folder => replace(Path.Combine(folder, "settings.json"), "\"needLoginKey\": false", "\"needLoginKey\": true"));
		agreeEula();
		click(Dialogs + "mediumDialog(Clone)/button0");
		// A login key is asked for only because the edited settings require one.
		GameWorld.waitFor(() => shown(Dialogs + "mediumDialog(Clone)/loginKeyInput"));

		// A five-character key gets no server reply: after a second the key input is still there
		// and no error dialog has been checked.
		type(Dialogs + "mediumDialog(Clone)/loginKeyInput", "abc12");
		click(Dialogs + "mediumDialog(Clone)/button0");
		Engine.RunFor(1f);
		Assert.True(shown(Dialogs + "mediumDialog(Clone)/loginKeyInput"));
		type(Dialogs + "mediumDialog(Clone)/loginKeyInput", " abc123");
		// The input itself rewrites what was typed: the leading space is removed and the letters
		// become upper case.
		Assert.Equal("ABC123", Device.Find(Dialogs + "mediumDialog(Clone)/loginKeyInput").GetComponent<UIInput>().value);
		click(Dialogs + "mediumDialog(Clone)/button0");
		GameWorld.waitFor(() => shown(Dialogs + "connectionDialog/button0"));
		// The server refuses this well-formed key; dismissing the error returns to the key input,
		// and no account has been created.
		Assert.Equal(DCLocalization.instance.Get("dialog_msg_invalid_login_key"), text(Dialogs + "connectionDialog/messageLabel"));
		click(Dialogs + "connectionDialog/button0");
		Engine.RunFor(1f);
		Assert.True(shown(Dialogs + "mediumDialog(Clone)/loginKeyInput"));
		Assert.False(Authentication.instance.isAccountExist());
	}

	[Fact]
	public void aLoginFetchesAndDownloadsWhatTheGameKeepsThenGoesToTheLobbyOnce()
	{
		world.createAccount();
		// Kept data files cut short, inside or on the disk, are fetched again.
		DCIo.instance.writePersistentString("d_4", "cut short");
		// These two files are written directly under their `toPrivacy` names, so their contents
		// are not what `DCIo` would normally write.
		foreach (string kept in new[] { "d_5", "d_8" }) File.WriteAllText(Path.Combine(Application.persistentDataPath, DCIo.instance.toPrivacy(kept)), "cut short");
		start();
		click("Logo/clickHandler");
		GameWorld.waitFor(() => routes.Count > 0);
		// Two more seconds after the first route give a second, unwanted scene change time to
		// appear before the exact list is checked.
		Engine.RunFor(2f);
		Assert.Equal(new[] { "lobby" }, routes);
		Assert.NotNull(DownloadPostman.instance.getKeptStringDictionary());
		Assert.NotNull(PlayerPostman.instance.playerData);
		foreach (string kept in new[] { "d_3", "d_4", "d_5", "d_6", "d_7", "d_8" })
		{
			Assert.True(DCIo.instance.readPersistentString(kept) != null, kept);
		}
		foreach (AssetBundleData.BundleInfo file in DownloadPostman.instance.getAssetBundleInfo().dictionary.Values)
		{
			string path = Path.Combine(Application.persistentDataPath, file.filePathName);
			Assert.True(File.Exists(path), file.filePathName);
			// A bundle is kept as it comes; any other file comes packed and is kept unpacked, as the server has it.
			if (!file.isAssetBundle) Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "files", file.fileName)), File.ReadAllText(path));
		}
	}

	[Fact]
	public void theDownloadIsDoneOnceAfterItsLastFileIsWrittenAndWithNoFiles()
	{
		AssetBundleData info = null;
		// The first pass uses the server's real file list; the second pass uses an empty one.
		DownloadPostman.instance.checkAssetBundleInfo(i => info = i, GameWorld.fail);
		GameWorld.waitFor(() => info != null);
		AssetBundleData none = new AssetBundleData();
		none.dictionary = new Dictionary<string, AssetBundleData.BundleInfo>();
		foreach (AssetBundleData list in new[] { info, none })
		{
			List<bool> done = new List<bool>();
			DCBase runner = new GameObject("download").AddComponent<DCBase>();
			runner.StartCoroutine(DownloadPostman.instance.downloadAssetBundle(runner, list, progress => {
				// Each `everythingOK` report records whether every listed file is already on disk.
				// Expecting exactly `[true]` therefore means one report, made after the last
				// write; for the empty list, `All` is true with nothing to check.
				if (progress.everythingOK) done.Add(list.dictionary.Values.All(file => File.Exists(Path.Combine(Application.persistentDataPath, file.filePathName))));
			}, error => Assert.Fail("download " + error)));
			GameWorld.waitFor(() => done.Count > 0);
			// One more second gives a second report time to arrive before `done` is compared.
			Engine.RunFor(1f);
			Assert.Equal(new[] { true }, done);
		}
	}

	[Fact]
	public void aNewTutorialGoesToItsScene()
	{
		// The literal includes the newline and the indentation of `player.json`, so it matches
		// only if that formatting is kept; `replace` fails the test if it does not match.
		serverWith(folder => replace(Path.Combine(folder, "player.json"), "\"tutorial\": [\n      true,", "\"tutorial\": [\n      false,"));
		world.createAccount();
		start();
		click("Logo/clickHandler");
		GameWorld.waitFor(() => routes.Count > 0);
		Assert.Equal(new[] { "tutorial 1" }, routes);
	}

	[Fact]
	public void anUnfinishedBattleIsResumedWithoutItsChests()
	{
		world.createAccount();
		BattlefieldData battle = new BattlefieldData();
		battle.status = BattlefieldData.BattleStatus.Ongoing;
		battle.dungeonData = new DungeonData();
		// One chest is stored with the ongoing battle, so the resume has a chest to remove.
		battle.dungeonData.dropChest = new DungeonData.ChestData[] { new DungeonData.ChestData() };
		DCIo.instance.writePersistentData<BattlefieldData>("d_2", battle);
		start();
		click("Logo/clickHandler");
		GameWorld.waitFor(() => routes.Count > 0);
		Assert.Equal(new[] { "game play" }, routes);
		// After the resume, the stored battle no longer has its chest array.
		Assert.Null(DCIo.instance.readPersistentData<BattlefieldData>("d_2").dungeonData.dropChest);
	}

	[Fact]
	public void aDownloadFailingItsHashShowsAConnectionErrorWithRetry()
	{
		world.logIn();
		AssetBundleData list = JsonData<AssetBundleData>.convertFromJson(DCIo.instance.readPersistentString("d_7"));
		foreach (AssetBundleData.BundleInfo file in list.dictionary.Values)
		{
			// Each file is deleted so it must be downloaded again, and its expected hash is set to
			// a value no download can match.
			File.Delete(Path.Combine(Application.persistentDataPath, file.filePathName));
			file.compressHash = "not the file's hash";
		}
		DCIo.instance.writePersistentString("d_7", list.toJson());
		start();
		click("Logo/clickHandler");
		GameWorld.waitFor(() => shown(Dialogs + "connectionDialog/button0"));
		// Replacing the error code with null gives the plain connection error message; the button
		// offers a retry, and no scene is loaded.
		Assert.Equal(ClientErrorCode.replaceErrorCode(DCLocalization.instance.Get("msg_connection_error"), null), text(Dialogs + "connectionDialog/messageLabel"));
		Assert.Equal(DCLocalization.instance.Get("dialog_btn_retry"), text(Dialogs + "connectionDialog/button0/buttonLabel"));
		Assert.Empty(routes);
	}

	[Fact]
	public void anAccountMovesByDisplayIdAndCodeAfterAWrongCodeFails()
	{
		world.logIn();
		string displayId = PlayerPostman.instance.getDisplayId().ToString();
		MessageBoxData box = null;
		MessagePostman.instance.getMessageData(b => box = b, GameWorld.fail);
		GameWorld.waitFor(() => box != null);
		// The first message in the box is later entered as the transfer code.
		string code = box.messages[0].message;
		// Only the local account is forgotten, so the logo flow starts like a new device while the
		// player still exists on the server.
		Authentication.instance.reset();

		agreeEula();
		click(Dialogs + "mediumDialog(Clone)/button1");
		Engine.RunFor(1f);
		type(Dialogs + "largeDialog(Clone)#2/transferMenu/displayIdInput", displayId);
		type(Dialogs + "largeDialog(Clone)#2/transferMenu/transferCodeInput", "WRONG");
		click(Dialogs + "largeDialog(Clone)#2/button0");
		GameWorld.waitFor(() => shown(Dialogs + "connectionDialog/button0"));
		// Only the part before `{error_code_format}` is compared, because the shown message
		// continues with the failure's code.
		Assert.StartsWith(DCLocalization.instance.Get("msg_transfer_fail").Replace("{error_code_format}", ""), text(Dialogs + "connectionDialog/messageLabel"));
		click(Dialogs + "connectionDialog/button0");
		Engine.RunFor(1f);

		type(Dialogs + "largeDialog(Clone)#2/transferMenu/transferCodeInput", code);
		click(Dialogs + "largeDialog(Clone)#2/button0");
		GameWorld.waitFor(() => routes.Count > 0);
		Assert.Equal(displayId, PlayerPostman.instance.getDisplayId().ToString());
	}

	[Fact]
	public void theMaintenanceButtonsRemoveWhatTheyName()
	{
		world.logIn();
		string data = Application.persistentDataPath;
		// These folders give the remove button something to delete.
		Directory.CreateDirectory(Path.Combine(data, "a"));
		Directory.CreateDirectory(Path.Combine(data, "u"));
		Application.LoadLevel("logo");
		// One frame brings up the scene's buttons without starting the fade sequence.
		Engine.Frame();

		click("Logo/removeAssetBundleButton");
		Assert.Null(DCIo.instance.readPersistentString("d_7"));
		Assert.False(Directory.Exists(Path.Combine(data, "a")) || Directory.Exists(Path.Combine(data, "u")));
		// Removing asset bundles leaves the other kept data, such as `d_4`, in place.
		Assert.NotNull(DCIo.instance.readPersistentString("d_4"));

		click("Logo/clearDataButton");
		foreach (string kept in new[] { "d_3", "d_4", "d_5", "d_8" })
		{
			Assert.Null(DCIo.instance.readPersistentString(kept));
		}
		// Clearing data keeps the account; only the reset below removes it.
		Assert.True(Authentication.instance.isAccountExist());

		click("Logo/resetButton");
		Engine.RunFor(1f);
		// The reset asks for confirmation first; the account and the saved display id are gone
		// only after this click.
		click(Dialogs + "mediumDialog(Clone)/button0");
		Engine.RunFor(1f);
		Assert.False(Authentication.instance.isAccountExist());
		Assert.False(PlayerPrefs.HasKey(DCIo.instance.toPrivacy("display id")));
		Assert.Equal("1.5.2", PlayerPrefs.GetString("previous version"));
	}

	[Fact]
	public void aServerThatIsDownShowsTheConnectionErrorAndItsRetryGoesOn()
	{
		world.createAccount();
		// A freshly probed port has nothing listening on it, so the first connection attempt
		// fails.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + freePort() + "/");
		start();
		click("Logo/clickHandler");
		GameWorld.waitFor(() => shown(Dialogs + "connectionDialog/button0"));
		Assert.Equal(ClientErrorCode.replaceErrorCode(DCLocalization.instance.Get("msg_connection_error"), null), text(Dialogs + "connectionDialog/messageLabel"));

		// The URL is pointed back at the world's server before retry is pressed, so the retry
		// itself succeeds and reaches the lobby.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", world.server.BaseUrl);
		click(Dialogs + "connectionDialog/button0");
		GameWorld.waitFor(() => routes.Count > 0);
		Assert.Equal(new[] { "lobby" }, routes);
	}
}
