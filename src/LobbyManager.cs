/*
 * Drives the lobby scene. On start it plays music, shows the top and bottom frames and routes to a
 * first page. After that it swaps LobbyPage objects through a coroutine that leaves the old page,
 * sets up the bottom tabs and enters the new one while UI input is blocked. Repeating one-second
 * timers recompute the shown stamina from the last saved value and play time, and offer a news
 * dialog when news has expired. It also holds shared sounds, dialogs, fades and the scene load
 * into gameplay, which deducts stamina first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Quaritix;

public class LobbyManager : DCBase {
	
    /// <summary>
    /// Record of one page change, handed to both the leaving page's leave and the entering page's
    /// enter; either page may be null.
    /// </summary>
    public class ChangePageParam {
        private LobbyPage _fromPage;
        private LobbyPage _toPage;
        private Dictionary<string, object> param;

        public ChangePageParam(LobbyPage from, LobbyPage to, Dictionary<string, object> p) {
            _fromPage = from;
            _toPage = to;
            param = p;
        }
        public LobbyPage fromPage { get { return _fromPage; } }
        public LobbyPage toPage { get { return _toPage; } }
        /// <summary>
        /// Returns null both when no dictionary was given and when the key is absent, so callers
        /// cannot tell a missing key from a stored null.
        /// </summary>
        public object getParam(string key) {
            if (param == null) return null;
            if (param.ContainsKey(key)) return param[key];
            return null;
        }
    }

	#region members
	public AudioSource bgm;
    public AudioClip audioClipConfirm;
    public AudioClip audioClipCancel;
    public AudioClip audioClipAlert;
    public AudioClip audioClipCheckout;
    public AudioClip audioClipSmelt;
    public AudioClip audioClipPoke1;
    public AudioClip audioClipPoke2;
    public AudioClip audioClipPoke3;
    public AudioClip audioClipAward;
    public AudioClip audioClipChestOpen;
    public AudioClip audioClipNumberAdding;
    public DetailPanel detailPanel;
    public DCDialogController dialogController;
    public UIPanel blockingPanel;
    public UISprite whiteMask;

    public LobbyTopFrame topFrame;
    public LobbyBottomFrame bottomFrame;

    private static LobbyManager mInstance;
    
    private float _currentStamina = 0f;
    #endregion

    #region properties
    /// <summary>
    /// Finds the scene's LobbyManager on first use and caches it; OnDestroy clears the cache only
    /// if it still points at this object.
    /// </summary>
    public static LobbyManager instance {
        get {
            if (mInstance == null)
                mInstance = FindObjectOfType(typeof(LobbyManager)) as LobbyManager;
            return mInstance;
        }
    }

    /// <summary>
    /// Resolves by name on each access, so it is null if no page in pages reports the name
    /// missions.
    /// </summary>
    public LobbyPage defaultPage { get { return getPage("missions"); } }
    #endregion

	// Use this for initialization
	private IEnumerator Start () {
		// The steps run in order. Unused assets are released and a short pause passes before music
		// starts, then timers and the detail notification are bound and the frames are shown. The
		// first page is chosen only after the bottom frame's returned show duration has passed.
		yield return Resources.UnloadUnusedAssets ();

		yield return new WaitForSeconds (0.5f);

        DCAudioController.playMusic(bgm, 3f);
        // Forces normal time so later WaitForSeconds calls and tweens run at full speed.
        Time.timeScale = 1f;

        bindEvents ();
        
        topFrame.updatePlayerInfo (PlayerPostman.instance.playerData);
        // Tabs stay disabled until the first page change sets them from that page's isTabEnabled.
        bottomFrame.disableAllTabs ();

        topFrame.show ();
        yield return new WaitForSeconds (bottomFrame.show ());

        yield return StartCoroutine (lobbyFlow ());
    }

    // methods
    private void bindEvents () {
        // Both timers fire at once and then every second until unbindEvents cancels them by method
        // name, so renaming checkNews or oneSecondPassed breaks them without any error.
        InvokeRepeating ("checkNews", 0f, 1f);
        InvokeRepeating ("oneSecondPassed", 0f, 1f);
        NotificationCenter.DefaultCenter ().onNotification ("show detail info", null, onNotifyShowDetail);
    }

    private void unbindEvents() {
        CancelInvoke("checkNews");
        CancelInvoke("oneSecondPassed");
        NotificationCenter.DefaultCenter().offNotifications();
    }

    private bool onNotifyShowDetail(string n, object sender, Dictionary<string, object> info) {
        // The payload key must match the one UEHBoxChessman.onLongPress posts; a missing key
        // throws, and a value of another type gives null data.
        ChessmanData data = info["chessmanData"] as ChessmanData;
        detailPanel.showDetail(data);
        return true;
    }

    private void checkNews () {
        // Skips the check while a dialog, the detail panel or a page change is active, so the
        // new-day dialog never stacks on another dialog. Once it is showing, this guard also stops
        // it from opening again on the next tick.
        if (dialogController.isShowingAnyDialog ()) return;
        if (detailPanel.isOpen()) return;
        if (isChangeingPage) return;
        if (NewsPostman.instance.isNewsExpired ()) {
            // Pages veto the interruption through canChangeToNews.
            if (currentPage != null && currentPage.canChangeToNews()) {
                showNewDayDialog();
            }
        }
    }
    
    private void oneSecondPassed () {
        updateStamina ();
    }

    /// <summary>
    /// Stamina is not ticked locally. Each second it is recomputed from the last stored value and
    /// the time since the last play, so it stays correct across pauses.
    /// </summary>
    private void updateStamina () {
        PlayerData playerData = PlayerPostman.instance.playerData;
        if (playerData != null) {
            float recoverSecs = Authentication.instance.getServerSetting().staminaRecoverSeconds;
            if (playerData.lastStamina >= playerData.maxStamina) {
                _currentStamina = playerData.lastStamina;
            }
            else {
                // Elapsed time is measured against the server's current time, with the stored play
                // time converted to UTC first.
                TimeSpan spenForRecover = Authentication.instance.getNow() - playerData.lastPlayTime.ToUniversalTime();
                
                float totalTimeSpent = (float)spenForRecover.TotalSeconds;

                // Each full recovery interval adds one point and partial intervals add a fraction.
                // With lastStamina 3, max 10, a 300 second interval and 450 seconds elapsed,
                // recoverCount is 1.5 and current stamina is 4.5, capped at max.
                float recoverCount = totalTimeSpent / recoverSecs;
                _currentStamina = Mathf.Clamp(playerData.lastStamina + recoverCount, 0f, playerData.maxStamina);
            }

            float floorStamina = Mathf.Floor(_currentStamina);
            float maxStamina = playerData.maxStamina;
            float staminaRestTime = 0f;
            if (floorStamina < maxStamina) {
                // Keeps the fractional part to five decimals by integer modulo. For 4.5, 450000 %
                // 100000 = 50000 gives 0.5, so the time to the next point is 300 * (1 - 0.5) = 150
                // seconds; at max the rest time stays 0.
                float partialStamina = Mathf.FloorToInt(_currentStamina * 100000f) % 100000 / 100000f;
                staminaRestTime = recoverSecs * (1f - partialStamina);
            }

            topFrame.updateStamina (floorStamina, maxStamina, staminaRestTime);
        }
        else {
            _currentStamina = 0f;
            topFrame.updateStamina (0f, 0f, 0f);
        }
    }

    /// <summary>
    /// Returns the unfloored value from the last tick, which carries the fractional recovery
    /// progress.
    /// </summary>
    public float getCurrentStamina () {
        return _currentStamina;
    }

    private void showNewDayDialog () {
        DCLocalization localization = DCLocalization.instance;
        string message = localization.Get ("dialog_msg_new_day");
        
        ButtonInfo okButton = new ButtonInfo ();
        okButton.buttonText = localization.Get ("dialog_btn_ok");
        // Closes the dialog before switching so the news page is entered with no dialog on top.
        okButton.callback = delegate() {
            dialogController.hideTopDialog ();
            changePage (getPage ("news"));
        };
        List<ButtonInfo> buttons = new List<ButtonInfo> () { okButton };
        dialogController.showSmallDialog (message, buttons);
    }

    /// <summary>
    /// Blocking is a single on/off panel, not a counter, so one releaseUI ends every earlier
    /// blockUI.
    /// </summary>
    public void blockUI () {
        NGUITools.SetActiveSelf (blockingPanel.gameObject, true);
    }

    public void releaseUI () {
        NGUITools.SetActiveSelf (blockingPanel.gameObject, false);
    }

    public Coroutine fadeout (float duration) {
        return StartCoroutine (_fadeout (duration));
    }

    /// <summary>
    /// Leaves input blocked and the white mask fully opaque. Only the matching fadein hides the
    /// mask and releases the UI, so the two must be paired.
    /// </summary>
    private IEnumerator _fadeout (float duration) {
        blockUI ();
        whiteMask.alpha = 0f;
        NGUITools.SetActiveSelf (whiteMask.gameObject, true);
        TweenAlpha.Begin (whiteMask.gameObject, duration, 1f);
        yield return new WaitForSeconds (duration);
        yield return new WaitForEndOfFrame ();
    }

    public Coroutine fadein (float duration) {
        return StartCoroutine (_fadein (duration));
    }

    private IEnumerator _fadein (float duration) {
        TweenAlpha.Begin (whiteMask.gameObject, duration, 0f);
        yield return new WaitForSeconds (duration);
        yield return new WaitForEndOfFrame ();
        NGUITools.SetActiveSelf (whiteMask.gameObject, false);
        releaseUI ();
    }

    private IEnumerator lobbyFlow () {
        PlayerData playerData = PlayerPostman.instance.playerData;
        // Pages are checked in priority order: an unfinished tutorial, then battle data left under
        // d_2 by saveBattleData, then expired news, and otherwise the missions page.
        if (playerData._achievement.getNextTutorialIndex() >= 0) {
            changePage (getPage ("tutorial menu"));
        } 
        else if (DCIo.instance.readPersistentData<BattlefieldData> ("d_2") != null) {
            changePage (getPage ("verify battle result"));
        }
        else if (NewsPostman.instance.isNewsExpired ()) {
            changePage (getPage ("news"));
        }
        else {
            changePage (defaultPage);
        }

        yield return null;
    }

    void OnDestroy () {
        if (mInstance == this) {
            mInstance = null;
        }
        unbindEvents ();
    }

    public TweenPosition tweenObjectPosition (GameObject o, Vector3 destination) {
        // Page slides use a fixed 0.4 second ease-in-out, and pages wait on the returned tweener.
        TweenPosition tp = DCTweenPosition.Begin (o, 0.4f, destination);
        tp.method = UITweener.Method.EaseInOut;
        return tp;
    }

    public void playConfirmSound() {
        NGUITools.PlaySound (audioClipConfirm);
    }

    public void playCancelSound() {
        NGUITools.PlaySound (audioClipCancel);
    }

    public void playAlertSound() {
        NGUITools.PlaySound (audioClipAlert);
    }

    /// <summary>
    /// Leaves the current page, animates and deducts the stamina cost, then loads the gameplay
    /// scene; a cost of 0, as enterTutorial passes, skips the stamina step.
    /// </summary>
    public void enterGamePlay(int staminaCost) {
        StartCoroutine (_loadLevel ("game play", staminaCost));
    }

    public void enterTutorial (string levelName) {
        StartCoroutine (_loadLevel (levelName, 0));
    }

    public List<LobbyPage> pages;

    public LobbyPage getCurrentPage () {
        return currentPage;
    }

    /// <summary>
    /// Linear search by getPageName; the first match wins, and null is returned when none matches.
    /// </summary>
    public LobbyPage getPage(string pageName) {
        for (int i=0; i<pages.Count; i++) {
            if (pages[i].getPageName () == pageName) {
                return pages[i];
            }
        }

        return null;
    }
    
    private LobbyPage currentPage;
    private bool isChangeingPage = false;

    public void changePage (LobbyPage toPage) {
        changePage (toPage, null);
    }

    public void changePage (LobbyPage toPage, Dictionary<string, object> param) {
        // A change to the page already shown is ignored. A null toPage still runs the flow and
        // just leaves the current page.
        if (toPage != null && currentPage != null && toPage.getPageName() == currentPage.getPageName()) {
            return ;
        }
        // The current page is captured now as the page to leave. The flow runs as a coroutine, so
        // the caller returns before the change is done.
        ChangePageParam changeParam = new ChangePageParam (currentPage, toPage, param);
        StartCoroutine (_changePageFlow (changeParam));
    }
    
    /// <summary>
    /// Stores the battle context under d_2 with status Init, which lobbyFlow finds on the next
    /// lobby start to route to the battle result check. The mission type is read from the missions
    /// page, which must be a PageMissions.
    /// </summary>
    public void saveBattleData(string battleId, DungeonData dungeonData, PlayerMissionData.MissionGroupData groupData, PlayerMissionData.MissionData missionData, PlayerInfoData stranger) {
    
        // battlefield data save (open time, status - openned)
        BattlefieldData battlefieldData = new BattlefieldData();
        battlefieldData.battleId = battleId;
        battlefieldData.groupName = groupData.groupName;
        battlefieldData.missionName = missionData.missionName;
        battlefieldData.missionType = (getPage ("missions") as PageMissions).getCurrentMissionType ();
        battlefieldData.dungeonData = dungeonData;
        battlefieldData.status = BattlefieldData.BattleStatus.Init;
        battlefieldData.stranger = stranger;
        DCIo.instance.writePersistentData ("d_2", battlefieldData);
    }

    public float showTitleBar (string titleText, LobbyTitleBar.Size size, EventDelegate.Callback callback = null) {
        return topFrame.titleBar.show (titleText, size, callback);
    }

    public float hideTitleBar () {
        return topFrame.titleBar.hide ();
    }

    private IEnumerator _loadLevel (string levelName, int staminaCost) {

        // A change with no destination runs only the leave half of the page flow and leaves
        // currentPage null.
        ChangePageParam changeParam = new ChangePageParam (currentPage, null, null);
        yield return StartCoroutine (_changePageFlow (changeParam));

        blockUI ();

        DCAudioController.stopMusic (1f);

        if( staminaCost > 0 ) {
            float cost = (float)staminaCost;
            PlayerData playerData = PlayerPostman.instance.playerData;
            // The bar animates between floored whole values, but the saved stamina is taken from
            // the unfloored value so partial recovery is kept. A current 4.5 and cost 3 animate 4
            // to 1 and store 1.5.
            float displayStamina = Mathf.Floor(getCurrentStamina());
            yield return StartCoroutine(topFrame.animateStaminaBar(displayStamina, displayStamina - cost, playerData.maxStamina));
            playerData.lastStamina = getCurrentStamina ()-cost;
            // Resetting the play time makes updateStamina measure recovery from this moment
            // against the new stored value.
            playerData.lastPlayTime = Authentication.instance.getNow();
            
            yield return new WaitForSeconds (0.5f);
        }

        topFrame.hide ();
        yield return new WaitForSeconds (bottomFrame.hide ());
        // Cached atlases and unused assets are released before the scene load; the UI block set
        // above is not released in this method.
        ResourceLoader.instance.releaseChessmanAtlasCache ();
        yield return Resources.UnloadUnusedAssets ();

        Application.LoadLevel (levelName);
    }

    private IEnumerator _changePageFlow (ChangePageParam param) {

        // Input is blocked and isChangeingPage is set for the whole change, which also keeps
        // checkNews from opening dialogs mid-transition.
        blockUI ();
        isChangeingPage = true;

        if (param.fromPage != null) {
            yield return StartCoroutine (param.fromPage.leave (this, param));
            NGUITools.SetActiveSelf (param.fromPage.gameObject, false);
            // currentPage is null between leave and enter, so getCurrentPage can return null
            // during a change.
            currentPage = null;
        }

        if (param.toPage != null) {
            currentPage = param.toPage;
            NGUITools.SetActiveSelf (currentPage.gameObject, true);

            // Bottom tabs are set from the new page's own settings before its enter coroutine
            // runs.
            bottomFrame.selectTab (currentPage.tabName ());
            if (currentPage.isTabEnabled ()) {
                bottomFrame.enableAllTabs ();
            }
            else {
                bottomFrame.disableAllTabs ();
            }

            if (currentPage.isTabHidden ()) {
                bottomFrame.hide ();
            }
            else {
                bottomFrame.show ();
            }

            yield return StartCoroutine (param.toPage.enter (this, param));
        }

        releaseUI ();
        isChangeingPage = false;

        yield return null;
    }

    public void handleError (ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel = null) {
        dialogController.showErrorMessage (errorCode, code, errorMessage, onRetry, onCancel);
    }

    private void Update()
    {
        // Handles the Android back key in priority order. It closes the detail panel, ignores the
        // key while a dialog is open, presses the title bar button when it shows the back sprite,
        // and otherwise minimizes the app.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (detailPanel.isOpen())
            {
                detailPanel.hideDetail(null);
            }
            else if (dialogController.isShowingAnyDialog())
            {
                return;
            }
            else if (topFrame.titleBar.icon.spriteName == "back button")
            {
                // Sends OnClick to the button object so its usual click handlers run as if it were
                // tapped.
                topFrame.titleBar.button.SendMessage("OnClick");
            }
            else
            {
                DCUtility.minimizeApp();
            }
        }
    }
}
