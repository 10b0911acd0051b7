using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The client's network classes, each through its own code, against the server's stand-in.
/// </summary>
public class NetworkTests : IDisposable
{
	readonly GameWorld world = new GameWorld();

	public void Dispose()
	{
		world.Dispose();
	}

	static void step(Action<Action, APIPostman.OnFail> call)
	{
		bool done = false;
		call(() => done = true, GameWorld.fail);
		GameWorld.waitFor(() => done);
	}

	[Fact]
	public void NewAccountLogsInAndKeepsItsAccountForTheNextLaunch()
	{
		world.createAccount();
		Authentication auth = Authentication.instance;
		Assert.True(auth.isAccountExist());
		Assert.True(File.Exists(Path.Combine(world.folder, DCIo.instance.toPrivacy(Constants.Keyfile))));
		Assert.Equal(300f, auth.getServerSetting().staminaRecoverSeconds);

		ConnectionData<Dictionary<string, string>> token = world.requestToken();

		Assert.Equal(ServerConnection.ErrorCode.OK, token.errorCode);
		Assert.Equal(token.result["token"], auth.token);
	}

	[Fact]
	public void PlayerDataAndChessmanDictionaryComeAfterLogin()
	{
		world.createAccount();
		step((ok, fail) => PlayerPostman.instance.setPlayerName("Alice", ok, fail));
		step(PlayerPostman.instance.getPlayerFullData);
		step(ChessPostman.instance.checkChessmanDictionaryVersion);

		PlayerData player = PlayerPostman.instance.playerData;
		Assert.Equal("Alice", player.playerName);
		Assert.Equal("hero_1_cyanogen", player._box.vChesspieces[0].chessId);
		Assert.NotEmpty(MissionPostman.instance.getPlayerMissionData().mission);
		ChessmanVersionData kept = DCIo.instance.readPersistentData<ChessmanVersionData>(Constants.ChessmanVersionData);
		Assert.Equal("MoveToBattlefield", kept.dictionary["0"].components[0].name);
		Assert.Equal("AttackNearOne", ResourceLoader.instance.getChessmanData("0").components[1].name);
	}

	[Fact]
	public void DownloadsDecryptAndLandOnDisk()
	{
		world.createAccount();
		DownloadPostman downloads = DownloadPostman.instance;
		step(downloads.checkEnchantmentVersion);
		step(downloads.checkStringDictionaryVersion);
		step(downloads.checkSmeltVersion);
		AssetBundleData bundles = null;
		downloads.checkAssetBundleInfo(info => bundles = info, GameWorld.fail);
		GameWorld.waitFor(() => bundles != null);
		bool finished = false;
		IEnumerator download()
		{
			yield return downloads.downloadAssetBundle(ServerConnection.instance, bundles, progress => { }, error => Assert.Fail("download failed: " + error));
			finished = true;
		}
		ServerConnection.instance.StartCoroutine(download());
		GameWorld.waitFor(() => finished);

		Assert.True(downloads.getEnchantmentData().ContainsKey("test_altar"));
		Assert.Equal("OK", DCLocalization.instance.Get("dialog_btn_ok"));
		Assert.NotNull(DCIo.instance.readPersistentString(Constants.StringData));
		Assert.Equal("184", downloads.getSmeltVersionData().result[0].targetId);
		Assert.Equal("placeholder asset bundle\n", File.ReadAllText(Path.Combine(world.folder, "c", "chessman atlas 0")));
		Assert.Equal("placeholder file\n", File.ReadAllText(Path.Combine(world.folder, "placeholder")));
	}

	[Fact]
	public void BoxKeepsFavouritesAndSmeltsIntoTheLastPiece()
	{
		world.logIn();
		BoxData box = PlayerPostman.instance.playerData._box;
		BoxFavorData favor = new BoxFavorData();
		favor.displayId = PlayerPostman.instance.getDisplayId();
		favor.addChesspiece(box.vChesspieces[1]._id);

		step((ok, fail) => BoxPostman.instance.updateBoxFavor(favor, ok, fail));
		Assert.False(DCIo.instance.readPersistentData<BoxFavorData>(Constants.BoxFavorData).isChanged);

		PlayerData smelted = null;
		BoxPostman.instance.smeltChesspiece(new List<BoxData.ChessData>(box.vChesspieces).GetRange(1, 5), p => smelted = p, GameWorld.fail);
		GameWorld.waitFor(() => smelted != null);
		Assert.Equal(13, smelted._box.vChesspieces.Length);
		Assert.Equal(1000 - 5 * 5, smelted.coin);

		List<BoxData.ChessData> recipe = new List<BoxData.ChessData> {
			BoxData.findChesspiecesByChessId(smelted._box, "6")[0], BoxData.findChesspiecesByChessId(smelted._box, "74")[0] };
		smelted = null;
		BoxPostman.instance.requestSpecialSmelt("184", recipe, p => smelted = p, GameWorld.fail);
		GameWorld.waitFor(() => smelted != null);
		BoxData.ChessData[] pieces = smelted._box.vChesspieces;
		Assert.Equal("184", pieces[pieces.Length - 1].chessId);
		Assert.Equal(1000 - 25 - 200, smelted.coin);
	}

	[Fact]
	public void WonMissionIsPassedAndRewarded()
	{
		world.logIn();
		string battleId = null;
		DungeonData dungeon = null;
		MissionPostman.instance.requestPlayMission("mission", "1", "1_1", (id, data) => { battleId = id; dungeon = data; }, GameWorld.fail);
		GameWorld.waitFor(() => battleId != null);
		Assert.Equal(new[] { "hero_1_cyanogen" }, dungeon.heroLeaderList);

		BattlefieldData battle = new BattlefieldData { battleId = battleId, dungeonData = dungeon, status = BattlefieldData.BattleStatus.Win };
		Dictionary<string, RewardData> reward = null;
		MissionPostman.instance.verifyBattleResult(battle, r => reward = r, GameWorld.fail);
		GameWorld.waitFor(() => reward != null);

		Assert.Equal(100, reward["mission"].coin);
		Assert.Equal(1100, PlayerPostman.instance.playerData.coin);
		Assert.Equal(new[] { "1_1" }, PlayerPostman.instance.playerData._achievement.mission[0].passed);
	}

	[Fact]
	public void RefusedRequestReachesOnFailWithItsCode()
	{
		world.logIn();
		BoxFavorData favor = new BoxFavorData();
		favor.displayId = PlayerPostman.instance.getDisplayId() + 1;
		ServerConnection.ErrorCode errorCode = ServerConnection.ErrorCode.OK;
		string code = null;

		BoxPostman.instance.updateBoxFavor(favor, () => Assert.Fail("accepted"), (e, c, m) => { errorCode = e; code = c; });
		GameWorld.waitFor(() => code != null);

		Assert.Equal(ServerConnection.ErrorCode.Unknown, errorCode);
		Assert.True(ServerConnection.MatchErrorCode(40203, code));
	}
}
