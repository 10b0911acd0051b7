/// <summary>
/// Checks how battlefield enchantments are added, replaced and destroyed by counting "on
/// enchantment change" notifications, which onEnchantmentChange adds to the shared eventCount
/// field. Each case resets the battlefield and the counter, subscribes, places an enchantment at a
/// fixed point and waits one second. It then compares eventCount and the enchantment found at that
/// point as the game is advanced through "battleStart" and "heroIdle". Every case unsubscribes at
/// its end, and the cases must run one after another because they share the battlefield and the
/// counter. The enchantment data comes from defaultData, with a different replace method or an
/// added "DestroyOnStageStart" component.
/// </summary>
public class TestDestroyOnStageStart : GamePlayTestScript {
    /// <summary>
    /// Holds the number of notifications received since the last resetEventCounter; only
    /// onEnchantmentChange and resetEventCounter write it.
    /// </summary>
    int eventCount = 0;
    public override System.Collections.IEnumerator startTest() {
        // wait for battle start
        yield return waitForState("heroIdle");

        startTestCaseGroup("base test");
        yield return StartCoroutine(testDefault());
        yield return StartCoroutine(testOneTurnHero());
        yield return StartCoroutine(testOneTurnDungeon());
        yield return StartCoroutine(testOneTurnNeutral());
        endTestCaseGroup();

        startTestCaseGroup("test replace");
        yield return StartCoroutine(testReplace1());
        yield return StartCoroutine(testReplace2());
        yield return StartCoroutine(testReplace3());
        yield return StartCoroutine(testReplace4());
        endTestCaseGroup();

        startTestCaseGroup("test life turn");
        yield return StartCoroutine(testLifeTurn());
        endTestCaseGroup();
        yield return pass("heroIdle");
    }

    /// <summary>
    /// The default enchantment has no components, so passing "heroIdle" neither removes it nor
    /// raises another event; the count stays at 1.
    /// </summary>
    System.Collections.IEnumerator testDefault() {
        resetBattlefield();
        resetEventCounter();
        // The subscription is made before createEnchantment, so the placement itself is counted as
        // the first event.
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);

        UnityEngine.Vector3 point = new UnityEngine.Vector3(2, 2);
        Enchantment enchantment = createEnchantment(defaultData(), point, DCPlayer.Camp.Neutral);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be in correct position");

        yield return pass("heroIdle");
        test(eventCount, 1, "no event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be there");

        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// A Hero-camp one-turn enchantment outlives passing "battleStart" with the count still 1. By
    /// the next "heroIdle" it is gone and the count is 2, one add plus one remove.
    /// </summary>
    System.Collections.IEnumerator testOneTurnHero() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(1, 1);
        Enchantment enchantment = createEnchantment(oneTurnData(), point, DCPlayer.Camp.Hero);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be in correct position");

        yield return pass("battleStart");
        test(eventCount, 1, "Do not destroy on battle start");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be there while battle start");

        yield return waitForState("heroIdle");
        test(eventCount, 2, "should receive one more event since enchantment was removed");
        test(gm.bf.enchantmentController.getEnchantment(point), null, "Enchantment should be removed");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// A Dungeon-camp one-turn enchantment is already removed when pass("battleStart") returns, so
    /// the count is 2 at that point rather than at heroIdle.
    /// </summary>
    System.Collections.IEnumerator testOneTurnDungeon() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(1, 1);
        Enchantment enchantment = createEnchantment(oneTurnData(), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be in correct position");

        yield return pass("battleStart");
        test(eventCount, 2, "should receive one more event since enchantment was removed on dungeon start state");
        test(gm.bf.enchantmentController.getEnchantment(point), null, "Enchantment should be removed");

        // Waiting for "heroIdle" before unsubscribing returns the game to the state in which every
        // other case begins.
        yield return waitForState("heroIdle");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// A Neutral-camp one-turn enchantment is expected to behave like the Dungeon one: it is
    /// removed by the time "battleStart" is passed.
    /// </summary>
    System.Collections.IEnumerator testOneTurnNeutral() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(1, 1);
        Enchantment enchantment = createEnchantment(oneTurnData(), point, DCPlayer.Camp.Neutral);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be in correct position");

        yield return pass("battleStart");
        test(eventCount, 2, "neutral enchantment was removed on dungeon start state");
        test(gm.bf.enchantmentController.getEnchantment(point), null, "Enchantment should be removed");

        yield return waitForState("heroIdle");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// Places an Eternal enchantment over another Eternal one at the same point; the second one
    /// replaces the first.
    /// </summary>
    System.Collections.IEnumerator testReplace1() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(2, 2);
        Enchantment e0 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Eternal), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), e0, "enchantment should be in correct position");

        // Placing e1 over e0 raises a remove for e0 and an add for e1. Together with the first
        // add, the count goes 1 + 1 + 1 = 3.
        Enchantment e1 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Eternal), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 3, "Should receive two events : remove, add");
        test(gm.bf.enchantmentController.getEnchantment(point), e1, "enchantment should be in correct position");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// Same check as testReplace1 with Overwritable over Overwritable; the expected trace is again
    /// add, remove, add, for a count of 3.
    /// </summary>
    System.Collections.IEnumerator testReplace2() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(2, 2);
        Enchantment e0 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Overwritable), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), e0, "enchantment should be in correct position");

        Enchantment e1 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Overwritable), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 3, "Should receive two events : remove, add");
        test(gm.bf.enchantmentController.getEnchantment(point), e1, "enchantment should be in correct position");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// Eternal placed over Overwritable is expected to replace it, with the count going from 1 to
    /// 3.
    /// </summary>
    System.Collections.IEnumerator testReplace3() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(2, 2);
        Enchantment e0 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Overwritable), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), e0, "enchantment should be in correct position");

        Enchantment e1 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Eternal), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 3, "Should receive two events : remove, add");
        test(gm.bf.enchantmentController.getEnchantment(point), e1, "enchantment should be in correct position");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// The reverse case, Overwritable onto Eternal, is only queried through canPlaceOn and never
    /// placed, so eventCount is not checked again and e0 stays.
    /// </summary>
    System.Collections.IEnumerator testReplace4() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(2, 2);
        Enchantment e0 = createEnchantment(replaceData(Enchantment.ReplaceMethod.Eternal), point, DCPlayer.Camp.Dungeon);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), e0, "enchantment should be in correct position");

        var overwritableData = replaceData(Enchantment.ReplaceMethod.Overwritable);
        bool canReplace = gm.bf.enchantmentController.canPlaceOn(overwritableData, point);
        test(canReplace, false, "Overwritable cannot replace Eternal");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// With lifeTurn 2, the first "battleStart" leaves the enchantment in place with the count at
    /// 1. After the next "heroIdle" and a second "battleStart" it is removed and the count reaches
    /// 2.
    /// </summary>
    System.Collections.IEnumerator testLifeTurn() {
        resetBattlefield();
        resetEventCounter();
        Quaritix.NotificationCenter.DefaultCenter().onNotification("on enchantment change", null, onEnchantmentChange);
        UnityEngine.Vector3 point = new UnityEngine.Vector3(1, 1);
        Enchantment enchantment = createEnchantment(lifeTurnData(2), point, DCPlayer.Camp.Neutral);

        yield return new UnityEngine.WaitForSeconds(1f);
        test(eventCount, 1, "Should reveice OnEnchantmentChange event");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "enchantment should be in correct position");

        yield return pass("battleStart");
        test(eventCount, 1, "do nothing while enchantment still life");
        test(gm.bf.enchantmentController.getEnchantment(point), enchantment, "still life");

        yield return waitForState("heroIdle");
        yield return pass("battleStart");
        test(eventCount, 2, "neutral enchantment was removed on dungeon start state");
        test(gm.bf.enchantmentController.getEnchantment(point), null, "Enchantment should be removed");

        yield return waitForState("heroIdle");
        Quaritix.NotificationCenter.DefaultCenter().offNotification("on enchantment change", onEnchantmentChange);
    }

    /// <summary>
    /// Counts every "on enchantment change" notification, whatever its sender or moreInfo, and
    /// returns true from the handler.
    /// </summary>
    bool onEnchantmentChange(string notification, object sender, System.Collections.Generic.Dictionary<string, object> moreInfo) {
        eventCount += 1;
        return true;
    }

    void resetEventCounter() {
        eventCount = 0;
    }

    /// <summary>
    /// Base data: id "0", Overwritable, and null components and conditions, so a plain enchantment
    /// has no stage behaviour. The builders below start from it and change single fields.
    /// </summary>
    EnchantmentData defaultData() {
        EnchantmentData data = new EnchantmentData();
        data.id = "0";
        data.spriteName = "enchantment default";
        data.replaceMethod = Enchantment.ReplaceMethod.Overwritable;
        data.components = null;
        data.conditions = null;
        return data;
    }

    EnchantmentData replaceData(Enchantment.ReplaceMethod replaceMethod) {
        var data = defaultData();
        data.replaceMethod = replaceMethod;
        return data;
    }

    /// <summary>
    /// Adds one StageStart component named "DestroyOnStageStart". Its param dictionary is created
    /// empty so that lifeTurnData can write a key into it.
    /// </summary>
    EnchantmentData oneTurnData() {
        EnchantmentData data = defaultData();
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.StageStart;
        data.components[0].name = "DestroyOnStageStart";
        data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
        return data;
    }

    EnchantmentData lifeTurnData(int lifeTurn) {
        var data = oneTurnData();
        // The turn count is stored as a string, so 2 becomes "2".
        data.components[0].param["lifeTurn"] = lifeTurn.ToString();
        return data;
    }
}
