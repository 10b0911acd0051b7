/// <summary>
/// Checks that a chessman's summon action can be played only when the battlefield is covered by
/// enchantments whose "CanSummonByTag" condition names a tag the chessman carries. Each case resets
/// the battlefield and puts a "tag_sea" enchantment of a chosen camp on every cell. It then deals
/// one "MoveToBattlefield" chessman into a hand and compares canPlay() on its first action with the
/// expected result. The cases run in sequence and each is awaited, because they share one
/// battlefield and the players' hands.
/// </summary>
public class TestCanSummonByTag : GamePlayTestScript {
    public override System.Collections.IEnumerator startTest() {
        // wait for battle start
        yield return waitForState("heroIdle");


        startTestCaseGroup("base test");
        yield return StartCoroutine(testNoTags());
        yield return StartCoroutine(testNoCorrectTag());
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Neutral, DCPlayer.Camp.Hero));
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Neutral, DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Dungeon, DCPlayer.Camp.Hero));
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Dungeon, DCPlayer.Camp.Dungeon));
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Hero, DCPlayer.Camp.Hero));
        yield return StartCoroutine(testCorrectTag(DCPlayer.Camp.Hero, DCPlayer.Camp.Dungeon));
        endTestCaseGroup();



        yield return pass("heroIdle");
    }

    /// <summary>
    /// Places one enchantment per cell by walking every column x in [0, columnNum) and every row y
    /// in [0, rowNum); a 5 by 4 board gets 20 enchantments. Each cell gets its own EnchantmentData
    /// from a fresh enchantmentData call.
    /// </summary>
    void createEnchantmentFull(DCPlayer.Camp camp, string tagName) {
        for (int x = 0; x < gm.bf.columnNum; ++x) {
            for (int y = 0; y < gm.bf.rowNum; ++y) {
                createEnchantment(enchantmentData(tagName), new UnityEngine.Vector3(x, y), camp);
            }
        }
    }

    System.Collections.IEnumerator testNoTags() {
        resetBattlefield();
        createEnchantmentFull(DCPlayer.Camp.Hero, "tag_sea");
        var handData = new System.Collections.Generic.List<ChessmanData>();
        handData.Add(moveToBattiefieldData());
        // The second argument is null, so only the first list is supplied here.
        resetHeroHand(handData, null);
        yield return heroDrawFullHand();

        // The first IChessmanAction of the only hand card is the MoveToBattlefield component built
        // by moveToBattiefieldData.
        var action = gm.hero.hand[0].getComponents<IChessmanAction>()[0];
        test(action.canPlay(), false, "cannot summon since chessman doesn't have any tag");
    }

    System.Collections.IEnumerator testNoCorrectTag() {
        resetBattlefield();
        createEnchantmentFull(DCPlayer.Camp.Hero, "tag_sea");
        var handData = new System.Collections.Generic.List<ChessmanData>();
        // Neither "tag_a" nor "tag_b" equals the enchantments' "tag_sea", so the chessman has tags
        // but none that match.
        handData.Add(moveToBattiefieldData("tag_a", "tag_b"));
        resetHeroHand(handData, null);
        yield return heroDrawFullHand();

        var action = gm.hero.hand[0].getComponents<IChessmanAction>()[0];
        test(action.canPlay(), false, "cannot summon since chessman doesn't have a correct tag");
    }

    /// <summary>
    /// The enchantment camp and the chessman camp vary independently. The six calls in startTest
    /// pair Neutral, Dungeon and Hero enchantments with Hero and Dungeon chessmen, and every pair
    /// expects true.
    /// </summary>
    System.Collections.IEnumerator testCorrectTag(DCPlayer.Camp enchantmentCamp, DCPlayer.Camp chessmanCamp) {
        resetBattlefield();
        createEnchantmentFull(enchantmentCamp, "tag_sea");
        var handData = new System.Collections.Generic.List<ChessmanData>();
        handData.Add(moveToBattiefieldData("tag_sea"));
        IChessmanAction action = null;
        if (chessmanCamp == DCPlayer.Camp.Hero) {
            resetHeroHand(handData, null);
            yield return heroDrawFullHand();
            action = gm.hero.hand[0].getComponents<IChessmanAction>()[0];
        } else if (chessmanCamp == DCPlayer.Camp.Dungeon) {
            resetDungeonHand(handData, null);
            // The dungeon branch has no draw helper; it waits on pass("heroIdle") before it reads
            // gm.dungeon.hand[0].
            yield return pass("heroIdle");
            action = gm.dungeon.hand[0].getComponents<IChessmanAction>()[0];
        } else {
            // A Neutral chessman camp is reported through error, and the coroutine ends before any
            // test call.
            error("chessman doesn't support camp " + chessmanCamp);
            yield break;
        }

        test(action.canPlay(), true, "can summon with correct tag for all camp");
    }
    /// <summary>
    /// With no arguments, C# params gives an empty array, so testNoTags builds a chessman with zero
    /// tags rather than a null tag list.
    /// </summary>
    ChessmanData moveToBattiefieldData(params string[] tags) {
        var data = defaultChessmanData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        data.tag = tags;
        return data;
    }

    EnchantmentData enchantmentData(string tagName) {
        var data = defaultEnchantmentData();
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "CanSummonByTag";
        data.conditions[0].param = new System.Collections.Generic.Dictionary<string, string>();
        data.conditions[0].param["tag"] = tagName;
        return data;
    }
}
