/*
 * Exercises the Justice enter-battlefield component from the hero side. Each case resets the
 * battlefield with dungeon, hero or mascot chessmen built from JSON start data, gives the hero a
 * one-card hand holding a Justice unit, passes until heroIdle and plays that card onto a point.
 * The animation cases only wait for the effect to play out. The global and line cases then look
 * each placed chessman up by its point and compare its hp with maxHp. The factory methods at the
 * end build the chessman data that every case shares.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestJustice : GamePlayTestScript 
{
	/// <summary>
	/// Waits for heroIdle once before the first case. Each case is awaited through StartCoroutine,
	/// so the cases run one after another inside their named group rather than overlapping.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test animation");
		yield return StartCoroutine(testAnimation1());
		yield return StartCoroutine(testAnimation2());
		yield return StartCoroutine(testAnimation3());
		yield return StartCoroutine(testAnimation4());
		endTestCaseGroup();
		startTestCaseGroup("Test no line");
		yield return StartCoroutine(testGlobal1());
		yield return StartCoroutine(testGlobal2());
		endTestCaseGroup();
		startTestCaseGroup("Test line");
		yield return StartCoroutine(testLine1());
		yield return StartCoroutine(testLine2());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// Plays Justice at (2, 2) on an empty battlefield, so the effect has no target at all. Nothing
	/// is asserted; the case only shows the animation with no chessmen present.
	/// </summary>
	IEnumerator testAnimation1()
	{
		var globalPower = 1;
		var linePower = 3;
		
		resetBattlefield();
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		// Need to wait until animation play
		yield return new WaitForSeconds(1); 
	}
	
	/// <summary>
	/// Two hero-camp chessmen sit at (0, 0) and (1, 0), on the same row as the play point (2, 0),
	/// to show the effect when only friendly units share its line.
	/// </summary>
	IEnumerator testAnimation2()
	{
		var globalPower = 1;
		var linePower = 3;
		
		var points = new Vector3[]{
			new Vector3(0, 0),
			new Vector3(1, 0),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Every start entry uses id "0" and carries its whole chessman definition as JSON in
		// customize, so the hp passed to defaultData is the hp the placed chessman starts with.
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(4).toJson();

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));
		// Need to wait until animation play
		yield return new WaitForSeconds(1); 
	}	
	
	/// <summary>
	/// Twelve one-hp dungeon chessmen surround (2, 2). (2, 0), (2, 4), (0, 2) and (4, 2) share its
	/// column or row while the other eight sit off those lines, so both kinds of target appear in
	/// one animation.
	/// </summary>
	IEnumerator testAnimation3()
	{
		var globalPower = 1;
		var linePower = 3;
		
		var points = new Vector3[]{
			new Vector3(0, 0),
			new Vector3(2, 0),
			new Vector3(4, 0),
			new Vector3(1, 1),
			new Vector3(3, 1),
			new Vector3(0, 2),
			new Vector3(4, 2),
			new Vector3(1, 3),
			new Vector3(3, 3),
			new Vector3(0, 4),
			new Vector3(2, 4),
			new Vector3(4, 4),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		for(var i = 0; i < points.Length; ++i)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1).toJson();
		}

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		// Need to wait until animation play
		yield return new WaitForSeconds(1); 
	}
	
	/// <summary>
	/// All eight one-hp dungeon chessmen lie on row 2 or column 2 through the play point (2, 2),
	/// and linePower is raised to 5, so every target here is a line target.
	/// </summary>
	IEnumerator testAnimation4()
	{
		var globalPower = 1;
		var linePower = 5;

		var points = new Vector3[]{
			new Vector3(2, 0),
			new Vector3(2, 1),
			new Vector3(2, 3),
			new Vector3(2, 4),
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(4, 2),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		for(var i = 0; i < points.Length; ++i)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1).toJson();
		}

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		// Need to wait until animation play
		yield return new WaitForSeconds(1); 
	}	
	
	/// <summary>
	/// Plays at (2, 2) with no chessman on row 2 or column 2. The expected result is the global
	/// hit: each dungeon chessman loses globalPower and each hero chessman keeps full hp.
	/// </summary>
	IEnumerator testGlobal1()
	{
		var globalPower = 1;
		var linePower = 3;
		
		var points = new Vector3[]{
			// Dungeon
			new Vector3(0, 0),
			new Vector3(1, 0),
			// Hero
			new Vector3(0, 1),
			new Vector3(1, 1),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(4).toJson();

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));

		// The chessmen are looked up only after playHandChessmanOn has finished, so the hp read
		// below is the state after the play.
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman(points[3]);
		
		// With maxHp 4 and globalPower 1, each dungeon chessman is expected at 4 - 1 = 3 hp.
		test(c0.hp, c0.maxHp - globalPower, "Should global attack chessman0");
		test(c1.hp, c1.maxHp - globalPower, "Should global attack chessman1");
		test(c2.hp, c2.maxHp, "Should not global attack chessman2");
		test(c3.hp, c3.maxHp, "Should not global attack chessman3");
	}

	/// <summary>
	/// A single dungeon chessman with the Mascot condition and 99 hp is the only possible target.
	/// The test expects Justice to leave it at full hp.
	/// </summary>
	IEnumerator testGlobal2()
	{
		var globalPower = 1;
		var linePower = 3;

		var points = new Vector3[]{
			new Vector3(0, 0),
		};
		var startData = new DungeonChessmanStartData[points.Length];

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData().toJson();

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		var c0 = gm.bf.unitController.getChessman(points[0]);

		test(c0.hp, c0.maxHp, "Should not attack mascot chessman");
	}
	
	/// <summary>
	/// Plays at (2, 0), on row 0 with two dungeon and two hero chessmen. A fifth dungeon chessman
	/// at (4, 4) is off every line through the play point.
	/// </summary>
	IEnumerator testLine1()
	{
		var globalPower = 1;
		var linePower = 3;

		var points = new Vector3[]{
			// Dungeon on Line
			new Vector3(0, 0),
			new Vector3(1, 0),
			// Hero on Line
			new Vector3(3, 0),
			new Vector3(4, 0),
			// Dungeon out of Line
			new Vector3(4, 4),
		};
		var startData = new DungeonChessmanStartData[points.Length];

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(4).toJson();

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman(points[3]);
		var c4 = gm.bf.unitController.getChessman(points[4]);

		// Each on-line dungeon chessman is expected at 4 - 3 = 1 hp, which is linePower alone with
		// no extra globalPower. The off-line chessman at (4, 4) is expected untouched. Together
		// these expectations treat the line hit and the global hit as exclusive rather than added
		// together.
		test(c0.hp, c0.maxHp - linePower, "Should attack chessman0 since it is on the line");
		test(c1.hp, c1.maxHp - linePower, "Should attack chessman1 since it is on the line");
		test(c2.hp, c2.maxHp, "Should not attack chessman2");
		test(c3.hp, c3.maxHp, "Should not chessman3");
		test(c4.hp, c4.maxHp, "Should not attack chessman4 since it is not on the line");
	}
	
	/// <summary>
	/// The line through (2, 0) holds two plain dungeon chessmen on one side and two 99-hp dungeon
	/// mascots on the other. Only the plain ones are expected to lose linePower, so the Mascot
	/// condition is expected to shield even line targets.
	/// </summary>
	IEnumerator testLine2()
	{
		var globalPower = 1;
		var linePower = 3;

		var points = new Vector3[]{
			// Dungeon on Line
			new Vector3(0, 0),
			new Vector3(1, 0),
			// Mascot on the Line
			new Vector3(3, 0),
			new Vector3(4, 0),
		};
		var startData = new DungeonChessmanStartData[points.Length];
		
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = mascotChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = mascotChessmanData().toJson();

		resetBattlefield(startData);
		resetHeroHand(new List<ChessmanData>{
			justiceData(globalPower, linePower)
		});

		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman(points[3]);

		test(c0.hp, c0.maxHp - linePower, "Should attack chessman0 since it is on the line");
		test(c1.hp, c1.maxHp - linePower, "Should attack chessman1 since it is on the line");
		test(c2.hp, c2.maxHp, "Should not attack mascot chessman2");
		test(c3.hp, c3.maxHp, "Should not attack mascot chessman3");
	}

	/// <summary>
	/// Builds a plain unit with power 0, hp equal to maxHp and the MoveToBattlefield action as its
	/// only component. hp is a parameter so each case can size the target: 1 makes any hit count,
	/// and 4 leaves 1 hp after a 3-point line hit, so the result can be compared.
	/// </summary>
	ChessmanData defaultData(float hp)
	{
		var data = new ChessmanData();

		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}
	
	/// <summary>
	/// Builds a 99-hp unit with no components. Its single condition named Mascot is what
	/// testGlobal2 and testLine2 expect to keep it from losing hp to Justice.
	/// </summary>
	ChessmanData mascotChessmanData()
	{
		var data = new ChessmanData();

		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		
		return data;
	}

	/// <summary>
	/// Builds the card under test. Besides MoveToBattlefield, it has a DidEnterBattlefield
	/// component named Justice whose globalPower and linePower go into the param dictionary as
	/// strings from float.ToString. Dictionary.Add throws on a repeated key, but each key is added
	/// once per call.
	/// </summary>
	ChessmanData justiceData(float globalPower, float linePower)
	{
		var data = new ChessmanData();

		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Justice";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param.Add("globalPower", globalPower.ToString());
		data.components[1].param.Add("linePower", linePower.ToString());

		return data;
	}
}
