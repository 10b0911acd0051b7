/*
 * Drives the lobby scene as a player would. Each test logs in a new player through GameWorld,
 * loads the lobby and taps pages, rows and dialog buttons found by hierarchy path. It then checks
 * the labels on screen, the dialogs stacked in the lobby's DCDialogController, and the player data
 * that PlayerPostman holds or the server returns. The lobby opens with the news, so most tests go
 * through enterLobby and closeNews first, and top then names whichever dialog is uppermost for the
 * next tap. Some flows continue into the game-play scene, or switch GAME_DATA_PATH to act as a
 * second player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby scene from the start, after a login against the server's stand-in: the player taps
/// its objects by path, as on the device, and reads what shows.
/// </summary>
public class LobbyTests : IDisposable
{
	const string Pages = "Lobby/pages/";
	const string Dialogs = "Lobby/dialogController/";
	/// <summary>
	/// Results such as "Your stamina was recharged." show in the connection dialog, which its first
	/// button closes.
	/// </summary>
	const string Connection = Dialogs + "connectionDialog/";

	readonly GameWorld world = new GameWorld();
	readonly StringWriter output = new StringWriter();

	public void Dispose()
	{
		world.Dispose();
	}

	#region the player's hands and eyes

	void tap(string path)
	{
		// Unlike the battle tests' tap, a missing object fails with its path only, without a
		// screenshot.
		Assert.True(Device.Find(path) != null, "nothing at " + path);
		Device.Execute("click " + path, output);
	}

	static void until(Func<bool> done)
	{
		// Every wait here passes 10 as the limit to GameWorld.waitFor.
		GameWorld.waitFor(done, 10);
	}

	/// <summary>Runs the game until the screen shows the text, as a label's or a sprite's.</summary>
	static void untilShown(string text)
	{
		// The text may appear anywhere in the screenshot. Callers pass titles wrapped in quotes,
		// which match only where the screenshot has the title in quotes.
		until(() => Device.Screenshot().Contains(text));
	}

	/// <summary>Runs the game until the dialog on top shows the text.</summary>
	static void untilTop(string text)
	{
		// Only the last dialog in the controller's list counts, and only labels active in the
		// hierarchy, so hidden text or a dialog underneath never ends the wait. The text may be
		// any part of a label. The LobbyManager check comes first because the scene may not have
		// loaded yet.
		until(() => LobbyManager.instance != null && dialogs.dialogs.Count > 0 && dialogs.dialogs.Last().dialog.GetComponentsInChildren<UILabel>()
			.Any(label => label.gameObject.activeInHierarchy && label.text.Contains(text)));
	}

	static string text(string path)
	{
		GameObject go = Device.Find(path);
		// Null when nothing is at the path, which lets asserts check that a label or row is gone.
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static DCDialogController dialogs
	{
		get { return LobbyManager.instance.dialogController; }
	}

	/// <summary>The path of the dialog on top, "#n" counting the earlier ones of its kind still fading.</summary>
	static string top
	{
		get
		{
			// Needs an open dialog, since Last throws on an empty list. n counts active siblings
			// of the same name up to the top one, so the second of two active dialogs of one name
			// ends in "#2/". The trailing slash lets callers append a child name.
			Transform t = dialogs.dialogs.Last().dialog.transform;
			int n = 0;
			foreach (Transform sibling in t.parent)
			{
				if (sibling.gameObject.activeSelf && sibling.name == t.name) n++;
				if (sibling == t) break;
			}
			return Dialogs + t.name + (n > 1 ? "#" + n : "") + "/";
		}
	}

	static string pathOf(Transform t)
	{
		// Adds no "#n" for siblings of the same name, unlike BattleTests' pathOf.
		return t.parent == null ? t.name : pathOf(t.parent) + "/" + t.name;
	}

	static PlayerData player
	{
		get { return PlayerPostman.instance.playerData; }
	}

	#endregion

	#region the way in

	/// <summary>A new player, past the tutorial menu's steps, on a device that showed the puzzle tip.</summary>
	void logIn()
	{
		world.logIn();
		// Set to 1 so the puzzle tip counts as already shown on this device.
		PlayerPrefs.SetInt("has shown puzzle tip", 1);
		// Tutorial steps 2, 3 and 4 are finished on the server in order, each waited for before
		// the next starts.
		for (int i = 2; i < 5; i++)
		{
			bool done = false;
			TutorialPostman.instance.finishTutorial(i, reward => done = true, GameWorld.fail);
			until(() => done);
		}
	}

	/// <summary>A new player past the tutorial, in the lobby, where the news shows first.</summary>
	void enterLobby(Action beforeLobby = null)
	{
		logIn();
		// Runs after login but before the lobby loads, so the lobby starts from whatever it
		// changed on the server.
		if (beforeLobby != null) beforeLobby();
		Application.LoadLevel("lobby");
		// The wait ends once the news, which the lobby shows first, is on top.
		untilTop("Welcome to the game.");
	}

	/// <summary>Closes the news and the unread messages' dialog it leads to: the messages page follows.</summary>
	void closeNews()
	{
		// The news's first button leads to the unread messages' dialog, whose first button opens
		// the messages page. One more second of engine time passes before returning.
		tap(top + "button0");
		untilTop("unread messages");
		tap(top + "button0");
		until(() => LobbyManager.instance.getCurrentPage() is PageMessages && dialogs.dialogs.Count == 0);
		Engine.RunFor(1);
	}

	void step(Action<Action, APIPostman.OnFail> call)
	{
		bool done = false;
		// Wraps a postman call that takes a success and a failure callback, and waits until
		// success; a failure goes to GameWorld.fail.
		call(() => done = true, GameWorld.fail);
		until(() => done);
	}

	/// <summary>Spends stamina on the server, as a mission played elsewhere would.</summary>
	void playMissionElsewhere()
	{
		bool done = false;
		MissionPostman.instance.requestPlayMission("mission", "1", "1_1", (battleId, dungeon) => done = true, GameWorld.fail);
		until(() => done);
		// Reloads the full player data so the local player holds the stamina the server spent.
		step(PlayerPostman.instance.getPlayerFullData);
	}

	#endregion

	[Fact]
	public void TheShellShowsThePlayerChangesPagesByTabAndBackAndOffersTheNewsOnANewDay()
	{
		enterLobby();
		// Only the news is open at first. The top frame shows the new player's name, 1,300 coins
		// with a thousands separator, 45 gems and full stamina of 20.
		Assert.Single(dialogs.dialogs);
		Assert.Equal("Player", text("Lobby/topFrame/playerNameLabel"));
		Assert.Equal("1,300", text("Lobby/topFrame/coinLabel"));
		Assert.Equal("45", text("Lobby/topFrame/gemLabel"));
		Assert.Equal("20/20", text("Lobby/topFrame/staminaLabel"));
		Assert.False(Device.Find("Lobby/bottomFrame/dungeon").GetComponent<Collider>().enabled);

		closeNews();
		// After the news the friends tab shows selected. The dungeon tab leads to Missions, row 1
		// to its sub missions, and the title bar's button back to Missions.
		Assert.Equal("tab friends selected", Device.Find("Lobby/bottomFrame/friends/sprite").GetComponent<UISprite>().spriteName);
		tap("Lobby/bottomFrame/dungeon");
		untilShown("\"First steps\"");
		Assert.Equal("Missions", text("Lobby/topFrame/titleBar/label"));
		tap(Pages + "missions/list/rows/row1");
		untilShown("\"The first dungeon\"");
		tap("Lobby/topFrame/titleBar/button");
		until(() => LobbyManager.instance.getCurrentPage() is PageMissions);

		// With 10 stamina last spent 450 seconds before the server's now, the label must read
		// 11/20 after a little over a second of engine time, and the clock to the next point must
		// start with "02:".
		player.lastStamina = 10;
		player.lastPlayTime = Authentication.instance.getNow().AddSeconds(-450);
		Engine.RunFor(1.1f);
		Assert.Equal("11/20", text("Lobby/topFrame/staminaLabel"));
		Assert.StartsWith("02:", text("Lobby/topFrame/staminaClockLabel"));

		// Moving the news expiry back a day brings the new-day notice. Closing it shows the news
		// again, and a second later the news is the only dialog.
		NewsPostman.instance.newsData.expired = DateTime.UtcNow.AddDays(-1);
		untilTop("A new day has begun.");
		tap(top + "button0");
		untilTop("Welcome to the game.");
		Engine.RunFor(1);
		Assert.Single(dialogs.dialogs);
	}

	[Fact]
	public void TheNewsLeadsToTheMessagesWhereOneIsReadAndDeleted()
	{
		enterLobby();
		Assert.Contains("Welcome to the game.", text(top + "messageLabel"));
		closeNews();
		// The new player's one message is the transfer code, marked unread by its state icon.
		// Opening it shows an eight-character upper-case hex code and removes the icon.
		Assert.Equal("Transfer code", text(Pages + "messages/list/rows/row0/subjectLabel"));
		Assert.NotNull(Device.Find(Pages + "messages/list/rows/row0/stateIcon"));

		tap(Pages + "messages/list/rows/row0");
		until(() => dialogs.dialogs.Count == 1 && text(top + "titleLabel") == "Transfer code");
		Assert.Matches("^[0-9A-F]{8}$", text(top + "messageLabel"));
		Assert.Null(Device.Find(Pages + "messages/list/rows/row0/stateIcon"));

		// The opened message's first button deletes it: its row goes and the player's message box
		// is empty.
		tap(top + "button0");
		until(() => Device.Find(Pages + "messages/list/rows/row0") == null && !dialogs.isShowingAnyDialog());
		Assert.Empty(player._messageBox.messages);
	}

	[Fact]
	public void AMissionRefusesTooLowARankPaysStaminaPlaysItsDungeonAndItsVerifiedWinGivesRewards()
	{
		world.createAccount();
		// Authentication is reset after createAccount, so the login in enterLobby starts afresh.
		Authentication.instance.reset();
		enterLobby();
		closeNews();
		tap("Lobby/bottomFrame/dungeon");
		untilShown("\"Deeper halls\"");
		// Row 0 needs rank 5, which a new player lacks, so it is refused with a dialog. Row 1
		// costs 2 stamina and opens its sub missions, whose first row lists companions under
		// Stranger.
		tap(Pages + "missions/list/rows/row0");
		untilTop("You need rank 5.");
		tap(top + "button0");
		tap(Pages + "missions/list/rows/row1");
		untilShown("\"Stamina 2\"");
		tap(Pages + "sub missions/list/rows/row0");
		untilShown("\"Stranger\"");
		// The first back from the companions stays on the sub missions page but hides the Stranger
		// list. The second back returns to Missions, and the mission is then entered again.
		tap("Lobby/topFrame/titleBar/button");
		Engine.RunFor(1);
		Assert.True(LobbyManager.instance.getCurrentPage() is PageSubMissions && !Device.Screenshot().Contains("\"Stranger\""));
		untilShown("\"Stamina 2\"");
		tap("Lobby/topFrame/titleBar/button");
		until(() => LobbyManager.instance.getCurrentPage() is PageMissions);
		tap(Pages + "missions/list/rows/row1");
		untilShown("\"Stamina 2\"");
		tap(Pages + "sub missions/list/rows/row0");
		untilShown("\"Stranger\"");
		// Choosing the first companion starts the battle. d_2 holds mission_1_1 with 200 camp hp
		// for the dungeon, and stamina has gone from 20 to 18.
		tap(Pages + "sub missions/companions/rows/row0");

		until(() => Device.Find("Game/ui/dialogController/largeDialog(Clone)/button0") != null);
		BattlefieldData saved = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		Assert.Equal("mission_1_1", saved.missionName);
		Assert.Equal(200, saved.dungeonData.dungeonMaxCampHp);
		Assert.Equal(18, Mathf.FloorToInt(player.lastStamina));
		tap("Game/ui/dialogController/largeDialog(Clone)/button0");
		until(() => Device.Find("Game/ui/dialogController/mediumDialog(Clone)/button0") != null);
		tap("Game/ui/dialogController/mediumDialog(Clone)/button0");
		Engine.RunFor(1);
		// Marking both chests got and emptying the dungeon's camp wins the battle. The result
		// dialog's first button goes back to the lobby.
		GamePlayManager.instance.dungeonData.dropChest[0].got = true;
		GamePlayManager.instance.dungeonData.specialChest[0].got = true;
		GamePlayManager.instance.dungeon.campHp = 0;
		GamePlayManager.instance.checkCampHp();
		until(() => Device.Find("Game/ui/dialogController/mediumDialog(Clone)/button0") != null);
		tap("Game/ui/dialogController/mediumDialog(Clone)/button0");

		untilTop("Victory");
		// The verified win pays 100 coins, taking 1,300 to 1,400. It also clears d_2 and records
		// 1_1 as passed.
		Assert.Equal("You got 10 EXP, 100 coins and 0 gems.", text(top + "messageLabel"));
		Assert.Null(DCIo.instance.readPersistentData<BattlefieldData>("d_2"));
		Assert.Equal("1,400", text("Lobby/topFrame/coinLabel"));
		Assert.Equal(new[] { "1_1" }, player._achievement.mission[0].passed);
		tap(top + "button0");
		untilTop("Chest");
		// The chests' pieces 12 and 148 show in the chest dialog and are added after the 18 pieces
		// the box already had, hence the Skip(18).
		Assert.Equal(new[] { "12", "148" }, dialogs.dialogs.Last().dialog.GetComponentsInChildren<DisplayChessman>().Select(c => c.getChessmanData().id));
		Assert.Equal(new[] { "12", "148" }, player._box.vChesspieces.Skip(18).Select(p => p.chessId));
		tap(top + "button0");
		// The "Not now" dialog's first button sends an invitation, reported in the connection
		// dialog. Closing that leaves the missions page with no dialog.
		untilTop("Not now");
		tap(top + "button0");
		untilShown("The invitation was sent.");
		tap(Connection + "button0");
		until(() => LobbyManager.instance.getCurrentPage() is PageMissions && !dialogs.isShowingAnyDialog());
	}

	[Fact]
	public void TheSwitchStepsThroughTheKindsToAPuzzleThatStartsWithoutACompanionOrARedraw()
	{
		enterLobby();
		closeNews();
		tap("Lobby/bottomFrame/dungeon");
		untilShown("\"First steps\"");
		// The switch steps from Missions to Special missions, Training and Puzzles. Training shows
		// its notice, closed before the next step, and at Puzzles the switch offers Missions
		// again.
		foreach (string title in new[] { "Special missions", "Training", "Puzzles" })
		{
			tap(Pages + "missions/nextMissionButton");
			until(() => text("Lobby/topFrame/titleBar/label") == title);
			Engine.RunFor(1);
			if (title == "Training")
			{
				untilTop("Practise without spending rewards.");
				tap(top + "button0");
			}
		}
		Assert.Equal("Missions", text(Pages + "missions/nextMissionLabel"));
		tap(Pages + "missions/list/rows/row0");
		untilShown("\"The first puzzle\"");
		tap(Pages + "sub missions/list/rows/row0");

		const string Large = "Game/ui/dialogController/largeDialog(Clone)/";
		// The puzzle opens with one large dialog and no second button, so no redraw is offered.
		// d_2 marks it a puzzle with no stranger companion.
		until(() => Device.Find(Large + "button0") != null);
		Assert.Equal("Solve the puzzle with this hand. No redraw.", Device.Find(Large + "messageLabel").GetComponent<UILabel>().text);
		Assert.Null(Device.Find(Large + "button1"));
		BattlefieldData saved = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		Assert.Equal(MissionPostman.MissionType.puzzle, saved.missionType);
		Assert.Null(saved.stranger);
	}

	[Fact]
	public void ABattleVerifiedBeforeIsDroppedWithoutRewards()
	{
		logIn();
		BattlefieldData battle = new BattlefieldData();
		// A battle started on the server and verified as a win is left in d_2 after its
		// verification.
		MissionPostman.instance.requestPlayMission("mission", "1", "1_1", (id, dungeon) => {
			battle.battleId = id;
			battle.dungeonData = dungeon;
		}, GameWorld.fail);
		until(() => battle.battleId != null);
		battle.status = BattlefieldData.BattleStatus.Win;
		bool verified = false;
		MissionPostman.instance.verifyBattleResult(battle, rewards => verified = true, GameWorld.fail);
		until(() => verified);
		DCIo.instance.writePersistentData("d_2", battle);
		int coin = player.coin;

		// Finding it verified already, the lobby drops d_2 without a dialog, and the coins stay as
		// they were.
		Application.LoadLevel("lobby");
		until(() => LobbyManager.instance != null && LobbyManager.instance.getCurrentPage() is PageMissions);
		Engine.RunFor(1);
		Assert.False(dialogs.isShowingAnyDialog());
		Assert.Null(DCIo.instance.readPersistentData<BattlefieldData>("d_2"));
		Assert.Equal(coin, player.coin);
	}

	[Fact]
	public void TheBoxSortsFavoursAPieceAndShowsADetailOnALongPress()
	{
		enterLobby();
		closeNews();
		tap("Lobby/bottomFrame/chesspieces");
		untilShown("\"Special smelt\"");
		tap(Pages + "mid chesspiece/list/rows/row0");
		// The box page shows "18/50", 18 pieces in a box of 50.
		untilShown("\"18/50\"");

		// The sort dialog's first radio choice, newest first, is stored under "sort box".
		// RarityDesc is only the fallback readSorting returns when nothing is stored.
		tap(Pages + "box/sortButton");
		untilTop("Newest");
		tap(top + "radioGroup/0");
		tap(top + "button0");
		until(() => !dialogs.isShowingAnyDialog());
		Assert.Equal(FilterData.ChessSorting.CreateTimeDesc, FilterData.readSorting("sort box", FilterData.ChessSorting.RarityDesc));

		DisplayChessman first = Device.Find(Pages + "box/list/rows/row0/piece0").GetComponent<DisplayChessman>();
		// Tapping a piece offers Favourite as its second button. That sets the flag on the piece
		// and saves its id in d_6.
		tap(Pages + "box/list/rows/row0/piece0");
		untilTop("Favourite");
		tap(top + "button1");
		until(() => !dialogs.isShowingAnyDialog());
		Assert.True(first.getChessData().favorite);
		Assert.Contains(first.getChessData()._id, DCIo.instance.readPersistentData<BoxFavorData>("d_6").favorChesspieces);

		DisplayChessman second = Device.Find(Pages + "box/list/rows/row0/piece1").GetComponent<DisplayChessman>();
		// A press opens the detail panel, whose name label is the localized name of the pressed
		// piece.
		Device.Execute("press " + Pages + "box/list/rows/row0/piece1", output);
		until(() => LobbyManager.instance.detailPanel.isOpen());
		Assert.Equal(DCLocalization.instance.Get(second.getChessmanData().name), text("Lobby/detailPanel/nameLabel"));
		tap("Lobby/detailPanel/backButtonSprite");
		until(() => !LobbyManager.instance.detailPanel.gameObject.activeSelf);

		// Once the box page is left, d_6 reads back with isChanged false.
		tap("Lobby/topFrame/titleBar/button");
		until(() => LobbyManager.instance.getCurrentPage() is PageMidChesspiece);
		Assert.False(DCIo.instance.readPersistentData<BoxFavorData>("d_6").isChanged);
	}

	[Fact]
	public void SpecialSmeltTakesARecipesMaterialsSmeltTakesFiveFreePiecesAndAMissingMaterialIsRefused()
	{
		enterLobby();
		closeNews();
		tap("Lobby/bottomFrame/chesspieces");
		untilShown("\"Special smelt\"");
		// Row 2 is special smelt. Its first recipe takes the pieces with chess ids 6 and 74 and
		// makes a Champion, so 18 pieces become 17.
		tap(Pages + "mid chesspiece/list/rows/row2");
		until(() => Device.Find(Pages + "special smelt/list/rows/row0/piece0") != null);
		tap(Pages + "special smelt/list/rows/row0/piece0");
		untilTop("Smelt these pieces?");
		tap(top + "button0");
		until(() => LobbyManager.instance.detailPanel.isOpen());
		Assert.Equal("Champion", text("Lobby/detailPanel/nameLabel"));
		Assert.DoesNotContain(player._box.vChesspieces, p => p.chessId == "6" || p.chessId == "74");
		Assert.Equal(17, player._box.vChesspieces.Length);
		tap("Lobby/detailPanel/backButtonSprite");
		tap("Lobby/topFrame/titleBar/button");
		until(() => LobbyManager.instance.getCurrentPage() is PageMidChesspiece);

		// Row 1 is smelt. Of the pieces listed, one is in a team and six are free.
		tap(Pages + "mid chesspiece/list/rows/row1");
		until(() => Device.Find(Pages + "smelt/list/rows/row0/piece0") != null);
		List<string> free = new List<string>();
		string inTeam = null;
		foreach (DisplayChessman piece in Device.Find(Pages + "smelt/list/rows").GetComponentsInChildren<DisplayChessman>())
		{
			if (piece.getChessData() == null || !piece.gameObject.activeInHierarchy) continue;
			if (BoxData.isChesspieceInTeam(player._box, piece.getChessData()._id)) inTeam = pathOf(piece.transform);
			else free.Add(pathOf(piece.transform));
		}
		Assert.Equal(6, free.Count);
		// Picking a piece that is in a team leaves the smelt button disabled. Five free pieces
		// cost 80.
		tap(inTeam);
		Assert.False(Device.Find(Pages + "smelt/smeltButton").GetComponent<UIButton>().isEnabled);
		foreach (string piece in free.Take(5)) tap(piece);
		Assert.Equal("80", text(Pages + "smelt/costLabel"));
		tap(Pages + "smelt/smeltButton");
		untilTop("Cost: 80 coins");
		tap(top + "button0");
		until(() => LobbyManager.instance.detailPanel.isOpen());
		// Five pieces become one, taking the box from 17 to 13. Coins end at 1,020: 1,300 less 80
		// here and 200 taken by the special smelt.
		Assert.Equal(13, player._box.vChesspieces.Length);
		Assert.Equal(1020, player.coin);
		tap("Lobby/detailPanel/backButtonSprite");
		tap("Lobby/topFrame/titleBar/button");
		until(() => LobbyManager.instance.getCurrentPage() is PageMidChesspiece);

		// The recipe's materials are gone now, so it is refused with a dialog, with no connection
		// message and no charge.
		tap(Pages + "mid chesspiece/list/rows/row2");
		until(() => Device.Find(Pages + "special smelt/list/rows/row0/piece0") != null);
		tap(Pages + "special smelt/list/rows/row0/piece0");
		untilTop("Materials are missing.");
		tap(top + "button0");
		Engine.RunFor(1);
		Assert.False(dialogs.isShowingAnyDialog() && Device.Find(Connection + "messageLabel") != null);
		Assert.Equal(1020, player.coin);
	}

	[Fact]
	public void TheGemMenuRechargesAddsStaminaExtendsTheBoxAndFriendsAndTheUnpaidStoreGivesNoGem()
	{
		// Spending 2 stamina elsewhere before the lobby loads leaves 18, so the free recharge
		// brings it back to 20.
		enterLobby(playMissionElsewhere);
		closeNews();
		tap("Lobby/bottomFrame/gem");
		// The gem page opens with a notice about something once a day. Row 1 is the free recharge;
		// after it is used, the row reads "Available in" and a second use is refused.
		untilTop("once a day");
		tap(top + "button0");
		tap(Pages + "mid gem/list/rows/row1");
		untilTop("Recharge your stamina?");
		tap(top + "button0");
		untilShown("Your stamina was recharged.");
		tap(Connection + "button0");
		Engine.RunFor(1);
		Assert.Equal("20/20", text("Lobby/topFrame/staminaLabel"));
		Assert.StartsWith("Available in", text(Pages + "mid gem/list/rows/row1/commentLabel"));
		tap(Pages + "mid gem/list/rows/row1");
		untilTop("The free recharge was used today.");
		tap(top + "button0");

		// After another 2 is spent, adding 10 stamina for 5 gems goes past the cap: 18 + 10 shows
		// 28/20, and gems drop from 45 to 40.
		playMissionElsewhere();
		Engine.RunFor(1.1f);
		tap(Pages + "mid gem/list/rows/row2");
		untilTop("Add 10 stamina for 5 gems?");
		tap(top + "button0");
		untilShown("Your stamina was recharged.");
		tap(Connection + "button0");
		Engine.RunFor(1.1f);
		Assert.Equal("28/20", text("Lobby/topFrame/staminaLabel"));
		Assert.Equal(40, player.gem);

		// Extending the box gives 60 spaces and the friend list 25. Resetting the cooldown with no
		// companion cooling down only reports that. Together these leave 30 gems.
		tap(Pages + "mid gem/list/rows/row4");
		untilTop("Extend the box for");
		tap(top + "button0");
		untilShown("The box was extended.");
		tap(Connection + "button0");
		Assert.Equal(60, player._box.space);
		tap(Pages + "mid gem/list/rows/row5");
		untilTop("Extend the friend list for");
		tap(top + "button0");
		untilShown("The friend list was extended.");
		tap(Connection + "button0");
		Assert.Equal(25, RelationshipPostman.instance.getRelationshipData().friendLimit);
		tap(Pages + "mid gem/list/rows/row6");
		untilTop("Reset the companion cooldown for");
		tap(top + "button0");
		untilShown("No companion is cooling down.");
		tap(Connection + "button0");
		Assert.Equal(30, player.gem);

		// Row 0 opens the gem store. With no payment made, the purchase fails and neither the
		// player's gems nor the gem label change.
		tap(Pages + "mid gem/list/rows/row0");
		until(() => Device.Find(Pages + "gem store/list/rows/row4") != null && !dialogs.isShowingAnyDialog());
		tap(Pages + "gem store/list/rows/row0");
		untilShown("The purchase failed.");
		Assert.Equal(30, player.gem);
		Assert.Equal("30", text("Lobby/topFrame/gemLabel"));
	}

	[Fact]
	public void FriendsAreAskedByIdConfirmedListedOfferedAsCompanionsAndDeleted()
	{
		// Two players share one process. GAME_DATA_PATH is set to a second folder to act as the
		// invited player, and to the world's own folder to act as the inviter. The finally block
		// restores the world's folder and deletes the second one.
		string bobFolder = world.folder;
		string aliceFolder = world.folder + "-alice";
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", aliceFolder);
		try
		{
			logIn();
			// The invited player's display id is what the inviter types into the dialog's
			// friendIDInput.
			int alice = player.displayId;

			Environment.SetEnvironmentVariable("GAME_DATA_PATH", bobFolder);
			enterLobby();
			closeNews();
			tap("Lobby/bottomFrame/friends");
			untilShown("\"Invite a friend\"");
			tap(Pages + "mid social/list/rows/row2");
			until(() => Device.Find(top + "friendIDInput") != null);
			Device.Execute("type " + top + "friendIDInput " + alice, output);
			tap(top + "button0");
			untilShown("The invitation was sent.");

			Environment.SetEnvironmentVariable("GAME_DATA_PATH", aliceFolder);
			// Back as the invited player, a fresh token and the full player data come from the
			// server before the lobby loads.
			Assert.Equal(ServerConnection.ErrorCode.OK, world.requestToken().errorCode);
			step(PlayerPostman.instance.getPlayerFullData);
			// Bob's message box, still fresh in this process, is not Alice's.
			MessagePostman.instance.forceRefreshMessageData();
			Application.LoadLevel("lobby");
			until(() => LobbyManager.instance != null && LobbyManager.instance.getCurrentPage() is PageMissions);
			tap("Lobby/bottomFrame/friends");
			untilShown("\"Invite a friend\"");
			// Row 0 of the social page lists messages, with the invitation as row 1. Accepting it
			// makes the two friends and removes the row.
			tap(Pages + "mid social/list/rows/row0");
			until(() => Device.Find(Pages + "messages/list/rows/row1") != null);
			tap(Pages + "messages/list/rows/row1");
			untilTop("Accept");
			tap(top + "button0");
			untilShown("You are now friends.");
			tap(Connection + "button0");
			until(() => Device.Find(Pages + "messages/list/rows/row1") == null && !dialogs.isShowingAnyDialog());

			tap("Lobby/bottomFrame/dungeon");
			untilShown("\"First steps\"");
			tap(Pages + "missions/list/rows/row1");
			untilShown("\"Stamina 2\"");
			tap(Pages + "sub missions/list/rows/row0");
			// The new friend shows under Friend among the companions, named Player like every new
			// player here.
			untilShown("\"Friend\"");
			Assert.Equal("Player", text(Pages + "sub missions/companions/rows/row0/subjectLabel"));

			tap("Lobby/bottomFrame/friends");
			untilShown("\"Invite a friend\"");
			// Row 1 lists friends, and removing the first one empties the list.
			tap(Pages + "mid social/list/rows/row1");
			untilShown("\"Friend\"");
			tap(Pages + "friends/list/rows/row0");
			untilTop("Remove friend");
			tap(top + "button0");
			until(() => Device.Find(Pages + "friends/list/rows/row0") == null && !dialogs.isShowingAnyDialog());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", bobFolder);
			if (Directory.Exists(aliceFolder)) Directory.Delete(aliceFolder, true);
		}
	}

	[Fact]
	public void ATeamGetsAPieceInAndOutWithinItsLimitIsSavedAndAnotherTeamIsSelected()
	{
		enterLobby();
		closeNews();
		tap("Lobby/bottomFrame/team");
		// Team 1 is selected and slot 10 is already filled. Tapping piece p16 leaves slot 11
		// empty, so the team is at its limit.
		untilShown("\"Team 1 (selected)\"");
		Assert.NotNull(Device.Find(Pages + "team edit/slots/slot10/chessman"));
		DisplayChessman fifthSoldier = Device.Find(Pages + "team edit/list/rows").GetComponentsInChildren<DisplayChessman>()
			.First(p => p.getChessData() != null && p.getChessData()._id == "p16");
		tap(pathOf(fifthSoldier.transform));
		Assert.NotNull(Device.Find(Pages + "team edit/slots/slot10/chessman"));
		Assert.Null(Device.Find(Pages + "team edit/slots/slot11/chessman"));

		// Taking the piece in slot 1 out leaves slot 10 empty, and p16 then goes in.
		string out1 = Device.Find(Pages + "team edit/slots/slot1/chessman").GetComponent<DisplayChessman>().getChessData()._id;
		tap(Pages + "team edit/slots/slot1/chessman");
		Assert.Null(Device.Find(Pages + "team edit/slots/slot10/chessman"));
		tap(pathOf(fifthSoldier.transform));
		// Saving sends the team to the server. Reloading the player data then shows p16 in and the
		// removed piece out.
		tap(Pages + "team edit/saveButton");
		Engine.RunFor(0.1f);
		until(() => !dialogs.isShowingAnyDialog());
		step(PlayerPostman.instance.getPlayerFullData);
		string[] members = player._box.teams[0].member.Select(m => m._id).ToArray();
		Assert.Contains("p16", members);
		Assert.DoesNotContain(out1, members);

		// The next team button only shows Team 2. selectTeamButton selects it, and the server's
		// selectedTeam is then 1, counting from 0.
		tap(Pages + "team edit/nextTeamButton");
		Assert.Equal("Team 2", text(Pages + "team edit/teamLabel"));
		tap(Pages + "team edit/selectTeamButton");
		untilShown("\"Team 2 (selected)\"");
		step(PlayerPostman.instance.getPlayerFullData);
		Assert.Equal(1, player._box.selectedTeam);
	}

	[Fact]
	public void TheTutorialMenuChoosesALeaderFillsItsTeamPokesAndEndsInTheNews()
	{
		// Without logIn's tutorial steps, the lobby opens on the tutorial menu.
		world.logIn();
		Application.LoadLevel("lobby");
		untilShown("\"Choose a leader\"");
		// Row 2 picks a leader: the second candidate is hero_12. Saving the team ends the step
		// with 5 gems and 100 coins.
		tap(Pages + "tutorial menu/list/rows/row2");
		untilTop("Choose your first leader.");
		tap(top + "button0");
		until(() => Device.Find("select leader panel(Clone)/candidate1") != null);
		Engine.RunFor(1);
		tap("select leader panel(Clone)/candidate1");
		untilTop("Choose");
		tap(top + "button0");
		untilTop("Tap pieces in your box");
		Assert.Equal("hero_12", player._box.teams[0].leader.chessId);
		tap(top + "button0");
		tap(Pages + "team edit/saveButton");
		untilTop("you got 5 gems and 100 coins");
		tap(top + "button0");

		// Row 1 is the first poke, which sets firstPokeFinished and pays the same reward.
		tap(Pages + "tutorial menu/list/rows/row1");
		untilTop("Poke to find a new piece.");
		tap(top + "button0");
		tap(Pages + "poke/pokeButton");
		untilTop("You found this piece.");
		tap(top + "button0");
		untilTop("you got 5 gems and 100 coins");
		Assert.True(player._achievement.firstPokeFinished);
		tap(top + "button0");

		// Row 0 is the smelt step. Five pieces that leave out the guide's piece 15 are refused
		// with a prompt. One of them is then swapped for piece 15, and the smelt goes through,
		// taking piece 15 from the box.
		tap(Pages + "tutorial menu/list/rows/row0");
		untilTop("Choose five pieces and smelt them.");
		tap(top + "button0");
		until(() => Device.Find(Pages + "smelt/list/rows/row0/piece0") != null);
		List<string> others = new List<string>();
		string recruit = null;
		foreach (DisplayChessman piece in Device.Find(Pages + "smelt/list/rows").GetComponentsInChildren<DisplayChessman>())
		{
			if (piece.getChessData() == null || BoxData.isChesspieceInTeam(player._box, piece.getChessData()._id)) continue;
			if (piece.getChessData().chessId == "15") recruit = pathOf(piece.transform);
			else others.Add(pathOf(piece.transform));
		}
		foreach (string piece in others.Take(5)) tap(piece);
		tap(Pages + "smelt/smeltButton");
		untilTop("Put the piece the guide shows into the smelt.");
		tap(top + "button0");
		tap(others[0]);
		tap(recruit);
		tap(Pages + "smelt/smeltButton");
		untilTop("Cost: ");
		tap(top + "button0");
		untilTop("you got 5 gems and 100 coins");
		Assert.DoesNotContain(player._box.vChesspieces, p => p.chessId == "15");
		tap(top + "button0");
		// The end of the tutorial leads into the news, left as the only dialog, and
		// getNextTutorialIndex gives -1.
		untilTop("You have finished the tutorial.");
		tap(top + "button0");
		untilTop("Welcome to the game.");
		Engine.RunFor(1);
		Assert.Single(dialogs.dialogs);
		Assert.Equal(-1, player._achievement.getNextTutorialIndex());
	}
}
