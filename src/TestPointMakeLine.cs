/*
 * Checks PointMakeLine.getAllMatchPoints on board points with coordinates 0 to 4. Each case fills
 * the board with dungeon-camp units built from one ChessmanData, leaves the test point empty, and
 * counts the points returned for it. A row or column where four units and the empty test point
 * cover five points in a line should yield 5. A full cross through (2,2) should yield 9. The
 * Mascot case repeats the first row layout with units holding a Mascot condition and expects no
 * match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Test script.
/// </summary>
public class TestPointMakeLine : GamePlayTestScript {

	public TestPointMakeLine() {
	}

	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test if a point makes a line");
		yield return StartCoroutine( testLine1() );
		endTestCaseGroup();

		startTestCaseGroup("Test UnitController.CapabilityFilter.All : Mascot");
		yield return StartCoroutine( testMascot() );
		endTestCaseGroup();
	}

    IEnumerator testLine1() {
        Vector3[] points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(0, 2),
            new Vector3(3, 2),
            new Vector3(4, 2)
        };
        // The units fill (1,2), (0,2), (3,2) and (4,2); with the empty (2,2) the row holds five
        // points, so 5 matches are expected. The next cases move the gap to each end of the row
        // and then repeat all three for column x = 2.
        List<Vector3> matchPoints = setupTest(points, new Vector3(2, 2));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(1, 2),
            new Vector3(2, 2),
            new Vector3(3, 2),
            new Vector3(4, 2)
        };
        matchPoints = setupTest(points, new Vector3(0, 2));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(0, 2),
            new Vector3(1, 2),
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        matchPoints = setupTest(points, new Vector3(4, 2));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(2, 0),
            new Vector3(2, 1),
            new Vector3(2, 3),
            new Vector3(2, 4)
        };
        matchPoints = setupTest(points, new Vector3(2, 2));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(2, 0),
            new Vector3(2, 1),
            new Vector3(2, 2),
            new Vector3(2, 3)
        };
        matchPoints = setupTest(points, new Vector3(2, 4));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(2, 1),
            new Vector3(2, 2),
            new Vector3(2, 3),
            new Vector3(2, 4)
        };
        matchPoints = setupTest(points, new Vector3(2, 0));
        test( matchPoints.Count, 5, "Should match 5 points" );
        yield return new WaitForSeconds(1);

        points = new Vector3[] {
            new Vector3(0, 2),
            new Vector3(1, 2),
            new Vector3(3, 2),
            new Vector3(4, 2),

            new Vector3(2, 0),
            new Vector3(2, 1),
            new Vector3(2, 3),
            new Vector3(2, 4)
        };
        // Eight units form a row and a column crossing at the empty (2,2); 4 + 4 units plus the
        // centre, counted once, gives 9.
        matchPoints = setupTest(points, new Vector3(2, 2));
        test( matchPoints.Count, 9, "Should match 9 points" );
        yield return new WaitForSeconds(1);
    }

	IEnumerator testMascot() {
		Vector3[] points = new Vector3[] {
			new Vector3(1, 2),
			new Vector3(0, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		List<Vector3> matchPoints = setupMascotTest(points, new Vector3(2, 2));
		// Either null or an empty list is accepted as no match.
		test( matchPoints == null || matchPoints.Count == 0, true, "Should match 0 points" );
		yield return new WaitForSeconds(1);
	}

    List<Vector3> setupTest(Vector3[] points, Vector3 testPoint) {
        // These are plain units with 2 power, 4 hp and 4 max hp and no components or conditions.
        return setupTest(points, testPoint, defaultData(2f, 4f, 4f));
    }

	List<Vector3> setupMascotTest(Vector3[] points, Vector3 testPoint) {
		return setupTest(points, testPoint, mascotData());
	}

    /// <summary>
    /// Every unit gets id "0", the dungeon camp and a JSON copy of the same ChessmanData, made by
    /// calling toJson once per point; the board is reset before the lookup, so each call starts
    /// from its own layout.
    /// </summary>
    List<Vector3> setupTest(Vector3[] points, Vector3 testPoint, ChessmanData data) {
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = data.toJson();
		}
		resetBattlefield(startData);

		return PointMakeLine.getAllMatchPoints(gm, testPoint, null);
    }

    ChessmanData defaultData(float power, float hp, float maxHp) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        // hp and maxHp are set separately here, unlike the other test data in these files, so a
        // caller can build a unit below full hp.
        data.hp = hp;
        data.maxHp = maxHp;
        return data;
    }

	ChessmanData mascotData() {
		// Besides its 0 power and 99 hp, the Mascot condition is what sets these units apart from
		// the line test's units.
		ChessmanData data = defaultData(0, 99, 99);
		data.conditions = new ConditionData[] {
			new ConditionData()
		};
		data.conditions[0].name = "Mascot";
		return data;
	}
}
