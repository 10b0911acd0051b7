/*
 * Gameplay finite-state-machine states and input steps for a battle. GPInitState builds both
 * players, the chests and the dungeon strategy from the dungeon data, then moves the machine to
 * "initMarch" once the resource pool is ready. GPInitMarchState runs one coroutine chain that lays
 * out frames, castles, enchantments and dungeon units, shows the opening tutorial dialogs, draws
 * the hero's hand and may offer a server-backed redraw before it ends the turn. The turn states
 * start castle turns and animate the active side's name glow, and the UI states switch player
 * input off or on. The Step classes are per-object handlers that show action areas, open the skill
 * dialog or forward selections to a chessman action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Quaritix;

/// <summary>
/// Opening sequence of a battle: enter starts coFlow, the coroutines and dialog callbacks set
/// isFinished, and update turns that flag into a single endTurn call on the next frame.
/// </summary>
public class GPInitMarchState : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        isFinished = false;
        gm = owner;

        // A negative redrawCount marks the redraw as still unused; clickStart later stores 0, so a
        // reloaded battle comes back in with canRedraw false.
        if (gm.dungeonData.redrawCount < 0) {
            canRedraw = true;
        } else {
            canRedraw = false;
        }

        gm.StartCoroutine(coFlow());
    }

    public void update (GamePlayManager owner) {
        if (isFinished) {
            isFinished = false;
            gm.endTurn();
        }
    }

    public void exit (GamePlayManager owner) {
        // Releases the UI hold that GPInitState.enter placed with gm.holdUI.
        gm.releaseUI();
    }

    #endregion

    private GamePlayManager gm;
    private bool isFinished;

    /// <summary>
    /// Position in battleStartInfo of the dialog now on screen; it is advanced only by
    /// onClickButtonStartInfo.
    /// </summary>
    private int currentStartInfoIndex;
    /// <summary>
    /// Raised only after the last start-info dialog has closed; coShowBattleStartInfo polls it
    /// every frame.
    /// </summary>
    private bool battleStartInfoOK;

    /// <summary>
    /// Set by didDrawChessman when a draw or redraw has finished; the draw coroutines wait on it
    /// frame by frame.
    /// </summary>
    private bool drawDone;

    private bool canRedraw;

    /// <summary>
    /// Each phase is started with StartCoroutine and yielded, so it finishes before the next
    /// begins: frames, music, castles, enchantments, dungeon units, the start-info dialogs and then
    /// the hero's draw.
    /// </summary>
    IEnumerator coFlow () {
        yield return gm.StartCoroutine(coShowFrames());
        gm.playMusic();
        yield return gm.StartCoroutine(coPlaceCastle());
        yield return gm.StartCoroutine(coPlaceEnchantments());
        yield return gm.StartCoroutine(coPlaceDungeonInitChessman());
        yield return gm.StartCoroutine(coShowBattleStartInfo());
        yield return gm.StartCoroutine(coHeroDrawChessman());
    }

    IEnumerator coShowFrames () {
        yield return new WaitForSeconds(0.3f);
        yield return gm.StartCoroutine(gm.uiController.showFrames());
        gm.hero.campHp = gm.hero.campHp;
        gm.dungeon.campHp = gm.dungeon.campHp;
    }

    IEnumerator coPlaceDungeonInitChessman () {
        // Dungeon units start only after castles and enchantments are in place. A missing or empty
        // list skips this phase with no wait at all.
        DungeonChessmanStartData[] startPoints = gm.dungeonData.startPoints;
        if (startPoints == null || startPoints.Length == 0) yield break;
        ResourceLoader rl = ResourceLoader.instance;
        ChessmanFactory cf = ChessmanFactory.instance;
        for (int i = 0, cnt = startPoints.Length; i < cnt; ++i) {
            Vector3 p = startPoints[i].point;
            ChessmanData data = rl.getChessmanData(startPoints[i].id);
            if (!String.IsNullOrEmpty(startPoints[i].customize)) {
                // A non-empty customize string is parsed as ChessmanData JSON and merged over the
                // loaded data, so one unit id can appear on the map with altered values.
                data = ChessmanData.overwrite(data, JsonData<ChessmanData>.convertFromJson(startPoints[i].customize));
            }
            Chessman c = cf.createChessman(data, gm.bf.unitFolder, startPoints[i].camp);
            if (gm.bf.unitController.tryAddUnit(c, p)) {
                NGUITools.SetActiveSelf(c.gameObject, true);
                gm.uiController.fallingChessman(c, p);
                // The 0.6 s pause follows only a successful placement, so cells that are refused
                // cost no time; they only log an error.
                yield return new WaitForSeconds(0.6f);
            } else {
                Debug.LogError("[GPInitMarchState][coPlaceDungeonInitChessman] Cannot add unit to " + p);
            }
        }
        yield return new WaitForSeconds(0.3f);
        yield return null;
    }

    IEnumerator coPlaceCastle () {
        CastleData[] castles = gm.dungeonData.castles;
        CastleData defaultCastle = gm.dungeonData.defaultCastle;
        Vector3 p;
        GamePlayCastle castle;

        // Explicit castles are summoned one by one with a 0.3 s gap. A castle that tryAddCastle
        // refuses gets no animation and no wait.
        if (castles != null && castles.Length > 0) {
            for (int i = 0, cnt = castles.Length; i < cnt; ++i) {
                CastleData d = castles[i];
                p = d.point;
                castle = gm.prefabCenter.createCastle();
                castle.init(d);
                if (gm.bf.castleController.tryAddCastle (castle, p)) {
                    gm.StartCoroutine (gm.uiController.summonCastle (castle, p));
                    yield return new WaitForSeconds (0.3f);
                }
            }
            yield return new WaitForSeconds(0.3f);
        }

        // Every cell that is still empty gets a castle built from defaultCastle. Its point field
        // is overwritten with each cell before init, and cells are visited row by row with x as
        // column and y as row. For a 3×2 board the points run (0,0,0), (1,0,0), (2,0,0), (0,1,0)
        // and so on. These summons are not staggered, and a single 0.1 s wait follows the whole
        // loop.
        if (defaultCastle != null) {
            for (int r = 0; r < gm.bf.rowNum; ++r) {
                for (int c = 0; c < gm.bf.columnNum; ++c) {
                    p = new Vector3(c, r, 0);
                    if (!gm.bf.castleController.tryGetCastle(p, out castle)) {
                        defaultCastle.point = p;
                        castle = gm.prefabCenter.createCastle();
                        castle.init(defaultCastle);
                        gm.bf.castleController.tryAddCastle(castle, p);
                        gm.StartCoroutine(gm.uiController.summonCastle(castle, p));
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

    IEnumerator coPlaceEnchantments () {
        ResourceLoader rl = ResourceLoader.instance;
        EnchantmentStartData[] enchantmentStartData = gm.dungeonData.enchantments;
        if (enchantmentStartData != null) {
            for (int i = 0; i < enchantmentStartData.Length; ++i) {
                EnchantmentData d = rl.getEnchantmentData(enchantmentStartData[i].id);
                // An enchantment is created only where canPlaceOn accepts it; its local position
                // comes from the grid point at depth 0. The show animations run in parallel, and
                // one 0.5 s wait covers them all.
                if (gm.bf.enchantmentController.canPlaceOn(d, enchantmentStartData[i].point)) {
                    Vector3 localPosition = gm.bf.pointToLocalPosition(enchantmentStartData[i].point, 0.0f);
                    Enchantment e = Enchantment.createEnchantment(
                        d, gm.bf.enchantmentFolder, localPosition, enchantmentStartData[i].camp);
                    gm.bf.enchantmentController.placeOn(e, enchantmentStartData[i].point);
                    gm.StartCoroutine(e.show());
                }
            }
            yield return new WaitForSeconds(0.5f);
        } else {
            yield return null;
        }
    }

    IEnumerator coShowBattleStartInfo () {
        // With no info strings the phase ends at once; otherwise the first dialog opens and the
        // coroutine idles until didCloseButtonStartInfo sets battleStartInfoOK.
        if (gm.dungeonData.battleStartInfo == null || gm.dungeonData.battleStartInfo.Length == 0) yield break;
        currentStartInfoIndex = 0;
        battleStartInfoOK = false;
        showBattleStartInfo(currentStartInfoIndex);
        do {
            yield return null;
        } while (!battleStartInfoOK);
    }

    private void showBattleStartInfo (int index) {
        DCLocalization lang = DCLocalization.instance;
        List<ButtonInfo> btns = new List<ButtonInfo>();
        ButtonInfo btnYes = new ButtonInfo();
        // Only the last entry gets an "ok" button; the others get "next". With three entries,
        // indices 0 and 1 show next and index 2 shows ok.
        if (index == gm.dungeonData.battleStartInfo.Length - 1) {
            btnYes.buttonText = lang.Get("dialog_btn_ok");
        } else {
            btnYes.buttonText = lang.Get("dialog_btn_next");
        }
        btnYes.callback = onClickButtonStartInfo;
        btns.Add(btnYes);
        string msg;
        // An empty key falls back to showing the bare index as the message.
        if (gm.dungeonData.battleStartInfo.Length > index && !String.IsNullOrEmpty(gm.dungeonData.battleStartInfo[index])) {
            msg = lang.Get(gm.dungeonData.battleStartInfo[index], true);
        } else {
            msg = index.ToString();
        }
        var dialog = gm.uiController.dialogController.showLargeDialog(
            (ChessmanData)null, lang.Get("tutorial_guide"), msg, btns, true);
        dialog.portraitChessman.useTutorialGuide();
    }

    private void onClickButtonStartInfo () {
        // Every click advances the index. Once it passes the end, as when three entries reach
        // index 3, the top dialog is hidden and didCloseButtonStartInfo runs after it closes; any
        // earlier click opens the next dialog instead.
        ++currentStartInfoIndex;

        if (currentStartInfoIndex >= gm.dungeonData.battleStartInfo.Length) {
            gm.uiController.dialogController.hideTopDialogThen(
                didCloseButtonStartInfo
            );
        } else {
            showBattleStartInfo(currentStartInfoIndex);
        }
    }

    private void didCloseButtonStartInfo () {
        battleStartInfoOK = true;
    }

    /// <summary>
    /// validateHeroHand is the draw callback, so drawDone turns true only after the hand has been
    /// checked and any forced redraw has finished. After that, canRedraw leads to the redraw offer,
    /// a puzzle mission gets the same dialog with only the start button, and any other battle
    /// finishes at once.
    /// </summary>
    IEnumerator coHeroDrawChessman () {
        drawDone = false;
        gm.hero.drawFullChessman(gm, validateHeroHand);
        do {
            yield return null;
        } while (!drawDone);

        if (canRedraw) {
            // The start button is rebound to reopen the redraw dialog, so after clickView the
            // player can come back to the choice.
            EventDelegate.Set(gm.uiController.startButton.onClick, () => {showRedrawDialog("bf_redraw_desc");});
            showRedrawDialog("bf_redraw_desc");
        } else if (gm.getBattlefieldData() != null && gm.getBattlefieldData().missionType == MissionPostman.MissionType.puzzle) {
            showRedrawDialog("bf_puzzle_start_desc");
        } else {
            isFinished = true;
        }
    }

    /// <summary>
    /// Decides whether the first hand is kept. With two or fewer cards it is always kept. Otherwise
    /// only slots 0 and 1 are examined: if every non-null card among them has no playable action,
    /// the hand is redrawn once. Example: slots 0 and 1 both unplayable gives 2 == 2, so it
    /// redraws; one playable card gives 2 vs 1, so it keeps the hand. If both slots are null, the
    /// counts are 0 == 0, which also redraws.
    /// </summary>
    private void validateHeroHand () {
        int stackCount = 0;
        for (int i = 0, cnt = gm.hero.hand.Count; i < cnt; ++i) {
            if (gm.hero.hand[i] != null) { ++stackCount; }
        }
        if (stackCount <= 2) {
            didDrawChessman();
            return;
        }

        int protectedCardCount = 0;
        stackCount = 0;
        for (int i = 0; i < 2; ++i) {
            Chessman dc = gm.hero.hand[i];
            if (dc != null) {
                ++stackCount;
                if (!canPlayChessman(dc)) {
                    ++protectedCardCount;
                }
            }
        }
        if (stackCount != protectedCardCount) {
            didDrawChessman();
            return;
        }

        // The forced redraw gets didDrawChessman as its callback rather than this method, so this
        // validation is not applied to the new hand.
        gm.hero.redrawFullChessman(gm, didDrawChessman, false);
    }

    /// <summary>
    /// True as soon as any IChessmanAction on the chessman reports canPlay; a chessman with no
    /// actions counts as unplayable.
    /// </summary>
    private bool canPlayChessman (Chessman c) {
        List<IChessmanAction> actions = c.getComponents<IChessmanAction>();
        if (actions.Count > 0) {
            for (int j = 0; j < actions.Count; ++j) {
                if (actions[j].canPlay ()) {
                    return true;
                }
            }
            return false;
        } else {
            return false;
        }
    }

    private void didDrawChessman () {
        drawDone = true;
        // The hand is saved after every completed draw, so battlefield data matches the cards now
        // in hand.
        gm.saveBattlefieldData();
    }

    private void showRedrawDialog (string descTextKey) {
        List<ChessmanData> list = new List<ChessmanData>();
        List<ButtonInfo> btns = new List<ButtonInfo>();
        // Null hand slots are kept as null entries so that dialog positions line up with hand
        // slots.
        for (int i = 0; i < gm.hero.hand.Count; ++i) {
            Chessman t = gm.hero.hand[i];
            if (t == null) {
                list.Add(null);
            } else {
                list.Add(t.getChessmanData());
            }
        }
        DCLocalization lang = DCLocalization.instance;
        var title = lang.Get("bf_redraw_title");
        string desc = null;
        var btnNo = new ButtonInfo();
        btnNo.buttonText = lang.Get("bf_btn_dont_redraw");
        btnNo.buttonColor = Dialog.ButtonColor.Red;
        btnNo.callback = clickStart;
        // While the dialog is open, the start button, pass tip and battlefield input are switched
        // off; clickView turns them back on.
        NGUITools.SetActiveSelf(gm.uiController.startButton.gameObject, false);
        gm.uiController.hidePassTip();
        disableClickBattlefield();
        // With a redraw left, the dialog offers both buttons and a view-battlefield button.
        // Otherwise, as in a puzzle start or after a redraw, only the red start button is shown.
        if (canRedraw) {
            desc = lang.Get(descTextKey);
            var btnYes = new ButtonInfo();
            btnYes.buttonText = lang.Get("bf_btn_redraw");
            btnYes.callback = clickRedraw;
            btns.Add(btnNo);
            btns.Add(btnYes);
            var d = gm.uiController.dialogController.showBattleRedrawDialog(list, title, desc, btns, true);
            EventDelegate.Set(d.viewBattlefieldButton.onClick, clickView);
        } else {
            desc = lang.Get(descTextKey);
            btns.Add(btnNo);
            gm.uiController.dialogController.showBattleRedrawDialog(list, title, desc, btns, false);
        }
    }

    /// <summary>
    /// Accepts the current hand. A negative count is set to 0 so the saved battle records the
    /// redraw as no longer available, then isFinished lets update end the turn.
    /// </summary>
    private void clickStart () {
        this.gm.uiController.dialogController.hideTopDialog();
        BattlefieldData battlefieldData = gm.getBattlefieldData();
        if (gm.dungeonData.redrawCount < 0) {
            gm.dungeonData.redrawCount = 0;
        }
        battlefieldData.dungeonData.redrawCount = gm.dungeonData.redrawCount;
        gm.saveBattlefieldData(battlefieldData);
        isFinished = true;
    }

    private void clickRedraw () {
        gm.uiController.dialogController.hideTopDialog();
        gm.uiController.dialogController.showConnecting();
        BattlefieldData battlefieldData = gm.getBattlefieldData();
        // The server answers with the new redraw count through requestRedrawOK, or reports a
        // failure to handleRedrawError.
        MissionPostman.instance.requestRedraw(battlefieldData.battleId, requestRedrawOK, handleRedrawError);
    }

    private void clickView () {
        gm.uiController.dialogController.hideTopDialog();
        NGUITools.SetActiveSelf(gm.uiController.startButton.gameObject, true);
        gm.uiController.showPassTip();
        enableClickBattlefield();
    }


    private void requestRedrawOK (int redrawCount) {
        gm.uiController.dialogController.hideConnectionDialog();
        gm.StartCoroutine(startRedrawFlow(redrawCount));
    }

    /// <summary>
    /// gm.handleError receives clickRedraw and a fallback that closes the connection dialog and
    /// then starts with the current hand.
    /// </summary>
    private void handleRedrawError (ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        gm.handleError(errorCode, code, errorMessage,
            clickRedraw,
            () => {gm.uiController.dialogController.hideConnectionDialogThen(clickStart);});
    }

    /// <summary>
    /// Applies the server's redraw count, waits 0.5 s, redraws the full hand and waits for
    /// didDrawChessman. It then writes the ids of the hand followed by the stack into
    /// heroChessmanList, so the saved deck order reflects the redraw.
    /// </summary>
    IEnumerator startRedrawFlow (int redrawCount) {
        gm.dungeonData.redrawCount = redrawCount;

        BattlefieldData bd = gm.getBattlefieldData();

        yield return new WaitForSeconds(0.5f);

        drawDone = false;
        gm.hero.redrawFullChessman(gm, didDrawChessman, true);
        do {
            yield return null;
        } while (!drawDone);

        bd.dungeonData.redrawCount = redrawCount;
        List<string> list = new List<string>();
        for (int i = 0; i < gm.hero.hand.Count; ++i) {
            list.Add(gm.hero.hand[i].id);
        }
        for (int j = 0; j < gm.hero.stack.Count; ++j) {
            list.Add(gm.hero.stack[j].id);
        }
        bd.dungeonData.heroChessmanList = list.ToArray();
        gm.saveBattlefieldData(bd);

        // Clearing canRedraw makes the follow-up dialog offer only the start button, so a second
        // redraw cannot be chosen here.
        canRedraw  = false;
        showRedrawDialog("bf_redraw_finished_desc");
    }

    /// <summary>
    /// Counterpart of disableClickBattlefield; together they toggle battlefield input while the
    /// redraw dialog is hidden or shown.
    /// </summary>
    private void enableClickBattlefield () {
        GamePlayManager gm = GamePlayManager.instance;
        gm.uiController.enableBattlefieldUIEvent();
        gm.uiController.enableTopButton();
        gm.hero.releaseLeaderUI();
        gm.hero.enableHandChessmanDetail();

    }

    private void disableClickBattlefield () {
        GamePlayManager gm = GamePlayManager.instance;
        gm.uiController.disableBattlefieldUIEvent();
        gm.uiController.disableTopButton();
        gm.hero.holdLeaderUI();
        gm.hero.inactivateHandChessman();
    }
}
/// <summary>
/// Builds the battle state from gm.dungeonData: hero, dungeon, chests and strategy are all set up
/// inside enter, and update waits for the resource pool before it switches to "initMarch".
/// </summary>
public class GPInitState : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        isFinished = false;
        gm = owner;
        // Holds the UI for the whole opening; GPInitMarchState.exit releases it.
        gm.holdUI();
        // The dungeon's gameFlow replaces the manager's only when its Length exceeds 1.
        if (gm.dungeonData.gameFlow != null && gm.dungeonData.gameFlow.Length > 1.0f) {
            gm.gameFlow = gm.dungeonData.gameFlow;
        }
        // The system leader is set up only when the "system_hero" data can be loaded.
        ChessmanData systemHero = ResourceLoader.instance.getChessmanData("system_hero");
        if (systemHero != null)
            gm.hero.initSystemLeader(gm, systemHero);
        gm.hero.init(gm, DCPlayer.Camp.Hero, chessmanListToStackData(gm.dungeonData.heroLeaderList), chessmanListToStackData(gm.dungeonData.heroChessmanList), gm.dungeonData.playerMaxCampHp);
        string[] dungeonLeaderId = null;
        // The dungeon gets a leader list only when dungeonHeroId is set; otherwise
        // chessmanListToStackData turns the null into an empty list.
        if (!String.IsNullOrEmpty(gm.dungeonData.dungeonHeroId)) {
            dungeonLeaderId = new string[]{gm.dungeonData.dungeonHeroId};
            if (gm.dungeonData.dungeonHeroBehavior != null) {
                gm.dungeon.setDungeonHeroBehavior(gm.dungeonData.dungeonHeroBehavior);
            }
        }
        gm.dungeon.init(gm, DCPlayer.Camp.Dungeon, chessmanListToStackData(dungeonLeaderId), chessmanListToStackData(gm.dungeonData.dungeonChessmanList), gm.dungeonData.dungeonMaxCampHp);
        gm.dungeon.setDungeonStrategy(gm.dungeonData.dungeonStrategy);
        gm.bf.chestController.init(gm.dungeonData);
        isFinished = true;
    }

    public void update (GamePlayManager owner) {
        // The state change waits on both the finished flag and gm.resourcePool.isReady, so a slow
        // pool holds the battle in this state.
        if (isFinished && gm.resourcePool.isReady) {
            isFinished = false;
            gm.fsm.changeState("initMarch");
        }
    }

    public void exit (GamePlayManager owner) { }

    #endregion

    private GamePlayManager gm;
    private bool isFinished;
    private bool resourceLoaded;

    /// <summary>
    /// Maps ids to ChessmanData in order, one entry per id, using whatever getChessmanData returns;
    /// a null list yields an empty one.
    /// </summary>
    private List<ChessmanData> chessmanListToStackData (string[] idList) {
        if (idList == null)
            return new List<ChessmanData>();
        ResourceLoader loader = ResourceLoader.instance;
        List<ChessmanData> data = new List<ChessmanData>(idList.Length);
        for (int i = 0, cnt = idList.Length; i < cnt; ++i) {
            data.Add(loader.getChessmanData(idList[i]));
        }
        return data;
    }
}
/// <summary>
/// Battle turn phase: entering it only starts the castles' turn, and the state does nothing per
/// frame.
/// </summary>
public class GPTurnBattle : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        gm = owner;
        gm.bf.castleController.turnStart();
    }

    public void update (GamePlayManager owner) { }

    public void exit (GamePlayManager owner) { }
    #endregion

    private GamePlayManager gm;
}
/// <summary>
/// Dungeon turn: on entering it starts the castles' turn and flashes the dungeon name; exit fades
/// the glow and restores the plain sprite.
/// </summary>
public class GPTurnDungeon : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        gm = owner;
        showGlowName();
        gm.bf.castleController.turnStart();
    }

    public void update (GamePlayManager owner) { }

    public void exit (GamePlayManager owner) {
        hideGlowName();
    }
    #endregion

    private GamePlayManager gm;

    /// <summary>
    /// The glow is reset to full size and alpha, then scales to 2× while it fades to 0 over 0.5 s,
    /// and is deactivated when the tween set finishes. The name sprite stays on its glow version
    /// until hideGlowName.
    /// </summary>
    private void showGlowName () {
        float duration = 0.50f;
        Vector3 scale = Vector3.one * 2.0f;
        gm.dungeonName.spriteName = "dungeon glow";
        NGUITools.SetActiveSelf(gm.dungeonNameGlow.gameObject, true);
        gm.dungeonNameGlow.transform.localScale = Vector3.one;
        gm.dungeonNameGlow.alpha = 1.0f;
        TweenSet ts = TweenSet.create();
        ts.addTween(TweenScale.Begin(gm.dungeonNameGlow.gameObject, duration, scale));
        ts.addTween(TweenAlpha.Begin(gm.dungeonNameGlow.gameObject, duration, 0.0f));
        ts.onFinished += () => {
            NGUITools.SetActiveSelf(gm.dungeonNameGlow.gameObject, false);
        };
    }

    /// <summary>
    /// Fades a fresh full-alpha glow without scaling it, after swapping the name sprite back to the
    /// plain one.
    /// </summary>
    private void hideGlowName () {
        float duration = 0.50f;
        NGUITools.SetActiveSelf(gm.dungeonNameGlow.gameObject, true);
        gm.dungeonNameGlow.transform.localScale = Vector3.one;
        gm.dungeonNameGlow.alpha = 1.0f;
        gm.dungeonName.spriteName = "dungeon";
        TweenSet ts = TweenSet.create();
        ts.addTween(TweenAlpha.Begin(gm.dungeonNameGlow.gameObject, duration, 0.0f));
        ts.onFinished += () => {
            NGUITools.SetActiveSelf(gm.dungeonNameGlow.gameObject, false);
        };
    }
}
/// <summary>
/// Hero turn: the same pattern as GPTurnDungeon, applied to the player name and glow.
/// </summary>
public class GPTurnHero : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        gm = owner;
        showGlowName();
        gm.bf.castleController.turnStart();
    }

    public void update (GamePlayManager owner) { }

    public void exit (GamePlayManager owner) {
        hideGlowName();
    }
    #endregion

    private GamePlayManager gm;

    /// <summary>
    /// Resets the glow to scale 1 and alpha 1, then scales it to 2× while fading it out over 0.5 s;
    /// the object is switched off when the tweens end.
    /// </summary>
    private void showGlowName () {
        float duration = 0.50f;
        Vector3 scale = Vector3.one * 2.0f;
        gm.playerName.spriteName = "player glow";
        NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, true);
        gm.playerNameGlow.transform.localScale = Vector3.one;
        gm.playerNameGlow.alpha = 1.0f;
        TweenSet ts = TweenSet.create();
        ts.addTween(TweenScale.Begin(gm.playerNameGlow.gameObject, duration, scale));
        ts.addTween(TweenAlpha.Begin(gm.playerNameGlow.gameObject, duration, 0.0f));
        ts.onFinished += () => {
            NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, false);
        };
    }

    private void hideGlowName () {
        float duration = 0.50f;
        NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, true);
        gm.playerNameGlow.transform.localScale = Vector3.one;
        gm.playerNameGlow.alpha = 1.0f;
        gm.playerName.spriteName = "player";
        TweenSet ts = TweenSet.create();
        ts.addTween(TweenAlpha.Begin(gm.playerNameGlow.gameObject, duration, 0.0f));
        ts.onFinished += () => {
            NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, false);
        };
    }
}
/// <summary>
/// Blocks player input: battlefield events, the action and top buttons, the leader UI and the hand
/// all go inactive, and the pass tip is hidden.
/// </summary>
public class GPUIDisableState : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        owner.uiController.disableBattlefieldUIEvent();
        owner.uiController.disableActionButton();
        owner.uiController.disableTopButton();
        owner.hero.holdLeaderUI();
        owner.hero.inactivateHandChessman();
        owner.uiController.hidePassTip();
    }

    public void update (GamePlayManager owner) { }

    public void exit (GamePlayManager owner) { }

    #endregion
}
/// <summary>
/// Restores player input. How far the hand is unlocked depends on what was already played this
/// turn.
/// </summary>
public class GPUIEnableState : FSMState<GamePlayManager> {
    #region implemented abstract members of State

    public void enter (GamePlayManager owner) {
        owner.uiController.setTempFocus();
        owner.uiController.enableBattlefieldUIEvent();
        owner.uiController.enableActionButton();
        owner.uiController.enableTopButton();
        owner.hero.releaseLeaderUI();
        // A granted dual summon reopens the hand after a play and is used up here, so it allows
        // only one extra play.
        if (owner.hero.didPlayChessmanInTurn && owner.hero.canDualSummon) {
            owner.hero.activateHandChessman();
            owner.hero.canDualSummon = false;
        } else if (owner.hero.didPlayChessmanInTurn) {
            // 如果有出牌過，只可以查看，且不可以連續出牌
            owner.hero.enableHandChessmanDetail();
        } else {
            // 如果還沒有出牌，手牌可以拖動或查看
            owner.hero.activateHandChessman();
        }
        // The pass tip appears only when the hero has nothing left to do.
        if (owner.hero.canDoSomething()) {
            owner.uiController.hidePassTip();
        } else {
            owner.uiController.showPassTip();
        }
    }

    public void update (GamePlayManager owner) { }

    public void exit (GamePlayManager owner) { }

    #endregion
}
/// <summary>
/// Step for a chessman's battle info. Its first enter shows the combined action area as flags, and
/// the next enter hides the state again, so repeated selection toggles it.
/// </summary>
public class StepBattleinfo : Step {
    protected Chessman _chessman;
    protected List<GamePlayFlag> actionFlagList;
    protected bool isActionAreaShowed;

    protected GameObject _chessmanInDialog;

    /// <summary>
    /// Reports true only while no action area is shown.
    /// </summary>
    public override bool isStart () {
        return !isActionAreaShowed;
    }

    public override string stepName () {
        return "StepBattleinfo";
    }

    public override void enter () {
        List<Vector3> actionArea = getActionArea();
        // A second enter only clears the flag; the flags themselves are hidden by leave or quit.
        // An empty or missing area never counts as shown.
        if (isActionAreaShowed) {
            isActionAreaShowed = false;
        } else if (actionArea == null || actionArea.Count == 0) {
            isActionAreaShowed = false;
        } else {
            isActionAreaShowed = true;
            showActionArea(actionArea);
            GamePlayManager.instance.playConfirmSound();
        }
    }

    public override void leave (Step nextStep) {
        GamePlayManager.instance.prefabCenter.hideGamePlayFlags(actionFlagList);
    }

    public override void quit () {
        isActionAreaShowed = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.prefabCenter.hideGamePlayFlags(actionFlagList);
    }

    /// <summary>
    /// Collects the target points of every IUnitCombat component from the chessman's current point.
    /// The first component's list becomes the result and later lists are appended to it; with no
    /// components the result is null.
    /// </summary>
    protected List<Vector3> getActionArea () {
        List<Vector3> area = null;
        List<IUnitCombat> comps = _chessman.getComponents<IUnitCombat>();

        if (comps != null) {
            for (int i = 0, cnt = comps.Count; i < cnt; ++i) {
                if (area == null) {
                    area = comps[i].getActionArea(_chessman.point);
                } else {
                    area.AddRange(comps[i].getActionArea(_chessman.point));
                }
            }
        }
        return area;
    }

    protected void showActionArea (List<Vector3> actionArea) {
        GamePlayManager gm = GamePlayManager.instance;
        // One Action-style flag is fetched per point and kept in actionFlagList so that leave and
        // quit can hide the same set.
        actionFlagList = gm.prefabCenter.getGamePlayFlags(actionArea.Count, GamePlayFlag.Style.Action);
        GamePlayFlag flag;
        Vector3 origin = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
        for (int j = 0, cnt = actionArea.Count; j < cnt; ++j) {
            flag = actionFlagList[j];
            flag.point = actionArea[j];
            // Each flag animates from the chessman's local position to its own target cell.
            gm.uiController.showActionFlag(flag.gameObject, origin, gm.bf.pointToLocalPosition(flag.point, 0.0f));
        }
    }

    /// <summary>
    /// Builds the info text from component texts first, then condition texts, joined by blank
    /// lines. Entries with empty text are skipped, and when nothing remains the localized
    /// "battleinfo_nothing" text is used.
    /// </summary>
    protected String getDescription () {
        List<string> list = new List<string>();
        string text;

        ChessmanComponent[] components = _chessman.componentFolder.GetComponents<ChessmanComponent>();
        if (components != null) {
            for (int i = 0; i < components.Length; ++i) {
                text = getText(components[i]);
                if (!String.IsNullOrEmpty(text)) {
                    list.Add(text);
                }
            }
        }

        List<Condition> conditions = _chessman.cm.getConditions();
        if (conditions != null) {
            for (int i = 0, cnt = conditions.Count; i < cnt; ++i) {
                text = getText(conditions[i]);
                if (!String.IsNullOrEmpty(text)) {
                    list.Add(text);
                }
            }
        }

        string tip = String.Join("\n\n", list.ToArray());
        if (String.IsNullOrEmpty(tip)) {
            tip = DCLocalization.instance.Get("battleinfo_nothing");
        }
        return tip;
    }

    /// <summary>
    /// Title and description are joined by a newline. Either may be empty; when both are, the
    /// result is empty and getDescription drops it.
    /// </summary>
    protected string getText (IAddon addon) {
        string text = string.Empty;

        string title = addon.getBattleTitle();
        string desc = addon.getBattleDescription();

        if (!String.IsNullOrEmpty(title)) {
            text = text + title + "\n";
        }

        if (!String.IsNullOrEmpty(desc)) {
            text += desc;
        }

        return text;
    }

    /// <summary>
    /// Must be called before enter, since every other method reads _chessman.
    /// </summary>
    public void init (Chessman chessman) {
        _chessman = chessman;
    }

    void OnDestroy () {
        _chessman = null;
    }
}
/// <summary>
/// Step for a flagged target cell. It plays a confirm sound and hands enter, leave and quit to the
/// IChessmanAction given in init; isStart is always false.
/// </summary>
public class StepConfirmPoint : Step {
    public override bool isStart () {
        return false;
    }
    public override string stepName () {
        // The point comes from the GamePlayFlag on the same GameObject.
        GamePlayFlag flag = GetComponent<GamePlayFlag>();
        return "StepConfirmPoint : " + flag.point;
    }
    public override void enter () {
        GamePlayManager.instance.playReConfirmSound();
        _action.onEnterStep(this);
    }
    public override void leave (Step nextStep) {
        _action.onLeaveStep(nextStep);
    }
    public override void quit () {
        _action.onQuitStep();
    }
    public Vector3 getPoint () {
        GamePlayFlag flag = GetComponent<GamePlayFlag>();
        return flag.point;
    }
    public void init (IChessmanAction action) {
        _action = action;
    }

    void OnDestroy () {
        _action = null;
    }

    IChessmanAction _action;
}
/// <summary>
/// Step for selecting a hero chessman. It opens the skill dialog or forwards directly to a
/// chessman's only action.
/// </summary>
public class StepHandChessman : Step {
    private Chessman _chessman;

    public override string stepName () {
        return "StepHandChessman : " + _chessman.id;
    }
    public override bool isStart () {
        return true;
    }

    public override void enter () {
        GamePlayManager gm = GamePlayManager.instance;
        gm.playConfirmSound();
        _chessman.selectedLayout();
        List<IChessmanAction> actions = _chessman.getComponents<IChessmanAction>();
        // A chessman without actions cannot be handled, so the whole step chain is broken off.
        if (actions == null || actions.Count == 0) {
            Debug.LogError("[StepHandChessman][enter] Chessman doesn't have any ChessmanAction component");
            gm.stepController.breakSteps();
            return;
        }
        // Leaders always get the dialog, whatever their action count. Example: the second leader
        // has IndexOf 1, so the dialog index is 3.
        if (_chessman.type == Chessman.ChessmanType.Leader) {
            // 英雄 index > 1
            int index = gm.hero.leader.IndexOf(_chessman) + 2;
            openDialog(gm, actions, index);
        } else {
            // Hand units with two or more actions choose from the dialog; a single action takes
            // the step directly and skips the dialog.
            if (actions.Count >= 2) {
                // 手牌 index 從 0 開始
                int index = gm.hero.hand.IndexOf(_chessman);
                openDialog(gm, actions, index);
            } else {
                actions[0].onEnterStep(this);
            }
        }
    }
    public override void leave (Step nextStep) {
        closeDialog();
        // Forwarding happens only for a non-leader with exactly one action, the same case in which
        // enter handed the step to that action.
        if (_chessman.type != Chessman.ChessmanType.Leader) {
            List<IChessmanAction> actions = _chessman.getComponents<IChessmanAction>();
            if (actions.Count == 1) {
                actions[0].onLeaveStep(nextStep);
            }
        }
    }

    public override void quit () {
        closeDialog();
        if (_chessman.type != Chessman.ChessmanType.Leader) {
            List<IChessmanAction> actions = _chessman.getComponents<IChessmanAction>();
            if (actions.Count == 1) {
                actions[0].onQuitStep();
            }
        }
        // Puts the chessman back into battlefield or hand layout, undoing selectedLayout from
        // enter.
        if (_chessman.inBattle) {
            _chessman.battlefieldLayout(false);
        } else {
            _chessman.handLayout();
        }
    }

    #region Start Dloag
    /// <summary>
    /// Builds four parallel arrays, one slot per active action, and skips inactive ones. index is
    /// the slot in these arrays and can differ from i. Example: actions [inactive A, active B
    /// costing 3] with sp 2 puts B in slot 0, and since 3 ≥ 0 and 2 &lt; 3 it is marked Disabled. A
    /// negative cost is never disabled by sp.
    /// </summary>
    private void openDialog (GamePlayManager gm, List<IChessmanAction> actions, int handIndex) {
        List<SkillIcon.SkillType> skillTypes = new List<SkillIcon.SkillType>();
        List<string> icons = new List<string>();
        List<int> actionSPs = new List<int>();
        List<UEHSkillDialogIcon> skillDialogIcons = new List<UEHSkillDialogIcon>();
        for (int i = 0; i < actions.Count; ++i) {
            if (!(actions[i] as ChessmanComponent).isActive()) {
                continue;
            }
            actionSPs.Add(actions[i].actionSP());
            int index = actionSPs.Count - 1;
            if (actionSPs[index] >= 0 && _chessman.sp < actionSPs[index]) {
                skillTypes.Add(SkillIcon.SkillType.Disabled);
            } else {
                skillTypes.Add(actions[i].skillType());
            }
            icons.Add(actions[i].iconSpriteName());
            skillDialogIcons.Add(ScriptableObject.CreateInstance<UEHSkillDialogIcon>());
            skillDialogIcons[index].init(_chessman, actions[i], skillTypes[index]);
        }
        gm.uiController.showSkillDialog(handIndex, skillTypes.ToArray(), icons.ToArray(), actionSPs.ToArray(), skillDialogIcons.ToArray());
    }

    private void closeDialog () {
        GamePlayManager gm = GamePlayManager.instance;
        gm.uiController.hideSkillDialog();
    }
    #endregion

    /// <summary>
    /// Caches the Chessman on the same GameObject each time the component is enabled.
    /// </summary>
    void OnEnable () {
        _chessman = GetComponent<Chessman>();
    }

    void OnDestroy () {
        _chessman = null;
    }
}
/// <summary>
/// Step for a sacrifice target cell. It forwards enter, leave and quit to the action from init, and
/// the toggles go through ISacrificeAction.
/// </summary>
public class StepSacrificeUnit : Step {
    public override bool isStart () {
        return false;
    }
    public override string stepName () {
        GamePlayFlag flag = GetComponent<GamePlayFlag>();
        return "StepSacrificeUnit : " + flag.point;
    }
    public override void enter () {
        _action.onEnterStep(this);
    }
    public override void leave (Step nextStep) {
        _action.onLeaveStep(nextStep);
    }
    public override void quit () {
        _action.onQuitStep();
    }
    public Vector3 getPoint () {
        GamePlayFlag flag = GetComponent<GamePlayFlag>();
        return flag.point;
    }
    public void init (IChessmanAction action) {
        _action = action;
    }

    /// <summary>
    /// Finds the unit on this flag's cell. Selecting it returns the action's addOblation result,
    /// while deselecting removes it and always returns false. The action given to init is expected
    /// to implement ISacrificeAction.
    /// </summary>
    public bool toggleOblation (bool isSelected) {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman sacrifice = gm.bf.unitController.getChessman(getPoint());
        if (isSelected) {
            gm.playConfirmSound();
            return (_action as ISacrificeAction).addOblation(sacrifice);
        } else {
            gm.playCancelSound();
            (_action as ISacrificeAction).removeOblation(sacrifice);
            return false;
        }
    }

    void OnDestroy () {
        _action = null;
    }
    IChessmanAction _action;
}
