/*
 * Tests the client's network classes by calling them directly and waiting on their callbacks,
 * against the server that `GameWorld` runs. `step` turns a call that takes a success callback and
 * a failure callback into a blocking wait, and any failure goes to `GameWorld.fail`. The tests
 * cover account creation and token requests, box favourites, smelting and its coin costs, and how
 * a refused request reports its error code.
 */
using System;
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

	/// <summary>
	/// The success callback sets `done`; `waitFor` blocks until it is set.
	/// </summary>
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
		// Settings from the server are available straight after the account is created.
		Assert.Equal(300f, auth.getServerSetting().staminaRecoverSeconds);

		ConnectionData<Dictionary<string, string>> token = world.requestToken();

		Assert.Equal(ServerConnection.ErrorCode.OK, token.errorCode);
		// The token from the explicit request is the one `Authentication` now holds.
		Assert.Equal(token.result["token"], auth.token);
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
		// After the update, the stored favourites are no longer marked as changed.
		Assert.False(DCIo.instance.readPersistentData<BoxFavorData>(Constants.BoxFavorData).isChanged);

		PlayerData smelted = null;
		// Pieces at indexes 1 to 5 are smelted; five pieces at 5 coins each take 25 of the 1000
		// coins, leaving 975.
		BoxPostman.instance.smeltChesspiece(new List<BoxData.ChessData>(box.vChesspieces).GetRange(1, 5), p => smelted = p, GameWorld.fail);
		GameWorld.waitFor(() => smelted != null);
		Assert.Equal(14, smelted._box.vChesspieces.Length);
		Assert.Equal(1000 - 5 * 5, smelted.coin);

		List<BoxData.ChessData> recipe = new List<BoxData.ChessData> {
			BoxData.findChesspiecesByChessId(smelted._box, "6")[0], BoxData.findChesspiecesByChessId(smelted._box, "74")[0] };
		smelted = null;
		BoxPostman.instance.requestSpecialSmelt("184", recipe, p => smelted = p, GameWorld.fail);
		GameWorld.waitFor(() => smelted != null);
		BoxData.ChessData[] pieces = smelted._box.vChesspieces;
		Assert.Equal("184", pieces[pieces.Length - 1].chessId);
		// The special smelt costs 200 more: 1000 - 25 - 200 = 775, and its product is the last
		// piece in the box.
		Assert.Equal(1000 - 25 - 200, smelted.coin);
	}

	[Fact]
	public void RefusedRequestReachesOnFailWithItsCode()
	{
		world.logIn();
		BoxFavorData favor = new BoxFavorData();
		// The display id of a different player, which the server refuses.
		favor.displayId = PlayerPostman.instance.getDisplayId() + 1;
		ServerConnection.ErrorCode errorCode = ServerConnection.ErrorCode.OK;
		string code = null;

		BoxPostman.instance.updateBoxFavor(favor, () => Assert.Fail("accepted"), (e, c, m) => { errorCode = e; code = c; });
		GameWorld.waitFor(() => code != null);

		Assert.Equal(ServerConnection.ErrorCode.Unknown, errorCode);
		// `MatchErrorCode` compares the number 40203 with the string code that the failure
		// callback received.
		Assert.True(ServerConnection.MatchErrorCode(40203, code));
	}
}
