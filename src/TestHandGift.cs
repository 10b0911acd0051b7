/*
 * Checks that a card with the HandGift component, when played, passes its conditions or components
 * on to a fixed number of the hero's other cards, counting the hand first and then the stack. Each
 * of the three coroutines resets an empty battlefield, loads seven cards with the HandGift card in
 * slot 1, draws the full hand, plays slot 1 at the origin and inspects the remaining cards. The
 * checks read slots 0 to 3 of the hand and 0 to 2 of the stack, expect the played slot to be
 * empty, and expect the first five remaining cards to be changed but not the sixth. The three
 * cases differ only in what is given: one condition, one component, or several of both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
/// <summary>
/// Test script.
/// </summary>
public class TestHandGift : GamePlayTestScript {
	
	public TestHandGift() {
	}
	
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("base test");
		yield return this.StartCoroutine( testAmount() );
		endTestCaseGroup();
		
		startTestCaseGroup("test components");
		yield return this.StartCoroutine( testComponents() );
		endTestCaseGroup();
		
		startTestCaseGroup("test two types of capability");
		yield return this.StartCoroutine( testMixCapabilities() );
		endTestCaseGroup();
	}

    /// <summary>
    /// With amount 5 the gifted cards are expected to be hand[0], hand[2], hand[3], stack[0] and
    /// stack[1]; stack[2] is the sixth remaining card and falls outside the amount.
    /// </summary>
    IEnumerator testAmount() {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add( defaultData() );
        handData.Add( testData(5) );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        resetHeroHand(handData);
        
        yield return this.heroDrawFullHand();
        yield return this.playHandChessmanOn(1, Vector3.zero);
        test( gm.hero.hand[0].cm.getConditions<IModifyPower>().Count, 1, "m 1" );
        // The played card's slot is expected to be null while later cards stay at indices 2 and 3,
        // not shifted down.
        test( gm.hero.hand[1], null, "empty" );
        test( gm.hero.hand[2].cm.getConditions<IModifyPower>().Count, 1, "m 2" );
        test( gm.hero.hand[3].cm.getConditions<IModifyPower>().Count, 1, "m 3" );
        test( gm.hero.stack[0].cm.getConditions<IModifyPower>().Count, 1, "m 4" );
        test( gm.hero.stack[1].cm.getConditions<IModifyPower>().Count, 1, "m 5" );
        // A card outside the amount is expected to return null from getConditions, not an empty
        // list.
        test( gm.hero.stack[2].cm.getConditions<IModifyPower>(), null, "out of range" );
    }
    
    IEnumerator testComponents() {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add( defaultData() );
        handData.Add( testData2(5) );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        resetHeroHand(handData);
        
        yield return this.heroDrawFullHand();
        yield return this.playHandChessmanOn(1, Vector3.zero);
        // The count of one per gifted card means each receives a single added DidEnterBattlefield
        // component from the one-element "components" list.
        test( gm.hero.hand[0].getComponents<IDidEnterBattlefield>().Count, 1, "m 1" );
        test( gm.hero.hand[1], null, "empty" );
        test( gm.hero.hand[2].getComponents<IDidEnterBattlefield>().Count, 1, "m 2" );
        test( gm.hero.hand[3].getComponents<IDidEnterBattlefield>().Count, 1, "m 3" );
        test( gm.hero.stack[0].getComponents<IDidEnterBattlefield>().Count, 1, "m 4" );
        test( gm.hero.stack[1].getComponents<IDidEnterBattlefield>().Count, 1, "m 5" );
        test( gm.hero.stack[2].getComponents<IDidEnterBattlefield>(), null, "out of range" );

		// After the checks the hero passes and plays gifted hand[0] at (1,0), which puts a card
		// with the added Wounded component onto the board; nothing is asserted about the result.
		yield return this.pass("heroIdle");
		yield return this.playHandChessmanOn(0, new Vector3(1, 0));
    }

	IEnumerator testMixCapabilities() {
        resetBattlefield(null);
        List<ChessmanData> handData = new List<ChessmanData>();
        handData.Add( defaultData() );
        handData.Add( testData3(5) );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        handData.Add( defaultData() );
        resetHeroHand(handData);
        
        yield return this.heroDrawFullHand();
        yield return this.playHandChessmanOn(1, Vector3.zero);
        // A gifted card is expected to report 2 from getAllAddons, while stack[2], outside the
        // amount, reports 1.
        test( gm.hero.hand[0].getAllAddons().Count, 2, "m 1" );
        test( gm.hero.hand[1], null, "empty" );
        test( gm.hero.hand[2].getAllAddons().Count, 2, "m 2" );
        test( gm.hero.hand[3].getAllAddons().Count, 2, "m 3" );
        test( gm.hero.stack[0].getAllAddons().Count, 2, "m 4" );
        test( gm.hero.stack[1].getAllAddons().Count, 2, "m 5" );
        test( gm.hero.stack[2].getAllAddons().Count, 1, "out of range" );

        // The six pass-and-play rounds that follow alternate slots 0 and 1 on distinct tiles and
        // assert nothing; they only run gifted cards onto the board.
        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(0, new Vector3(1, 0));

        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(1, new Vector3(2, 0));

        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(0, new Vector3(3, 0));

        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(1, new Vector3(4, 0));

        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(0, new Vector3(4, 1));

        yield return this.pass("heroIdle");
        yield return this.playHandChessmanOn(1, new Vector3(3, 1));
    }
    
    /// <summary>
    /// Plain cards carry only the MoveToBattlefield action, so any condition or extra component on
    /// them must come from the gift.
    /// </summary>
    ChessmanData defaultData() {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        return data;
    }
    
    ChessmanData testData(int amount) {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "HandGift";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        // The value is a JSON array whose elements are themselves JSON text, so quotes are escaped
        // twice: each \\\" in the C# source becomes \" in the stored string, and the outer JSON
        // parse turns that into a plain quote inside the element. Here the single element names
        // PowerUpOneTurn with additionPower "2".
        data.components[1].param["conditions"] = "[\"{ \\\"name\\\":\\\"PowerUpOneTurn\\\", \\\"param\\\":{\\\"additionPower\\\":\\\"2\\\"} }\"]";
        
        return data;
    }

    ChessmanData testData2(int amount) {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "HandGift";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        // The same double-encoded format is used under the "components" key; each element also
        // gives a type, here a DidEnterBattlefield Wounded component with damage "1".
        data.components[1].param["components"] = "[\"{ \\\"type\\\":\\\"DidEnterBattlefield\\\", \\\"name\\\":\\\"Wounded\\\", \\\"param\\\":{\\\"damage\\\":\\\"1\\\"} }\"]";
        
        return data;
    }

    ChessmanData testData3(int amount) {
        ChessmanData data = defaultChessmanData();
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
        data.components[1].name = "HandGift";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = amount.ToString();
        // Three condition elements this time; the Chaos element has no param object.
        data.components[1].param["conditions"] = "[\"{ \\\"name\\\":\\\"PowerUpOneTurn\\\", \\\"param\\\":{\\\"additionPower\\\":\\\"2\\\"} }\", \"{ \\\"name\\\":\\\"HpUpOneTurn\\\", \\\"param\\\":{\\\"additionMaxHp\\\":\\\"1\\\"} }\", \"{ \\\"name\\\":\\\"Chaos\\\" }\"]";
        // Both keys are set on one HandGift component, so a single play gives conditions and
        // components together.
        data.components[1].param["components"] = "[\"{ \\\"type\\\":\\\"DidEnterBattlefield\\\", \\\"name\\\":\\\"Wounded\\\", \\\"param\\\":{\\\"damage\\\":\\\"1\\\"} }\", \"{ \\\"type\\\":\\\"DidEnterBattlefield\\\", \\\"name\\\":\\\"Absorb\\\", \\\"param\\\":{\\\"amount\\\":\\\"1\\\"} }\"]";
        
        return data;
    }
}
