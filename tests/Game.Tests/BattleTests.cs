using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle scene from the start, after a login against the server's stand-in: the local
/// dungeon (LocalGamePlayPostman's) saved as a mission's battle, played by taps on its paths.
/// </summary>
public class BattleTests : IDisposable
{
	/// <summary>
	/// Prefixes for Device.Find paths; Large and Medium end in "/" so a child's name is appended
	/// directly, as in Medium + "button0".
	/// </summary>
	const string Dialogs = "Game/ui/dialogController/";
	const string Large = Dialogs + "largeDialog(Clone)/";
	const string Medium = Dialogs + "mediumDialog(Clone)/";

	/// <summary>
	/// xUnit builds a new instance of the class for each test, so every test gets its own world and
	/// output, and calls Dispose after it.
	/// </summary>
	readonly GameWorld world = new GameWorld();
	readonly StringWriter output = new StringWriter();

	public void Dispose()
	{
		world.Dispose();
	}

	#region hands, eyes and the way in

	static GamePlayManager gm
	{
		get { return GamePlayManager.instance; }
	}

	/// <summary>
	/// Asserting first turns a missing object into a failure that carries the screen, because
	/// Device's touch only writes "no object" to output and goes on touching.
	/// </summary>
	void tap(string path)
	{
		Assert.True(Device.Find(path) != null, "nothing at " + path + "\n" + Device.Screenshot());
		Device.Execute("click " + path, output);
	}

	/// <summary>
	/// Bounded at 20 seconds, tighter than waitFor's default of 30.
	/// </summary>
	static void until(Func<bool> done)
	{
		GameWorld.waitFor(done, 20);
	}

	/// <summary>
	/// Idle means the hero's turn is open to input: the state machine is in heroIdle, no dialog
	/// covers the screen, and the pass button takes touches.
	/// </summary>
	static bool idle
	{
		get { return gm != null && gm.fsm != null && gm.fsm.currentStateName == "heroIdle" && !gm.uiController.dialogController.isShowingAnyDialog()
			&& Device.Find("Game/ui/passButton").GetComponent<Collider>().enabled; }
	}

	/// <summary>
	/// Builds the path Device.Find resolves, from the scene root down.
	/// </summary>
	static string pathOf(Transform t)
	{
		if (t.parent == null) return t.name;
		int n = 0;
		// Counts active siblings of the same name up to and including t, so the second active
		// "173" under a parent comes out as "173#2" and the first stays plain.
		foreach (Transform sibling in t.parent)
		{
			if (sibling.gameObject.activeSelf && sibling.name == t.name) n++;
			if (sibling == t) break;
		}
		return pathOf(t.parent) + "/" + t.name + (n > 1 ? "#" + n : "");
	}

	/// <summary>The path of the last active flag on the point: a lit one, or the confirm flag once it shows.</summary>
	static string flagAt(float x, float y)
	{
		// LastOrDefault picks the flag created last on that point, so once a confirm flag shows it
		// wins over the lit one under it. Points are compared as exact floats.
		GamePlayFlag last = Device.Find("Game/bf/flagFolder").GetComponentsInChildren<GamePlayFlag>()
			.LastOrDefault(f => f.gameObject.activeSelf && f.point.x == x && f.point.y == y);
		Assert.True(last != null, "no flag at " + x + "," + y + "\n" + Device.Screenshot());
		return pathOf(last.transform);
	}

	static IEnumerable<GamePlayFlag> lit()
	{
		// The flags currently offered as targets: active and styled Enable.
		return Device.Find("Game/bf/flagFolder").GetComponentsInChildren<GamePlayFlag>().Where(f => f.gameObject.activeSelf && f.style == GamePlayFlag.Style.Enable);
	}

	static Chessman unitAt(float x, float y)
	{
		Chessman c;
		// The lookup point has z = 0; null means no unit stands there.
		return gm.bf.unitController.tryGetChessman(new Vector3(x, y), out c) ? c : null;
	}

	static BattlefieldData saved
	{
		// Read afresh from persistent data on each access, so asserts see what the game itself
		// wrote, not the copy play built.
		get { return DCIo.instance.readPersistentData<BattlefieldData>("d_2"); }
	}

	/// <summary>
	/// A new player with the local dungeon, changed by change, saved as an ongoing battle (d_2);
	/// unless first, the tips of a first battle are already seen. The scene loads and runs to the
	/// hero's idle turn, or only loads when first.
	/// </summary>
	void play(Action<DungeonData> change = null, string battleId = "local", bool first = false)
	{
		// A mission battle comes with its own id, and that test has already logged in to obtain
		// it.
		if (battleId == "local") world.logIn();
		// A fixed seed makes UnityEngine.Random draw the same values on every run; the exact ids
		// asserted in hands and on the board depend on this.
		UnityEngine.Random.seed = 1;
		GameObject postman = new GameObject("postman");
		BattlefieldData battle = new BattlefieldData();
		battle.battleId = battleId;
		battle.missionName = "mission_1_1";
		// The postman is needed only to produce the dungeon data and is destroyed right after.
		battle.dungeonData = postman.AddComponent<LocalGamePlayPostman>().getDungeonData();
		battle.status = BattlefieldData.BattleStatus.Ongoing;
		UnityEngine.Object.Destroy(postman);
		// The change is applied before the write, so the scene loads the changed dungeon.
		if (change != null) change(battle.dungeonData);
		DCIo.instance.writePersistentData("d_2", battle);
		if (!first)
		{
			// Zero marks the first battle's tips as already seen; with first set they stay unset,
			// so the tutorial dialogs appear and the caller handles them.
			PlayerPrefs.SetInt("first time battle", 0);
			PlayerPrefs.SetInt("enable castle info tip", 0);
		}
		Application.LoadLevel("game play");
		// A first battle stops at its dialogs, which keep idle false, so the caller waits for them
		// instead.
		if (!first) until(() => idle);
	}

	/// <summary>Pass (past the warning when the hero could still act) and run the dungeon's turn and the battle to the next idle turn.</summary>
	void pass()
	{
		tap("Game/ui/passButton");
		// The warning dialog appears only when the hero could still act; button0 confirms the
		// pass.
		if (Device.Find(Medium + "button0") != null) tap(Medium + "button0");
		// Waiting for dungeonStart first keeps the next wait from being met by the idle state
		// still in place just after the tap.
		until(() => gm.fsm.currentStateName == "dungeonStart");
		until(() => idle);
	}

	#endregion

	[Fact]
	public void TheBattleMarchesDealsAndAMissionOffersTheFreeRedrawItsTutorialAndTheCoinRedraw()
	{
		world.logIn();
		string battleId = null;
		MissionPostman.instance.requestPlayMission("mission", "1", "1_1", (id, dungeon) => battleId = id, GameWorld.fail);
		until(() => battleId != null);
		// Starting from a redrawCount of -1, the free redraw's button1 saves 0, and the coin
		// redraw later saves 2 and takes 100 coin.
		play(d => d.redrawCount = -1, battleId, true);

		// The opening dialog offers the free redraw as button1.
		until(() => Device.Find(Large + "button1") != null);
		Assert.Equal(2, gm.bf.castleController.getCastles().Count(c => c.getStyle() != GamePlayCastle.Style.None));
		Assert.Equal(25, gm.bf.castleController.getCastles().Count);
		Assert.Equal(3, Device.Find("Game/bf/enchantmentFolder").GetComponentsInChildren<Enchantment>().Length);
		// Board units in their action order, from the seeded start.
		Assert.Equal(new[] { "74", "184", "184", "1" }, gm.bf.unitController.sortByOrder().Select(c => c.id));
		Assert.Equal(new[] { "173", "1" }, gm.hero.hand.Take(2).Select(c => c.id));

		tap(Large + "button1");
		until(() => Device.Find(Large + "button0") != null && Device.Find(Large + "button1") == null);
		Assert.Equal(0, saved.dungeonData.redrawCount);
		Assert.Equal(gm.hero.hand.Concat(gm.hero.stack).Select(c => c.id), saved.dungeonData.heroChessmanList);
		tap(Large + "button0");
		until(() => gm.fsm.currentStateName == "heroIdle" && Device.Find(Medium + "button0") != null);
		Assert.Equal(0, PlayerPrefs.GetInt("first time battle", 1));
		tap(Medium + "button0");

		int coin = PlayerPostman.instance.playerData.coin;
		// A 200-unit sideways drag of the first hand card opens the coin redraw's dialog,
		// confirmed by its button0.
		Device.Execute("drag " + pathOf(gm.hero.hand[0].transform) + " 200 0", output);
		until(() => Device.Find(Large + "button0") != null);
		tap(Large + "button0");
		until(() => idle && saved.dungeonData.redrawCount == 2);
		Assert.Equal(coin - 100, PlayerPostman.instance.playerData.coin);
	}

	[Fact]
	public void WithNoPlayableCardInTheFirstTwoTheHandIsRedrawnByItself()
	{
		string stuck = "{\"id\":\"1\",\"conditions\":[{\"name\":\"Pioneer\"}]}";
		// Both first cards are the stuck one, so the hand must be redrawn before idle; the count
		// of 10 checks that no card was lost or duplicated.
		play(d => d.heroChessmanList = new[] { stuck, stuck, "173", "2", "74", "184", "0", "6", "1", "173" });
		Assert.Contains(gm.hero.hand.Take(2), c => c.id != stuck);
		Assert.Equal(10, gm.hero.hand.Count(c => c != null) + gm.hero.stack.Count);
	}

	[Fact]
	public void AHandUnitSummonsOntoALitPointOnlyAndSpendsTheTurnsPlay()
	{
		play();
		tap("Game/heroStack/173");
		// 21 points are offered; (2,2) is held by unit 74 and is not among them.
		Assert.Equal(21, lit().Count());
		Assert.DoesNotContain(lit(), f => f.point == new Vector3(2, 2));
		// Tapping a board unit drops the hand card's selection and clears the lit flags.
		tap("Game/bf/unitFolder/74");
		Assert.Empty(lit());
		Assert.Equal("173", gm.hero.hand[0].id);
		Assert.Equal(4, gm.bf.unitController.sortByOrder().Count);

		tap("Game/heroStack/173");
		// The first tap on a lit flag shows the confirm flag over it; the half second lets it
		// appear, and flagAt then returns it for the second tap.
		tap(flagAt(2, 1));
		Engine.RunFor(0.5f);
		tap(flagAt(2, 1));
		until(() => idle && unitAt(2, 1) != null);
		Assert.Equal("173", unitAt(2, 1).id);
		Assert.Equal("Game/bf/unitFolder/173", pathOf(unitAt(2, 1).transform));
		Assert.Null(gm.hero.hand[0]);
		Assert.True(gm.hero.didPlayChessmanInTurn);
		// The mask on the other hand card shows the turn's one play is spent.
		Assert.NotNull(Device.Find("Game/heroStack/1/maskSprite"));
	}

	[Fact]
	public void ALeaderSkillPaysItsSpThroughTheSkillDialogAndItsFlagsAndHitsItsTarget()
	{
		play();
		tap("Game/heroStack/hero_1_cyanogen");
		Assert.Equal("1", Device.Find("Game/ui/skillDialog/skillIcon0/spLabel").GetComponent<UILabel>().text);
		tap("Game/ui/skillDialog/skillIcon0");
		tap(flagAt(2, 2));
		Engine.RunFor(0.5f);
		tap(flagAt(2, 2));
		until(() => idle && unitAt(2, 2).hp == 5);
		Assert.Equal(2, gm.hero.leader[0].sp);
		Assert.Equal("2", Device.Find("Game/heroStack/hero_1_cyanogen/hpLabel").GetComponent<UILabel>().text);
		Assert.True(gm.hero.didPlayAnyLeader);
	}

	[Fact]
	public void AHerosFireStormBurnsTheDungeonsUnitsAndSparesItsOwn()
	{
		// The leader is replaced by a JSON definition whose battlefield action is ImpFireStorm
		// with an actionSP of 1.
		play(d => d.heroLeaderList[0] = "{\"id\":\"hero_1_cyanogen\",\"components\":[{\"type\":\"ChessmanAction\",\"name\":\"ActionOnBattlefield\",\"param\":{\"name\":\"ImpFireStorm\",\"param\":\"{\\\"actionSP\\\":\\\"1\\\"}\"}}]}");
		Chessman enemy = unitAt(2, 2), own = unitAt(4, 0);
		float enemyHp = enemy.hp, ownHp = own.hp;
		tap(pathOf(gm.hero.leader[0].transform));
		tap("Game/ui/skillDialog/skillIcon0");
		tap(flagAt(2, 2));
		until(() => idle && gm.hero.didPlayAnyLeader);
		Assert.True(enemy.hp < enemyHp);
		Assert.Equal(ownHp, own.hp);
	}

	[Fact]
	public void APassRunsTheDungeonsStrategyWhichPlaysItsCard()
	{
		play();
		Assert.Equal(typeof(RandomStrategy), gm.dungeon.dungeonStrategy[0].GetType());
		tap("Game/ui/passButton");
		tap(Medium + "button0");
		until(() => gm.fsm.currentStateName == "battleStart");
		// The card the dungeon played is last in sortByOrder.
		Chessman played = gm.bf.unitController.sortByOrder().Last();
		Assert.Equal(5, gm.bf.unitController.sortByOrder().Count);
		Assert.Equal(DCPlayer.Camp.Dungeon, played.camp);
		Assert.Equal("1", played.id);
		Assert.Null(gm.dungeon.hand[0]);
		Assert.Empty(gm.dungeon.stack);
	}

	[Fact]
	public void TheBattleFightsKillsThroughTheDeadFlowAndCastlesCostMorale()
	{
		play(d => {
			// One hit point puts this unit, moved to (3,2), within the first battle's reach of
			// death.
			d.startPoints[2].customize = "{\"hp\":1,\"maxHp\":1}";
			d.startPoints[2].point = new Vector3(3, 2);
		});
		Chessman weak = unitAt(3, 2);
		pass();
		// Kept: the ogre's 3 and the goblin's 1 on plain cells, the dungeon's new goblin 1 + 5 on
		// the castle at (0,2); the champion left at (4,0) its 4.
		Assert.Equal(200 - 3 - 1 - 6, gm.hero.campHp);
		Assert.Equal(200 - 4, gm.dungeon.campHp);
		Assert.Null(unitAt(3, 2));
		Assert.Equal(gm.heroGraveyardStack.transform, weak.transform.parent);
		Assert.Equal(2, gm.currentTurnNumber);
	}

	[Fact]
	public void AResetMapsNewUnitEntersTheBattlefieldAndItsEnterHandlersRun()
	{
		// The unit at start point 1 carries the "key" tag and a BattleEnd ResetMap component whose
		// parameters name the tag, a point and the dungeon's unit to bring in.
		play(d => d.startPoints[1].customize = "{\"tag\":[\"key\"],\"components\":[{\"type\":\"BattleEnd\",\"name\":\"ResetMap\",\"param\":{\"tag\":\"key\",\"moveTo\":\"4,0\",\"units\":\"Dungeon,5,1,3\"}}]}");
		pass();
		Assert.Equal("5", unitAt(1, 3).id);
		Assert.Contains(gm.bf.unitController.getNearChessman(new Vector3(1, 3)), c => c.id == "1" && c.camp == DCPlayer.Camp.Dungeon);
	}

	[Fact]
	public void AChestDroppedAtItsTurnIsTakenByTheHerosUnitLandingOnIt()
	{
		DungeonData.ChestData chest = new DungeonData.ChestData();
		play(d => {
			chest.chestId = "1";
			chest.chessId = "184";
			d.dropChest = new[] { chest };
		});
		DungeonData.ChestData dropped = gm.bf.chestController.getChestDataOnField().Single();
		Assert.Equal("showed", dropped.state);
		tap("Game/heroStack/173");
		// The same two taps as a summon: the lit flag, then the confirm flag after half a second.
		tap(flagAt(dropped.point.x, dropped.point.y));
		Engine.RunFor(0.5f);
		tap(flagAt(dropped.point.x, dropped.point.y));
		until(() => idle && unitAt(dropped.point.x, dropped.point.y) != null);
		Assert.True(gm.dungeonData.dropChest[0].got);
		Assert.Empty(gm.bf.chestController.getChestDataOnField());
		tap("Game/ui/chestButton");
		until(() => Device.Find(Large + "button0") != null);
		Assert.Equal("184", Device.Find(Large).GetComponentsInChildren<DisplayChessman>()[0].getChessmanData().id);
	}

	[Fact]
	public void ATieIsALossSavedAndItsOkLeadsBackToTheLobby()
	{
		play();
		// Both camps at zero is a tie, which the game settles as the hero's loss.
		gm.hero.campHp = 0;
		gm.dungeon.campHp = 0;
		gm.checkCampHp();
		until(() => Device.Find(Medium + "button0") != null);
		Assert.Equal("heroLose", gm.fsm.currentStateName);
		// The turn that was going on ends after the result: no next turn starts over it.
		gm.endTurn();
		Assert.Equal("heroLose", gm.fsm.currentStateName);
		Assert.Equal(BattlefieldData.BattleStatus.Lose, saved.status);
		tap(Medium + "button0");
		until(() => LobbyManager.instance != null);
	}

	[Fact]
	public void TheMenusRetreatIsSavedAsALossAndLeavesForTheLobby()
	{
		play();
		tap("Game/ui/menuButton");
		tap(Large + "battleMenu/retreatButton");
		tap(Medium + "button0");
		Assert.Equal(BattlefieldData.BattleStatus.Lose, saved.status);
		until(() => LobbyManager.instance != null);
	}

	[Fact]
	public void ALongPressShowsADetailAndATapOnABoardUnitItsAttackArea()
	{
		play();
		// press holds the touch for one second, which the game takes as a long press.
		Device.Execute("press Game/heroStack/173", output);
		Assert.True(gm.uiController.detailPanel.isOpen());
		Assert.Equal("Guard", Device.Find("Game/ui/detailPanel/nameLabel").GetComponent<UILabel>().text);
		tap("Game/ui/detailPanel/backButtonSprite");
		until(() => !gm.uiController.detailPanel.gameObject.activeSelf);

		tap("Game/bf/unitFolder/74");
		GamePlayFlag[] area = Device.Find("Game/bf/flagFolder").GetComponentsInChildren<GamePlayFlag>().Where(f => f.gameObject.activeSelf).ToArray();
		Assert.Equal(8, area.Length);
		// The area of unit 74 at (2,2) is every cell at a Chebyshev distance of 1, hence 8 flags.
		Assert.All(area, f => Assert.Equal(1f, Mathf.Max(Mathf.Abs(f.point.x - 2), Mathf.Abs(f.point.y - 2))));
		// A second tap on the same unit hides its area.
		tap("Game/bf/unitFolder/74");
		Assert.Empty(Device.Find("Game/bf/flagFolder").GetComponentsInChildren<GamePlayFlag>().Where(f => f.gameObject.activeSelf));
	}

	[Fact]
	public void ChronicPoisonHurtsAtEachBattleEndAndAcutePoisonOnce()
	{
		play(d => {
			d.startPoints[3].customize = "{\"conditions\":[{\"name\":\"ChronicPoison\",\"param\":{\"damage\":\"2\"}}]}";
			d.startPoints[0].customize = "{\"conditions\":[{\"name\":\"AcutePoison\"}]}";
		});
		Chessman chronic = unitAt(0, 4), acute = unitAt(2, 2);
		float acuteHp = acute.hp;
		pass();
		Assert.Equal(1, chronic.hp);
		Assert.Equal(acuteHp - 1, acute.hp);
		Assert.Empty(acute.cm.getConditions().OfType<IPoison>());
		pass();
		Assert.Equal(gm.dungeonGraveyardStack.transform, chronic.transform.parent);
		Assert.Equal(acuteHp - 1, acute.hp);
	}

	[Fact]
	public void AMascotStaysOutOfTheSkillsReachWhenTwoLowerFiltersOfOneWeightMerge()
	{
		// A Mascot together with two ImmuneLeaderSkill filters of one weight: merged, they must
		// still leave the unit out of the leader skill's list while the All list keeps it.
		play(d => d.startPoints[3].customize = "{\"conditions\":[{\"name\":\"Mascot\"},{\"name\":\"ImmuneLeaderSkill\"},{\"name\":\"ImmuneLeaderSkill\"}]}");
		Assert.DoesNotContain(unitAt(0, 4), gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill));
		Assert.Contains(unitAt(0, 4), gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All));
	}

	[Fact]
	public void TheDeadFlowTakesAQueuedDeadUnitOffTheBoardAndSparesAHealedOne()
	{
		play();
		Chessman dead = unitAt(0, 4), healed = unitAt(2, 2);
		// Only the unit with zero hp should leave; the healed one is queued while still alive.
		dead.hp = 0;
		Hashtable damage = gm.eventCenter.getDefaultDamageData(null, null, dead);
		gm.deadFlow.addDeadChessman(dead, damage);
		gm.deadFlow.addDeadChessman(healed, gm.eventCenter.getDefaultDamageData(null, null, healed));
		bool done = false;
		// run wraps the dead flow so the flag flips only once the flow's coroutine has finished.
		gm.StartCoroutine(run(gm.deadFlow.runDeadFlow(), () => done = true));
		until(() => done);
		Assert.Null(unitAt(0, 4));
		Assert.Equal(gm.dungeonGraveyardStack.transform, dead.transform.parent);
		Assert.Same(healed, unitAt(2, 2));
	}

	static IEnumerator run(IEnumerator flow, Action done)
	{
		// Yielding the started coroutine suspends this one until the inner flow completes.
		yield return gm.StartCoroutine(flow);
		done();
	}

	[Fact]
	public void CastlesKeepScoreIsTheHoldersPowerAndALostCastleCostsItsLoseScore()
	{
		play(d => {
			d.startPoints[2].point = new Vector3(4, 2);
			// Start point 2 is moved onto the new castle at (4,2), so the dungeon holds it from
			// the start.
			d.castles[1] = new CastleData(5, 3, 5, 0, GamePlayCastle.Style.Castle1, new Vector3(4, 2));
		});
		List<MoraleData> morale = gm.bf.castleController.getKeepScore();
		MoraleData kept = morale.Single(m => m.fromPoint == new Vector3(4, 2));
		Assert.Equal(DCPlayer.Camp.Dungeon, kept.targetCamp);
		Assert.Equal(4 + 5, kept.hitHp);
		Assert.Equal("e1", kept.spriteStyle);
		MoraleData plain = morale.Single(m => m.fromPoint == new Vector3(2, 2));
		Assert.Equal(DCPlayer.Camp.Hero, plain.targetCamp);
		Assert.Equal(3, plain.hitHp);

		Chessman holder = unitAt(4, 2);
		// Killing the holder through the dead flow hands the castle to the hero, which changes its
		// score, camp and sprite.
		holder.hp = 0;
		gm.deadFlow.addDeadChessman(holder, gm.eventCenter.getDefaultDamageData(null, null, holder));
		bool done = false;
		gm.StartCoroutine(run(gm.deadFlow.runDeadFlow(), () => done = true));
		until(() => done);
		MoraleData lost = gm.bf.castleController.getKeepScore().Single(m => m.fromPoint == new Vector3(4, 2));
		Assert.Equal(DCPlayer.Camp.Hero, lost.targetCamp);
		Assert.Equal(3, lost.hitHp);
		Assert.Equal("p2", lost.spriteStyle);
	}

	[Fact]
	public void ADialogsButtonCallsItsOwnCallbackOnATap()
	{
		play();
		string heard = null;
		ButtonInfo yes = new ButtonInfo(), no = new ButtonInfo();
		yes.callback = () => heard = "yes";
		no.callback = () => heard = "no";
		// button1 is the second ButtonInfo, so the tap must reach the "no" callback.
		gm.uiController.dialogController.showMediumDialog("title", "message", new List<ButtonInfo> { yes, no });
		until(() => Device.Find(Medium + "button1") != null);
		tap(Medium + "button1");
		Assert.Equal("no", heard);
	}
}
