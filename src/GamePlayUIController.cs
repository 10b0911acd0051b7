/*
 * Drives the gameplay screen's UI layer: moving chessmen between hand-stack slots, dropping
 * chessmen and castles onto the battlefield, dialogs and tips, the top and pass buttons,
 * camera-free screen shakes, morale effects and the player, enemy and combat phase banners. Most
 * animations start NGUI tweens and either group them in a TweenSet, whose onFinished runs the
 * follow-up step, or wait a fixed number of seconds inside a coroutine that callers can yield on.
 * Shared state sits in GamePlayManager.instance (battlefield coordinates, resource pool, dialogs,
 * sounds). Local caches are the lazily built stack-slot dictionary, the battlefield center used
 * for falling start points and the pass button sprite. initActionButton must run before any other
 * pass-button method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamePlayUIController : DCBase 
{
    public AnimationCurve playChessmanPositionCurve {
        // Built fresh on every read, so a caller can change the returned curve without touching
        // anyone else's copy; it rises from 0 to 1 with flat tangents at both ends.
        get{ return new AnimationCurve(
                new Keyframe(0.0f, 0.0f, 0.0f, 0.0f),
                new Keyframe(1.0f, 1.0f, 0.0f, 0.0f)
            );
        }
    }
    public AnimationCurve playChessmanScaleCurve
    {
        get
        {
            // Rises quickly to 1 by time 0.3 (start tangent 2.5), then falls back to 0 at time 1,
            // for a scale that pops up and then shrinks away.
            return new AnimationCurve(
                new Keyframe(0.0f, 0.0f, 0.0f, 2.5f),
                new Keyframe(0.3f, 1.0f, 0.0f, 0f),
                new Keyframe(1.0f, 0.0f, -2.5f, 0.0f));
        }
    }
    public AnimationCurve playItemScalCurve
    {
        get
        {
            // Same rise as playChessmanScaleCurve, but it settles at 0.5 instead of 0, so the item
            // stays at half size at the end.
            return new AnimationCurve(
                new Keyframe(0.0f, 0.0f, 0.0f, 2.5f),
                new Keyframe(0.3f, 1.0f, 0.0f, 0f),
                new Keyframe(1.0f, 0.5f, -2.5f, 0.0f));
        }
    }

    // Parts of gameplay
    // =================================================
    public UIButton chestButton;
    public UIButton menuButton;
    public UISprite whiteMask;
    /// <summary>
    /// Scene references wired in the inspector; nothing in this class assigns them.
    /// </summary>
    public UltimateController ultimateController;
    public UIPanel gameplayPanel;

    // Frame
    public UIPanel framePanel;
    public GameObject topFrame;
    public GameObject bottomFrame;
    public GameObject battlefieldFrame;
    public GameObject TActiveTopFrame;
    public GameObject THideTopFrame;
    public GameObject TActiveBottomFrame;
    public GameObject THideBottomFrame;
    /// <summary>
    /// Each object here loses its UIAnchor once the frame intro in showFrames has finished, so its
    /// position stays fixed afterwards.
    /// </summary>
    public GameObject[] disableAnchorAfterFrameAnimation;

    // Battlefield UI
    public GameObject castleInfoTip;
    /// <summary>
    /// Shown alongside the redraw reminder dialog and hidden again by that dialog's OK button.
    /// </summary>
    public GameObject redrawTutorial;

    // Hand stack
    public enum StackIndex {
        /// <summary>
        /// Hand-stack slots: four chessman slots, two hero slots and Hide, the off-screen slot
        /// cards move from and back to.
        /// </summary>
        Chessman0, Chessman1, Chessman2, Chessman3, Hero0, Hero1, Hide
    }
    /// <summary>
    /// Marker objects whose transforms give each slot's position, rotation and scale;
    /// getStackDictionary maps StackIndex values to them.
    /// </summary>
    public GameObject TChessman0;
    public GameObject TChessman1;
    public GameObject TChessman2;
    public GameObject TChessman3;
    public GameObject THide;
    public GameObject THero0;
    public GameObject THero1;
    Dictionary<StackIndex, GameObject> _stackDictionary;
    Dictionary<StackIndex, GameObject> getStackDictionary() {
        // one time initialization
        if (_stackDictionary == null) {
            // The map is built on the first call from the current marker fields and then reused,
            // so later reassignments of the T* fields are not picked up.
            _stackDictionary = new Dictionary<StackIndex, GameObject>(7);
            _stackDictionary.Add(StackIndex.Chessman0, TChessman0);
            _stackDictionary.Add(StackIndex.Chessman1, TChessman1);
            _stackDictionary.Add(StackIndex.Chessman2, TChessman2);
            _stackDictionary.Add(StackIndex.Chessman3, TChessman3);
            _stackDictionary.Add(StackIndex.Hero0, THero0);
            _stackDictionary.Add(StackIndex.Hero1, THero1);
            _stackDictionary.Add(StackIndex.Hide, THide);
        }
        return _stackDictionary;
    }

    /// <summary>
    /// 同帧中只能对一个棋子使用
    /// </summary>
    public void moveStackChessman(Chessman chessman, bool fromHide, StackIndex toIndex, System.Action done, float duration, float delay) {
        // Layout is switched off first so the tween alone controls the transform. When coming from
        // Hide, the card first takes the Hide marker's scale so the tween grows it from hidden
        // size rather than from its current one.
        chessman.disabledLayout();
        if (fromHide) {
            GameObject hideObj = getStackDictionary()[StackIndex.Hide];
            chessman.transform.localScale = hideObj.transform.localScale;
        }
    
        GameObject p = getStackDictionary()[toIndex];
        // Slot Chessman3 gets its own depth, which it keeps after arrival because resetDepth is
        // skipped for it below; every other slot uses a temporary moving depth that is reset on
        // finish.
        if (toIndex == StackIndex.Chessman3) {
            chessman.chessman3Depth();
        } else {
            chessman.movingDepth();
        }

        // Tweens position, rotation and scale from the card's current transform to the target
        // marker's transform, eased in and out, after the given delay.
        TweenTransform tt = TweenTransform.Begin(chessman.gameObject, duration, chessman.transform, p.transform);
        tt.delay = delay;
        tt.method = UITweener.Method.EaseInOut;

        TweenSet tSet = TweenSet.create();
        tSet.addTween(tt);

        System.Action onFinished = () => {
            if (toIndex != StackIndex.Chessman3) {
                chessman.resetDepth();
            } 
            if (done != null) {
                done();
            }
        };
        // done runs only after the tween set reports completion, so a caller can chain the next
        // move from it; a null done is allowed.
        tSet.onFinished += () => { onFinished(); };
    }

    public void chessmanMoveBackToStack(Chessman chessman, StackIndex fromIndex, System.Action<Chessman> done, float duration, float delay) {
        // Mirror of moveStackChessman: the card always travels to the Hide slot, and the depth is
        // chosen by the slot it leaves. Chessman3 keeps its special depth during the move, but the
        // depth is reset for every slot on arrival.
        chessman.disabledLayout();
        if (fromIndex == StackIndex.Chessman3) {
            chessman.chessman3Depth();
        } else {
            chessman.movingDepth();
        }

        Transform targetPosition = getStackDictionary()[StackIndex.Hide].transform;

        TweenTransform tt = TweenTransform.Begin(chessman.gameObject, duration, chessman.transform, targetPosition);
        tt.delay = delay;
        tt.method = UITweener.Method.EaseInOut;

        TweenSet tSet = TweenSet.create();
        tSet.addTween(tt);

        System.Action onFinished = () =>
        {
            chessman.resetDepth();
            if (done != null) {
                // done receives the moved chessman so one callback can serve several cards.
                done(chessman);
            }
        };
        tSet.onFinished += () => { onFinished(); };
    }

    public float handChessmanPlayDuration(float distance, DCPlayer.Camp camp) {
        // Travel time grows with distance and is clamped. A hero card moving 300 units gets
        // 300/600 = 0.5, raised to 0.7; at 1200 units it gets 2.0, cut to 1.4. An enemy card
        // moving 600 units gets 600/800 = 0.75 seconds.
        if (camp == DCPlayer.Camp.Hero) {
            return Mathf.Clamp(distance / 600f, 0.7f, 1.4f);
        } else {
            return Mathf.Clamp(distance / 800f, 0.5f, 1.2f);
        }
    }

    public void showCoinRedrawTutorial(string descText, bool hasCheckBox) {

        GamePlayManager gm = GamePlayManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        List<ButtonInfo> buttons = new List<ButtonInfo>();
        ButtonInfo button = new ButtonInfo();
        button.buttonText = l10n.Get("dialog_btn_ok");
        // The OK button closes both the tutorial overlay and the dialog itself.
        button.callback = () => {
            NGUITools.SetActiveSelf(gm.uiController.redrawTutorial, false);
            gm.uiController.dialogController.hideTopDialog();
        };
        buttons.Add(button);

        if (hasCheckBox) {
            // The stored flag defaults to 1 (remind). A stored 0 means the player ticked "don't
            // show again", so the checkbox opens already ticked.
            bool isDisable = PlayerPrefs.GetInt("enable redraw remind", 1) == 0;
            DialogMedium dialog = gm.uiController.dialogController.showMediumDialog
                (l10n.Get("dialog_ttl_remind"),
                    descText,
                    l10n.Get("lbl_dont_show_again"), isDisable,
                    buttons, true);
            // Each toggle change writes the preference at once: ticked stores 0, unticked stores
            // 1.
            EventDelegate.Set(dialog.descToggle.onChange, () => {
                PlayerPrefs.SetInt("enable redraw remind", dialog.descToggle.value ? 0 : 1);
            });
        } else {
            gm.uiController.dialogController.showMediumDialog
                (l10n.Get("dialog_ttl_remind"),
                    descText,
                    buttons, true);
        }
        // The mask is turned off after the dialog has been shown, so the tutorial overlay enabled
        // next stays visible around it.
        gm.uiController.dialogController.hasMask = false;
        NGUITools.SetActiveSelf(gm.uiController.redrawTutorial, true);
    }

    public void showCastleInfoTip(GamePlayCastle castle) {

        GamePlayManager gm = GamePlayManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        ButtonInfo button = new ButtonInfo();
        button.buttonText = l10n.Get("dialog_btn_ok");
        button.callback = () => {
            NGUITools.SetActiveSelf(castleInfoTip, false);
            gm.uiController.dialogController.hideTopDialog();
        };
        buttons.Add(button);

        // The tip marker is placed on the castle's battlefield cell before the dialog opens.
        castleInfoTip.transform.localPosition = gm.bf.pointToLocalPosition(castle.point, 0);
        NGUITools.SetActiveSelf(castleInfoTip, true);
        DialogSmall dialog = dialogController.showSmallDialog(l10n.Get("bf_castle_info_tip"), buttons, true);
        // The dialog is moved so it does not cover the castle. Rows 0 and 1 put it at y 170, row 2
        // at y -195, and any other row at y -90.
        if (castle.point.y == 0 || castle.point.y == 1) {
            dialog.transform.localPosition = new Vector3(0, 170);
        } else if (castle.point.y == 2 ) {
            dialog.transform.localPosition = new Vector3(0, -195);
        } else {
            dialog.transform.localPosition = new Vector3(0, -90);
        }

        gm.uiController.dialogController.hasMask = false;
    }

    public TweenSet fallingChessman(Chessman chessman, Vector3 endPoint) {
        GamePlayManager gm = GamePlayManager.instance;
        // The card is given moving depth and hand layout before it falls, so it draws above the
        // board during the drop.
        chessman.movingDepth();
        chessman.handLayout();
        Vector3 endPosition = gm.bf.pointToLocalPosition(endPoint, 0f);

        TweenSet tSet = fallObject(chessman.gameObject, endPosition);
        // Once the fall lands, the chessman is told it entered the battlefield and a pooled "drop"
        // effect is placed at the landing spot. The set is returned so callers can attach further
        // handlers.
        tSet.onFinished += () => {
            chessman.didEnterBattlefield();
            GameObject dropEffect = gm.resourcePool.getNextObject("drop");
            dropEffect.placeIn(gm.bf.effectFolder, endPosition);
        };
        return tSet;
    }

    // =================================================

    public IEnumerator showFrames() {
        // Top and bottom frames slide to their active markers over 1 second. The battlefield frame
        // scales to one and fades in from 0 after a 0.5 second delay. The fade ends at 0.5 + 1.2 =
        // 1.7 seconds, so the 1.75 second wait covers every tween.
        TweenPosition topTween = DCTweenPosition.Begin(topFrame, 1f, TActiveTopFrame.transform.localPosition);
        topTween.method = UITweener.Method.EaseOut;
        TweenPosition bottomTween = DCTweenPosition.Begin(bottomFrame, 1f, TActiveBottomFrame.transform.localPosition);
        bottomTween.method = UITweener.Method.EaseOut;
        TweenScale battlefieldScale = DCTweenScale.Begin(battlefieldFrame, 1f, Vector3.one);
        battlefieldScale.delay = .5f;
        battlefieldScale.method = UITweener.Method.EaseInOut;
        TweenAlpha battlefieldAlpha = DCTweenAlpha.Begin(battlefieldFrame, 1.2f, 1f);
        battlefieldAlpha.delay = .5f;
        battlefieldAlpha.from = 0f;
        battlefieldAlpha.method = UITweener.Method.EaseIn;
        yield return new WaitForSeconds(1.75f);

        // After the intro, the battlefield frame is pushed behind other widgets (depth -50) and
        // moved under framePanel.
        battlefieldFrame.GetComponent<UIWidget>().depth = -50;
        battlefieldFrame.transform.parent = framePanel.transform;
     
        // Anchors are removed before the panel is marked static, so nothing keeps repositioning
        // widgets that the panel will no longer check for movement.
        if (disableAnchorAfterFrameAnimation != null) {
            foreach (GameObject o in disableAnchorAfterFrameAnimation) {
                Destroy(o.GetComponent<UIAnchor>());
            }
        }
        framePanel.widgetsAreStatic = true;
        yield return null;
    }

    void Start() {
        // Click handlers are bound once when the component starts.
        bindMenuButton();
    }

    public void disableTopButton() {
        // Disabling the menu button also blocks the Android back key from opening the menu,
        // because Update checks menuButton.isEnabled.
        chestButton.isEnabled = false;
        menuButton.isEnabled = false;
    }

    public void enableTopButton() {
        chestButton.isEnabled = true;
        menuButton.isEnabled = true;
    }

    // bind clicked event handler
    public void bindMenuButton() {
        // EventDelegate.Set replaces any existing handlers, so calling this again does not stack
        // duplicate clicks.
        EventDelegate.Set(menuButton.onClick, onClickMenuButton);
        EventDelegate.Set(chestButton.onClick, onClickChestButton);
    }

    // show chest detail
    private void onClickChestButton() {
        // Collects the chessIds of every chest entry marked got, drop chests first and then
        // special chests; a null chest array is skipped. The list, possibly empty, is shown in the
        // large chest dialog with one OK-and-close button.
        List<string> chestHero = new List<string>();
        GamePlayManager gm = GamePlayManager.instance;
        // only add the got ones
        if (gm.dungeonData.dropChest != null) {
            for (int i = 0; i < gm.dungeonData.dropChest.Length; i++) {
                if (gm.dungeonData.dropChest[i].got) {
                    chestHero.Add(gm.dungeonData.dropChest[i].chessId);
                }
            }
        }

        if (gm.dungeonData.specialChest != null){
            for (int i = 0; i < gm.dungeonData.specialChest.Length; i++) {
                if (gm.dungeonData.specialChest[i].got) {
                    chestHero.Add(gm.dungeonData.specialChest[i].chessId);
                }
            }
        }

        List<ButtonInfo> buttonInfos = new List<ButtonInfo>();
        buttonInfos.Add(gm.uiController.dialogController.okThenCloseButton());
        gm.uiController.dialogController.showLargeDialogWithChest(chestHero, buttonInfos);
    }

    // show battle menu
    private void onClickMenuButton() {
        // The mission name is localized from the battlefield data, and falls back to the literal
        // "Test Mission" when there is no battlefield data.
        DCLocalization l10n = DCLocalization.instance;
        string dungename;
        BattlefieldData data = GamePlayManager.instance.getBattlefieldData();
        if (data != null) {
            dungename = l10n.Get(data.missionName, true);
        } else {
            dungename = "Test Mission";
        }
        DialogLarge dialog = dialogController.showBattleMenu(dungename);
        // Ticked speed-up passes 1 to setGameSpeed and unticked passes 0.
        EventDelegate.Set(dialog.speedUpToggle.onChange, () => {
            if (dialog.speedUpToggle.value) {
                GamePlayManager.instance.setGameSpeed(1);
            } else {
                GamePlayManager.instance.setGameSpeed(0);
            }
        });


        // The pass-warning choice is stored as 1 or 0 under the "warn pass" key.
        EventDelegate.Set(dialog.passWarningToggle.onChange, () => {
            if (dialog.passWarningToggle.value) {
                PlayerPrefs.SetInt("warn pass", 1);
            } else {
                PlayerPrefs.SetInt("warn pass", 0);
            }
        });

        EventDelegate.Set(dialog.continueBattleButton.onClick, dialogController.hideTopDialog);

        // Retreat does not quit straight away; it stacks a confirm dialog whose red button calls
        // quitBattle and whose blue button closes only that confirm dialog.
        EventDelegate.Set(dialog.retreatButton.onClick, () => {
            ButtonInfo confirmRetreat = new ButtonInfo();
            confirmRetreat.buttonColor = Dialog.ButtonColor.Red;
            confirmRetreat.buttonText = l10n.Get("dialog_btn_confirm_quit_battle_command");
            confirmRetreat.callback = quitBattle;
            ButtonInfo cancalRetreat = new ButtonInfo();
            cancalRetreat.buttonColor = Dialog.ButtonColor.Blue;
            cancalRetreat.buttonText = l10n.Get("dialog_btn_cancel_quit_battle_command");
            cancalRetreat.callback = dialogController.hideTopDialog;
            List<ButtonInfo> buttonInfos = new List<ButtonInfo>() { confirmRetreat, cancalRetreat };
            dialogController.showMediumDialog(null, l10n.Get("dialog_label_quit_battle_message"), buttonInfos);
        });
    }

    // quit battle
    private void quitBattle() {
        // The battle is recorded as lost before the lobby scene loads, because loading the scene
        // tears down this gameplay scene.
        GamePlayManager gm = GamePlayManager.instance;
        gm.updateBattlefieldStatus(BattlefieldData.BattleStatus.Lose);
        Application.LoadLevel("lobby");
    }

    public void cameraFocusOn(GameObject o) {
        // Selection is applied in a coroutine, so a focus change requested now takes effect at the
        // end of the frame.
        StartCoroutine(delayFocus(o, null));
    }

    public void cameraFocusOn(GameObject o, System.Action<bool> done) {
        StartCoroutine(delayFocus(o, done));
    }

    /// <summary>
    /// A UI event target whose handler slot holds a UEHLoseFocusSensor while a lose-focus callback
    /// is registered.
    /// </summary>
    public DCUIEventHandler tempFocus;

    public void setTempFocus() {
        cameraFocusOn(tempFocus.gameObject, null);
    }

    public void setTempFocus(System.Action<bool> done) {
        cameraFocusOn(tempFocus.gameObject, done);
    }

    public void registerLoseFocusEvent(System.Action onFocusOther) {
        // The sensor is created and installed on tempFocus only when the current handler is not
        // already one, so repeated registrations reuse the same sensor and replace its callback.
        UEHLoseFocusSensor eventHandler = tempFocus.getHandler() as UEHLoseFocusSensor;
        if (eventHandler == null) {
            tempFocus.setHandler(ScriptableObject.CreateInstance<UEHLoseFocusSensor>());
            eventHandler = tempFocus.getHandler() as UEHLoseFocusSensor;
        }
        
        eventHandler.onLoseFocus(onFocusOther);
    }

    public System.Action getLoseFocsHandler() {
        // Returns null when tempFocus has no sensor installed; otherwise it returns whatever
        // callback the sensor holds, which may itself be null.
        UEHLoseFocusSensor eventHandler = tempFocus.getHandler() as UEHLoseFocusSensor;
        if (eventHandler == null) {
            return null;
        } else {
            return eventHandler.getLoseFocusHandler();
        }           
    }

    public void unregisterLoseFocusEvent() {
        UEHLoseFocusSensor eventHandler = tempFocus.getHandler() as UEHLoseFocusSensor;
        // Unregistering passes a null callback and leaves the sensor installed on tempFocus.
        if (eventHandler != null) {
            eventHandler.onLoseFocus(null);
        }
    }

    // Handle focus event of next frame
    System.Collections.IEnumerator delayFocus(GameObject o, System.Action<bool> done) {
        // A null target reports success at once without waiting. Otherwise the target is selected
        // at the end of the frame, and done gets true only if it is still the selected object two
        // frame-ends later, that is, if nothing took selection in between.
        if (o == null) {
            if (done != null) {
                done(true);
            }
            yield break;
        }
        
        yield return new WaitForEndOfFrame();
        UICamera.selectedObject = o;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        bool ok = false;
        if (UICamera.selectedObject == o) {
            ok = true;
        } else {
            ok = false;
        }

        if (done != null) {
            done (ok);
        }
    }

    public GameObject floating;
    public UISprite floatingDialog;
    public UILabel floatingLabel;
    public void hideFloating() {
        // The cancel sound plays only when the floating panel was actually visible.
        if (NGUITools.GetActive(floating)) {
            NGUITools.SetActiveSelf(floating, false);
            GamePlayManager.instance.playCancelSound();
        }
    }

    public void showTerrainInfo(Enchantment enchantment, GamePlayCastle castle) {
        // Nothing happens while any dialog is showing or the floating panel is already open.
        if (!dialogController.isShowingAnyDialog() && !NGUITools.GetActive(floating)) {
            string text = string.Empty;
    
            // Castle text is used only for a castle with a style other than None, and the
            // blank-line separator is added only when enchantment text follows.
            if (castle != null && castle.getStyle() != GamePlayCastle.Style.None) {
                text += castle.getInfo();
                if (enchantment != null) {
                    text += "\n\n";
                }
            }

            if (enchantment != null) {
                text += enchantment.getInfo();
            }
            // The height is sized from the line count: with fontSize 20 and 3 lines it is 70 + 28
            // * 3 = 154, capped at 900. The separator's blank line counts as a line, and empty
            // text still counts as one line.
            int count = text.Split('\n').Length;
            int height = 70 + (floatingLabel.fontSize + 8) * count;
            if (height > 900) {
                height = 900;
            }
            floatingDialog.height = height;
            floatingLabel.text = text;
            // The dialog is set to alpha 0 before it is shown, so the 0.5 second fade-in starts
            // from invisible.
            floatingDialog.alpha = 0;
            DCTweenAlpha.Begin(floatingDialog.gameObject, .5f, 1);
            NGUITools.SetActiveSelf(floating, true);
            GamePlayManager.instance.playConfirmSound();
        }
    }

    public IEnumerator summonCastle(GamePlayCastle castle, Vector3 point) {
        GamePlayManager gm = GamePlayManager.instance;
        Vector3 endPosition = gm.bf.pointToLocalPosition(point, 0f);

        // A castle with style None is simply placed at its cell. Any other castle drops with the
        // falling animation, and this coroutine polls a flag each frame until the landing effect
        // has been placed and the depth reset.
        if (castle.getStyle() != GamePlayCastle.Style.None) {
            castle.movingDepth();
            TweenSet tSet = fallObject(castle.gameObject, endPosition);
            bool done = false;
            tSet.onFinished += () => {
                GameObject dropEffect = gm.resourcePool.getNextObject("drop");
                dropEffect.placeIn(gm.bf.effectFolder, endPosition);
                castle.resetDepth();
                done = true;
            };
            do {
                yield return null;
            } while (!done);

        } else {
            castle.transform.localPosition = endPosition;
            yield return null;
        }
    }

    // Circle around the character and fly towards
    public void animateMoraleEffect(GamePlayManager gm, MoraleData data, GameObject effect, int index, float delay, System.Action<int> done) {
        // The coroutine runs on gm rather than on this component.
        gm.StartCoroutine(_animateMoraleEffect(gm, data, effect, index, delay, done));
    }

    private IEnumerator _animateMoraleEffect(GamePlayManager gm, MoraleData data, 
        GameObject effect, int index, float delay, System.Action<int> done) {
        // The delay lets callers stagger several morale effects by giving each one a different
        // delay.
        yield return new WaitForSeconds(delay);

        Hashtable callbackParam = new Hashtable();
        callbackParam.Add("effect", effect);
        callbackParam.Add("index", index);
        callbackParam.Add("done", done);
        Vector3 fromPosition = gm.bf.pointToLocalPosition(data.fromPoint, 0f);
        // The hero bar's width is used for both bars.
        float hpWidth = gm.hero.hpBar.backgroundWidget.width;
        UISlider hpBar;
        float x;
        // The target is the current fill edge of the target side's HP bar, measured from opposite
        // ends for the two sides. With width 200, bar x 0 and value 0.75, the hero target x is 100
        // - 150 = -50 and the dungeon target x is -100 + 150 = 50.
        if (data.targetCamp == DCPlayer.Camp.Hero) {
            hpBar = gm.hero.hpBar;
            x = hpBar.transform.localPosition.x + hpWidth / 2 - hpWidth * hpBar.value;
        } else {
            hpBar = gm.dungeon.hpBar;
            x = hpBar.transform.localPosition.x - hpWidth / 2 + hpWidth * hpBar.value;
        }
        Vector3 toPosition = new Vector3(x, hpBar.transform.localPosition.y);
        // The bar-local point is taken to world space and then into effectFolder's local space,
        // matching the local-space path given to iTween below.
        toPosition = hpBar.transform.parent.TransformPoint(toPosition);
        toPosition = gm.bf.effectFolder.InverseTransformPoint(toPosition);

        // cross is the unit vector perpendicular to the flight line in the screen plane. It is
        // scaled by the distance and then by curveFactor, which bows the path sideways by 20% of
        // its length.
        Vector3 cross = Vector3.Cross(toPosition - fromPosition, Vector3.forward).normalized;
        float distance = Vector3.Distance(toPosition, fromPosition);
        float curveFactor = 0.2f;
        if (data.fromPoint.x == 0) {
            // Little left
            cross = cross * distance;
        } else if (data.fromPoint.x == 4) {
            // Little right
            cross = cross * distance * -1;
        } else {
            // Random left or right
            cross = cross * distance * (Random.Range(0, 2) == 0 ? 1 : -1);
        }
        // Four path points: start, two bent control points at 25% and 66% of the straight line,
        // and the exact target, so the effect still lands on the bar edge.
        Vector3[] path = new Vector3[] { 
            fromPosition, 
            Vector3.Lerp(fromPosition, toPosition, 0.25f) + cross * curveFactor, 
            Vector3.Lerp(fromPosition, toPosition, 0.66f) + cross * curveFactor,
            toPosition };

        Hashtable param = new Hashtable();
        param.Add("islocal", true);
        param.Add("time", 0.9f);
        param.Add("ignoretimescale", false);
        param.Add("path", path);
        param.Add("movetopath", false);
        param.Add("easetype", iTween.EaseType.easeInSine);
        // iTween calls onMoralePathComplete by name on this object with callbackParam, so that
        // method must stay public and keep its name and single object parameter.
        param.Add("oncompletetarget", this.gameObject);
        param.Add("oncomplete", "onMoralePathComplete");
        param.Add("oncompleteparams", callbackParam);

        iTween.MoveTo(effect, param);
        // While it flies, the effect fades in and shrinks to 0.6 scale over the first 0.3 seconds.
        DCTweenAlpha.Begin(effect, .3f, 1);
        DCTweenScale.Begin(effect, .3f, Vector3.one * 0.6f);
    }

    public void onMoralePathComplete(object param) {
        // callbackParam is the Hashtable built in _animateMoraleEffect. done is called directly,
        // so callers must pass a non-null callback.
        Hashtable callbackParam = param as Hashtable;
        GameObject effect = callbackParam["effect"] as GameObject;
        System.Action<int> done = callbackParam["done"] as System.Action<int>;
        done((int)callbackParam["index"]);

        float duration = 0.6f;
        // After arrival, the effect grows to double size and fades to 0 over 0.6 seconds,
        // following game time, and is then deactivated rather than destroyed, so a pooled object
        // can be reused.
        TweenScale scale = TweenScale.Begin(effect, duration, Vector3.one * 2);
        scale.ignoreTimeScale = false;
        scale.delay = 0f;
        TweenAlpha alpha = TweenAlpha.Begin(effect, duration, 0);
        alpha.ignoreTimeScale = false;
        alpha.delay = 0f;
        
        TweenSet tSet = TweenSet.create();
        tSet.addTween(scale);
        tSet.addTween(alpha);
        tSet.onFinished += () => {
            NGUITools.SetActiveSelf(effect, false);
        };
    }

    public void enableBattlefieldUIEvent() {
        GamePlayManager gm = GamePlayManager.instance;
        // Every chessman on the battlefield, under the All filter, gets battlefield UI events; a
        // null list does nothing.
        List<Chessman> list = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);

        if (list != null) {
            for (int i = 0, count = list.Count; i < count; ++i) {
                list[i].uiEventBattlefield();
            }
        }
    }

    public void disableBattlefieldUIEvent() {
        GamePlayManager gm = GamePlayManager.instance;
        // Counterpart of enableBattlefieldUIEvent: every chessman's UI events are disabled; a null
        // list does nothing.
        List<Chessman> list = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
        
        if (list != null) {
            for (int i = 0, count = list.Count; i < count; ++i) {
                list[i].uiEventDisabled();
            }
        }
    }

    public void showActionFlag(GameObject o, Vector3 fromPosition, Vector3 toPosition) {
        float duration = 0.2f;
        // The flag snaps to the start point at zero scale, then moves and grows to full size over
        // 0.2 seconds.
        o.transform.localPosition = fromPosition;
        o.transform.localScale = Vector3.zero;
        DCTweenPosition.Begin(o, duration, toPosition);
        DCTweenScale.Begin(o, duration, Vector3.one);
    }

    // =======================================
    public GameObject passButton;
    public GameObject passTip;
    public UIButton startButton;
    /// <summary>
    /// Sprite of passButton, cached by initActionButton and used by every later pass-button method.
    /// </summary>
    UISprite _passButton;

    public void initActionButton() {
        // Must run before the enable, disable and pass-tip methods. It sets a 128x128 collider,
        // the resting depth -20 and the UEHPassButton handler.
        _passButton = passButton.GetComponent<UISprite>();
        _passButton.GetComponent<BoxCollider>().size = new Vector3(128, 128, 0);
        _passButton.depth = -20;
        _passButton.GetComponent<DCUIEventHandler>().setHandler(new UEHPassButton());
    }

    public void disableActionButton() {
        // Disabling turns off the collider so taps are ignored, and swaps in the disabled sprite.
        _passButton.GetComponent<Collider>().enabled = false;
        _passButton.spriteName = "btn pass disable";
    }

    public void enableActionButton() {
        _passButton.GetComponent<Collider>().enabled = true;
        _passButton.spriteName = "btn pass";
    }

    public void showPassTip() {
        // The button is raised to depth 30 while the tip shows; _inactivatePassTip restores -20.
        _passButton.depth = 30;
        passTip.transform.localScale = Vector3.zero;
        NGUITools.SetActiveSelf(passTip, true);
        TweenScale tween = TweenScale.Begin(passTip, .5f, Vector3.one);
        // The scale curve overshoots to 1.5 at the halfway point and settles at 1, giving the tip
        // a pop-in.
        tween.animationCurve = new AnimationCurve(
                    new Keyframe(0.0f, 0f, 0f, 1f),
                    new Keyframe(.5f, 1.5f, 0f, 0f),
                    new Keyframe(1f, 1f, 0f, 0f)
                );
        // Removing the hide callback keeps a hide that is still running from deactivating the tip
        // right after it has been shown again.
        EventDelegate.Remove(tween.onFinished, _inactivatePassTip);
    }

    public void hidePassTip() {
        TweenScale tween = TweenScale.Begin(passTip, .5f, Vector3.zero);
        tween.animationCurve = new AnimationCurve(
                    new Keyframe(0.0f, 0f, 0f, 1f),
                    new Keyframe(.5f, 1.5f, 0f, 0f),
                    new Keyframe(1f, 1f, 0f, 0f)
                );
        // Set replaces any earlier finish handlers with _inactivatePassTip, which runs once the
        // shrink ends.
        EventDelegate.Set(tween.onFinished, _inactivatePassTip);
    }

    void _inactivatePassTip() {
        _passButton.depth = -20;
        NGUITools.SetActiveSelf(passTip, false);
    }

    // =======================================
    public DetailPanel detailPanel;
    /// <summary>
    /// Checked by Update and by the tip and terrain dialogs to see whether any dialog is open.
    /// </summary>
    public DCDialogController dialogController;

    // Back key
    void Update() {

        // On Android the back key first closes an open detail panel. Otherwise it opens the battle
        // menu, but only when the menu button is enabled and no dialog is already showing.
        if (Application.platform == RuntimePlatform.Android &&
            Input.GetKeyDown(KeyCode.Escape)) {
            if (detailPanel.isOpen()) {
                detailPanel.hideDetail(null);
            } else {
                if (menuButton.isEnabled &&
                    !dialogController.isShowingAnyDialog()) {
                    onClickMenuButton();
                }
            }
        }
    }

    public WinAnimation winAnimation;
    public LoseAnimation loseAnimation;

    // =======================================
    public UISprite skillDialog;
    /// <summary>
    /// Icon slots filled by showSkillDialog; slots without a matching skill are hidden.
    /// </summary>
    public SkillIcon[] skillIcons;
    public GameObject TChessmanDialog0;
    public GameObject TChessmanDialog1;
    public GameObject THeroDialog0;
    public GameObject THeroDialog1;

    public void showSkillDialog(int point, 
            SkillIcon.SkillType[] typeArray, string[] spriteNameArray, int[] spArray, IUIEventHandler[] handlerArray)
    {
        // Points 0 to 3 select one of the four dialog anchors; any other value falls back to the
        // first chessman anchor.
        switch (point) {
        case 0:
            skillDialog.transform.localPosition = TChessmanDialog0.transform.localPosition;
            break;
        case 1:
            skillDialog.transform.localPosition = TChessmanDialog1.transform.localPosition;
            break;
        case 2:
            skillDialog.transform.localPosition = THeroDialog0.transform.localPosition;
            break;
        case 3:
            skillDialog.transform.localPosition = THeroDialog1.transform.localPosition;
            break;
       default:
            skillDialog.transform.localPosition = TChessmanDialog0.transform.localPosition;
            break;            
        }
        NGUITools.SetActiveSelf(skillDialog.gameObject, true);
        // The background sprite is chosen by skill count, for example "skill dialog 2" for two
        // skills, then resized to the sprite's pixel size.
        string spriteName = string.Format("skill dialog {0}", typeArray.Length);
        skillDialog.spriteName = spriteName;
        skillDialog.MakePixelPerfect();

        // Fill data to skill icons
        for (int i = 0; i < skillIcons.Length; i++) {
            // Icons are filled in reverse order. With 2 skills and 4 icons, icon 0 shows skill 1
            // and icon 1 shows skill 0, while icons 2 and 3 get indexes -1 and -2 and are hidden.
            // The type, sp and handler arrays must be at least as long as spriteNameArray.
            int itemIndex = spriteNameArray.Length - 1 - i;
            if (itemIndex < 0 || itemIndex >= spriteNameArray.Length) {
                NGUITools.SetActiveSelf(skillIcons[i].gameObject, false);
            } else {
                skillIcons[i].changeLayout(typeArray[itemIndex], spriteNameArray[itemIndex], spArray[itemIndex], 
                    handlerArray[itemIndex]);
                NGUITools.SetActiveSelf(skillIcons[i].gameObject, true);
            }
        }
    }

    public void hideSkillDialog() {
        // Deactivates only when the dialog is active, so calling this repeatedly is harmless.
        if (NGUITools.GetActive(skillDialog.gameObject)) {
            NGUITools.SetActiveSelf(skillDialog.gameObject, false);
        }
    }

    private TweenSet fallObject(GameObject o, Vector3 endPosition) {
        GamePlayManager gm = GamePlayManager.instance;
        // The object is placed at the start point at triple scale before the tweens begin, so
        // nothing flashes at its old position. Over 0.6 seconds it eases out to the target and to
        // normal scale.
        Vector3 startPosition = getFallingStartPosition(gm, endPosition);
        Vector3 large = Vector3.one * 3f;

        float duration = 0.6f;

        o.transform.localPosition = startPosition;
        TweenPosition tPosition = TweenPosition.Begin(o, duration, endPosition);
        tPosition.from = startPosition;
        tPosition.method = UITweener.Method.EaseOut;
        o.transform.localScale = large;
        TweenScale tScale = TweenScale.Begin(o, duration, Vector3.one);
        tScale.from = large;
        tScale.method = UITweener.Method.EaseOut;

        // The set is returned with no handlers; callers add their own onFinished steps.
        TweenSet tSet = ScriptableObject.CreateInstance<TweenSet>();
        tSet.addTween(tPosition);
        tSet.addTween(tScale);

        return tSet;
    }

    /// <summary>
    /// Cached local position of battlefield cell (2, 2); a zero vector means it has not been
    /// computed yet.
    /// </summary>
    Vector3 _centerPosition;

    private Vector3 getFallingStartPosition(GamePlayManager gm, Vector3 endPosition) {
        if (_centerPosition == Vector3.zero) {
            // Cell (2, 2) is used as the board center.
            _centerPosition = gm.bf.pointToLocalPosition(new Vector3(2f, 2f), 0f);
        }
        // The start point is pushed 30% further from the center than the target and raised 192
        // units. With the center at (0, 0) and the target at (100, -50), the offset is (-100, 50)
        // and the start is (130, 127).
        Vector3 offset = _centerPosition - endPosition;
        return endPosition - offset * 0.3f + Vector3.up * 192f;
    }

    public IEnumerator shakePosition(GameObject target, float duration) {
        Hashtable options = new Hashtable();
        // Shakes the target by a small fixed amount. The wait adds 0.05 seconds so a caller
        // yielding on this resumes only after the shake has ended.
        options.Add("amount", new Vector3(0.015f, 0.015f));
        options.Add("time", duration);
        iTween.ShakePosition(target, options);
        yield return new WaitForSeconds(duration + 0.05f);
    }

    public IEnumerator shakeScreen(float duration) {
        Hashtable cameraArg = new Hashtable();
        cameraArg["amount"] = new Vector3(-0.02f, -0.02f);
        cameraArg["time"] = duration;
        // The whole gameplay panel is shaken, which shakes the whole screen without moving any
        // camera.
        iTween.ShakePosition(gameplayPanel.gameObject, cameraArg);
        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Same as the other overload but with a caller-chosen shake amount.
    /// </summary>
    public IEnumerator shakeScreen(float duration, Vector3 amount) {
        Hashtable cameraArg = new Hashtable();
        cameraArg["amount"] = amount;
        cameraArg["time"] = duration;
        iTween.ShakePosition(gameplayPanel.gameObject, cameraArg);
        yield return new WaitForSeconds(duration);
    }

    public IEnumerator punchScreen(float x, float y) {
        // Punches the gameplay panel by x and y in its own space for 1 second, following the game
        // time scale, and yields for that same second.
        float duration = 1;
        Hashtable param = new Hashtable();
        param["time"] = duration;
        param["x"] = x;
        param["y"] = y;
        param["space"] = Space.Self;
        param["ignoretimescale"] = false;

        iTween.PunchPosition(gameplayPanel.gameObject, param);

        yield return new WaitForSeconds(duration);
    }

    // ============ Phase Animation ============
    public bool ignorePhaseAnimation = false;

    public UISprite phaseBackground;
    public UISprite phaseCombat;
    public UISprite phaseCombatGlow;

    public UISprite phaseCombatWord;
    public UISprite phaseCombatWordGlow;
    public UISprite phasePhaseWord;
    public UISprite phasePhaseWordGlow;

    public UISprite phasePlayer;
    public UISprite phaseEnemy;

    /// <summary>
    /// When ignorePhaseAnimation is set, every phase animation returns at once. Otherwise the
    /// player banner fades in while rising from y -121 to 84 over 0.3 seconds, holds, fades out and
    /// is deactivated, about 1.1 seconds in all.
    /// </summary>
    public IEnumerator playerPhaseAnimation() {
        if (ignorePhaseAnimation) {
            yield break;
        }
        
        float animationDuration = .3f;
        float stayDuration = .5f;
        TweenAlpha alpha = TweenAlpha.Begin(phasePlayer.gameObject, animationDuration, 1);
        alpha.from = 0;
        alpha.ignoreTimeScale = false;
        TweenPosition position = TweenPosition.Begin(phasePlayer.gameObject, animationDuration, new Vector3(0f, 84f));
        position.from = new Vector3(0, -121f);
        position.ignoreTimeScale = false;
        NGUITools.SetActiveSelf(phasePlayer.gameObject, true);
        yield return new WaitForSeconds(stayDuration + animationDuration);

        alpha = TweenAlpha.Begin(phasePlayer.gameObject, animationDuration, 0);
        yield return new WaitForSeconds(animationDuration);

        NGUITools.SetActiveSelf(phasePlayer.gameObject, false);
    }

    /// <summary>
    /// The enemy banner comes down from y 175 to the same y 84 and holds 0.1 seconds less than the
    /// player banner, about 1.0 second in all.
    /// </summary>
    public IEnumerator enemyPhaseAnimation() {
        if (ignorePhaseAnimation) {
            yield break;
        }
        
        float animationDuration = .3f;
        float stayDuration = .4f;
        TweenAlpha alpha = TweenAlpha.Begin(phaseEnemy.gameObject, animationDuration, 1);
        alpha.from = 0;
        alpha.ignoreTimeScale = false;
        TweenPosition position = TweenPosition.Begin(phaseEnemy.gameObject, animationDuration, new Vector3(0f, 84f));
        position.from = new Vector3(0, 175f);
        position.ignoreTimeScale = false;
        NGUITools.SetActiveSelf(phaseEnemy.gameObject, true);
        yield return new WaitForSeconds(stayDuration + animationDuration);

        alpha = TweenAlpha.Begin(phaseEnemy.gameObject, animationDuration, 0);
        yield return new WaitForSeconds(animationDuration);

        NGUITools.SetActiveSelf(phaseEnemy.gameObject, false);
    }

    public IEnumerator combatPhaseAnimation() {
        if (ignorePhaseAnimation) {
            yield break;
        }

        // The background is shown at full alpha right away, behind the center sprite fading in and
        // the two words sliding in from opposite sides over 0.3 seconds.
        NGUITools.SetActiveSelf(phaseBackground.gameObject, true);
        phaseBackground.alpha = 1;

        float inDuration = .3f;
        float stayDuration = .4f;
        float outDuration = .5f;
        phaseCombat.alpha = 0;
        TweenAlpha centerAlpha = TweenAlpha.Begin(phaseCombat.gameObject, inDuration, 1);
        centerAlpha.ignoreTimeScale = false;
        NGUITools.SetActiveSelf(phaseCombat.gameObject, true);
        TweenPosition leftPos = TweenPosition.Begin(phaseCombatWord.gameObject, inDuration, new Vector3(-320, 62));
        leftPos.from = new Vector3(-718, 62);
        leftPos.ignoreTimeScale = false;
        NGUITools.SetActiveSelf(phaseCombatWord.gameObject, true);
        TweenPosition rightPos = TweenPosition.Begin(phasePhaseWord.gameObject, inDuration, new Vector3(320, -35));
        rightPos.from = new Vector3(634, -35);
        rightPos.ignoreTimeScale = false;
        NGUITools.SetActiveSelf(phasePhaseWord.gameObject, true);
        // Holds for the 0.3 second entry plus a 0.4 second stay before the glow stage begins.
        yield return new WaitForSeconds(inDuration + stayDuration);


        // The background fades out over 0.5 seconds while the glow copies fade in from 0, shaped
        // by buttonScaleCurve.
        TweenAlpha backgroundAlpha = TweenAlpha.Begin(phaseBackground.gameObject, outDuration, 0);
        backgroundAlpha.from = 1f;
        backgroundAlpha.ignoreTimeScale = false;
        phaseCombatGlow.alpha = 0f;
        TweenAlpha glowCenterAlpha = TweenAlpha.Begin(phaseCombatGlow.gameObject, outDuration, 1);
        glowCenterAlpha.ignoreTimeScale = false;
        glowCenterAlpha.animationCurve = buttonScaleCurve;
        NGUITools.SetActiveSelf(phaseCombatGlow.gameObject, true);

        phaseCombatWordGlow.alpha = 0f;
        TweenAlpha glowLeftAlpha = TweenAlpha.Begin(phaseCombatWordGlow.gameObject, outDuration, 1);
        glowLeftAlpha.ignoreTimeScale = false;
        glowLeftAlpha.animationCurve = buttonScaleCurve;
        NGUITools.SetActiveSelf(phaseCombatWordGlow.gameObject, true);

        phasePhaseWordGlow.alpha = 0f;
        TweenAlpha glowRightAlpha = TweenAlpha.Begin(phasePhaseWordGlow.gameObject, outDuration, 1);
        glowRightAlpha.ignoreTimeScale = false;
        glowRightAlpha.animationCurve = buttonScaleCurve;
        NGUITools.SetActiveSelf(phasePhaseWordGlow.gameObject, true);

        // Halfway through the fade-out the plain sprites are hidden, leaving only the glows. At
        // the end the background and glows are hidden too. The trailing 0.2 second pause brings
        // the total to 0.3 + 0.4 + 0.5 + 0.2 = 1.4 seconds.
        yield return new WaitForSeconds(outDuration * .5f);
        NGUITools.SetActiveSelf(phaseCombat.gameObject, false);
        NGUITools.SetActiveSelf(phaseCombatWord.gameObject, false);
        NGUITools.SetActiveSelf(phasePhaseWord.gameObject, false);

        yield return new WaitForSeconds(outDuration * .5f);
        NGUITools.SetActiveSelf(phaseBackground.gameObject, false);
        NGUITools.SetActiveSelf(phaseCombatGlow.gameObject, false);
        NGUITools.SetActiveSelf(phaseCombatWordGlow.gameObject, false);
        NGUITools.SetActiveSelf(phasePhaseWordGlow.gameObject, false);
        yield return new WaitForSeconds(.2f);
    }

}
