/*
 * Lobby page that lists the opened mission groups of the current mission type and switches between
 * types. The current type, the selected group and the selected mission are stored in the shared
 * DataCenter under string keys, so other pages can read them through the public getters. On enter
 * it first checks the player's box; if the box is full it offers the store or a cleanup and stops
 * there. Otherwise it reloads mission data when it has expired and waits for it by checking
 * connectionState each frame, then fills the list and slides in. A next-type button moves to the
 * following type that has an opened group, and tips shown once are tracked in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class PageMissions : LobbyPage
{
    /// <summary>
    /// Only two states: errors are retried through handleError, so there is no cancel state.
    /// </summary>
    enum ConnectionState
    {
        Connecting,
        OK,
    }
    public DCWrapContent wrapContent;
    public UIButton nextMissionButton;
    public UILabel nextMissionLabel;
    private ConnectionState connectionState = ConnectionState.Connecting;
    /// <summary>
    /// showTitleBar indexes this with the dictionary indexer, so a type missing from it would throw
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<MissionPostman.MissionType, string> titleKeys =
        new Dictionary<MissionPostman.MissionType, string>()
    {
        { MissionPostman.MissionType.mission, "lobby_ttl_missions" },
        { MissionPostman.MissionType.puzzle, "lobby_ttl_puzzle_missions" },
        { MissionPostman.MissionType.special, "lobby_ttl_special_missions" },
        { MissionPostman.MissionType.training, "lobby_ttl_training_missions" },
    };

    /// <summary>
    /// Opened groups of the current type in display order; wrap rows index straight into it by
    /// rowIndex.
    /// </summary>
    private List<PlayerMissionData.MissionGroupData> missionList = new List<PlayerMissionData.MissionGroupData>();
    
    public override string getPageName()
    {
        return "missions";
    }

    public override bool canChangeToNews()
    {
        return true;
    }

    public override LobbyBottomFrame.TabNames tabName()
    {
        return LobbyBottomFrame.TabNames.Dungeon;
    }

    public override bool isTabEnabled()
    {
        return true;
    }

    public override bool isTabHidden()
    {
        return false;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        DCLocalization l10n = DCLocalization.instance;
        PlayerData playerData = PlayerPostman.instance.playerData;
        // A full box shows a dialog whose two buttons close it and change to the store or
        // chesspiece page; enter ends here without loading data or sliding the page in.
        if (playerData._box.isBoxFull())
        {
            ButtonInfo gotoStoreButton = new ButtonInfo();
            gotoStoreButton.buttonText = l10n.Get("dialog_btn_goto_gem_store");
            gotoStoreButton.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(delegate()
                {
                    lm.changePage(lm.getPage("mid gem"));
                });
            };
            ButtonInfo gotoBoxButton = new ButtonInfo();
            gotoBoxButton.buttonText = l10n.Get("dialog_btn_cleanup_box");
            gotoBoxButton.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(delegate()
                {
                    lm.changePage(lm.getPage("mid chesspiece"));
                });
            };
            List<ButtonInfo> buttons = new List<ButtonInfo>();
            buttons.Add(gotoStoreButton);
            buttons.Add(gotoBoxButton);
            lm.dialogController.showMediumDialog(null, l10n.Get("dialog_need_cleanup_box"), buttons, true);
            yield break;
        }

        // Reset each entry so a leftover OK from a previous visit does not skip the wait.
        connectionState = ConnectionState.Connecting;
        getPlayerMissionData();
        while (connectionState == ConnectionState.Connecting)
        {
            yield return null;
        }
        initMissionList();
        yield return StartCoroutine(showMissionList());

        // Puzzle tip
        PlayerMissionData.MissionGroupData[] puzzleGroupData = getGroupData(MissionPostman.MissionType.puzzle);
        // The tip appears once per device when the puzzle array has exactly one group, opened or
        // not; the flag is written before the dialog shows.
        if (puzzleGroupData != null
            && puzzleGroupData.Length == 1
            && PlayerPrefs.GetInt("has shown puzzle tip", 0) == 0)
        {
            PlayerPrefs.SetInt("has shown puzzle tip", 1);
            ButtonInfo gotoPuzzleButton = new ButtonInfo();
            gotoPuzzleButton.buttonText = l10n.Get("dialog_btn_ok");
            gotoPuzzleButton.callback = delegate()
            {
                lm.dialogController.hideTopDialogThen(delegate()
                {
                    // Storing training as the current type makes changeToNextMissionType move to
                    // the type after training in enum order that has an opened group.
                    setCurrentMissionType(MissionPostman.MissionType.training);
                    changeToNextMissionType();
                });
            };
            List<ButtonInfo> buttons = new List<ButtonInfo>();
            buttons.Add(gotoPuzzleButton);
            lm.dialogController.showSmallDialog(l10n.Get("dialog_puzzle_tip"), buttons, true);
        }
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        // Clears the list so stale groups are not shown before the next initMissionList.
        missionList.Clear();
        lm.hideTitleBar();
        yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
    }

    private void getPlayerMissionData()
    {
        // Requests only when the cached data has expired; otherwise OK is set at once and enter
        // continues on its next check.
        if (MissionPostman.instance.isMissionDataExpired())
        {
            LobbyManager.instance.dialogController.showConnecting();
            MissionPostman.instance.requestPlayerMissionData(requestPlayerMissionDataOK,
                handleGetMissionError);
        }
        else
        {
            connectionState = ConnectionState.OK;
        }
    }

    private void requestPlayerMissionDataOK(PlayerMissionData missionData)
    {
        LobbyManager.instance.dialogController.hideConnectionDialog();
        connectionState = ConnectionState.OK;
    }

    private void handleGetMissionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        // Retries the whole load; no fallback page is given.
        LobbyManager.instance.handleError(errorCode, code, errorMessage, getPlayerMissionData);
    }

    public void changeToNextMissionType()
    {
        // Works out the next type from the type stored in DataCenter, then animates the change.
        MissionPostman.MissionType nextType = getNextMissionType(getCurrentMissionType());
        StartCoroutine(_changeToNextMissionType(nextType));
    }

    private IEnumerator _changeToNextMissionType(MissionPostman.MissionType nextType)
    {
        LobbyManager lm = LobbyManager.instance;
        // UI input is blocked for the slide-out and slide-in and released before any tip dialog
        // opens.
        lm.blockUI();
        lm.hideTitleBar();
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
        // The type is saved before initMissionList, which reads it back through
        // getCurrentMissionType.
        setCurrentMissionType(nextType);
        initMissionList();
        yield return StartCoroutine(showMissionList());
        lm.releaseUI();

        // Training tip, shown once per device the first time the page switches to training.
        if (nextType == MissionPostman.MissionType.training
            && PlayerPrefs.GetInt("has shown training tip", 0) == 0)
        {
            PlayerPrefs.SetInt("has shown training tip", 1);
            List<ButtonInfo> buttons = new List<ButtonInfo>();
            buttons.Add(lm.dialogController.okThenCloseButton(null));
            lm.dialogController.showSmallDialog(DCLocalization.instance.Get("dialog_training_tip"), buttons, true);
        }
    }

    private void showTitleBar()
    {
        DCLocalization l10n = DCLocalization.instance;
        string title = l10n.Get(titleKeys[getCurrentMissionType()]);
        LobbyManager.instance.showTitleBar(title, LobbyTitleBar.Size.Long);
    }

    private void initMissionList()
    {

        // Setup the next type button
        MissionPostman.MissionType currentType = getCurrentMissionType();
        MissionPostman.MissionType nextType = getNextMissionType(currentType);
        // The next type equals the current one when the cycle finds no other type with an opened
        // group; for example, if only mission has opened groups, the search wraps back to mission
        // and the button is hidden.
        if (nextType == currentType)
        {
            NGUITools.SetActiveSelf(nextMissionButton.gameObject, false);
        }
        else
        {
            NGUITools.SetActiveSelf(nextMissionButton.gameObject, true);
            DCLocalization l10n = DCLocalization.instance;
            if (nextType == MissionPostman.MissionType.mission)
            {
                nextMissionLabel.text = l10n.Get("btn_switch_mission");
            }
            else if (nextType == MissionPostman.MissionType.puzzle)
            {
                nextMissionLabel.text = l10n.Get("btn_switch_puzzle");
            }
            else if (nextType == MissionPostman.MissionType.special)
            {
                nextMissionLabel.text = l10n.Get("btn_switch_special");
            }
            else if (nextType == MissionPostman.MissionType.training)
            {
                nextMissionLabel.text = l10n.Get("btn_switch_training");
            }
        }

        // Refresh the mission list
        PlayerMissionData data = MissionPostman.instance.getPlayerMissionData();

        // Picks the group array for the current type; this relies on enter having loaded the
        // player mission data, since data is used without a null check.
        PlayerMissionData.MissionGroupData[] allGroups = null;
        switch (currentType)
        {
            case MissionPostman.MissionType.mission:
                allGroups = data.mission;
                break;
            case MissionPostman.MissionType.puzzle:
                allGroups = data.puzzle;
                break;
            case MissionPostman.MissionType.special:
                allGroups = data.special;
                break;
            case MissionPostman.MissionType.training:
                allGroups = data.training;
                break;
            default:
                allGroups = data.special;
                break;
        }

        missionList.Clear();
        // Keeps only opened groups; the list is then reversed, so groups A, B (closed), C give
        // rows C, A.
        for (int i = 0; i < allGroups.Length; ++i)
        {
            if (allGroups[i].isOpened())
                missionList.Add(allGroups[i]);
        }

        // Reverse the mission list
        missionList.Reverse();

        // Init the wrap
        wrapContent.rowCount = missionList.Count;
        // The row count comes from the filtered list, and Start rebuilds the wrap with it.
        wrapContent.onUpdateItem = onWrapItemUpdate;
        wrapContent.Start();
        // Sets the vertical scroll bar to 0 so the rebuilt list starts at that end.
        wrapContent.dragScrollView.scrollView.verticalScrollBar.value = 0;
    }

    private void onClickMissionButton(LobbyMidButton button)
    {
        LobbyManager lm = LobbyManager.instance;
        LobbyMissionButton missionButton = button as LobbyMissionButton;
        PlayerMissionData.MissionGroupData groupData = missionButton.getGroupData();

        NGUITools.PlaySound(lm.audioClipConfirm);

        // For example, a rankLimit of 10 with a player rank of 8 shows the dialog with "10" and
        // stays on this page.
        if (groupData.rankLimit > PlayerPostman.instance.playerData.rank) // Didn't reach level limit yet.
        {
            List<ButtonInfo> buttons = new List<ButtonInfo>();
            buttons.Add(lm.dialogController.okThenCloseButton(null));
            lm.dialogController.showSmallDialog(DCLocalization.instance.Get("dialog_msg_not_enough_rank").Replace("{num}", groupData.rankLimit.ToString()),
                                            buttons, true);
            return;
        }
        // The group is stored before the page change so the next page can read it back through
        // getCurrentGroupData.
        setCurrentGroupData(groupData);
        lm.changePage(lm.getPage("sub missions"));
    }

    private void onWrapItemUpdate(GameObject o, int index, int rowIndex)
    {
        // Ignores rows outside the filtered list, whose size is rowCount.
        if (rowIndex < 0 || rowIndex >= wrapContent.rowCount)
        {
            return;
        }
        LobbyMissionButton button = o.GetComponent<LobbyMissionButton>();
        button.useGroupData(missionList[rowIndex], getCurrentMissionType());

        // Set callback
        button.onClickButton = onClickMissionButton;
    }

    private IEnumerator showMissionList()
    {
        LobbyManager lm = LobbyManager.instance;
        showTitleBar();
        yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
    }

    /// Mission type
    public MissionPostman.MissionType getCurrentMissionType()
    {
        // Falls back to mission when no type has been stored yet; the stored object is cast back
        // to the enum.
        return (MissionPostman.MissionType)DataCenter.DefaultCenter().getData(
                                        "current mission type", MissionPostman.MissionType.mission);
    }

    private void setCurrentMissionType(MissionPostman.MissionType missionType)
    {
        DataCenter.DefaultCenter().setData("current mission type", missionType);
    }

    // Group data
    public PlayerMissionData.MissionGroupData getCurrentGroupData()
    {
        // Gives null when nothing is stored or the stored object is not a MissionGroupData.
        return DataCenter.DefaultCenter().getData(
                                                            "current group data") as PlayerMissionData.MissionGroupData;
    }

    private void setCurrentGroupData(PlayerMissionData.MissionGroupData data)
    {
        DataCenter.DefaultCenter().setData("current group data", data);
    }

    // Mission data
    public PlayerMissionData.MissionData getCurrentMissionData()
    {
        return DataCenter.DefaultCenter().getData("current mission data") as PlayerMissionData.MissionData;
    }

    public void setCurrentMissionData(PlayerMissionData.MissionData data)
    {
        // Public setter, so other code can record the chosen mission for later reads through
        // getCurrentMissionData.
        DataCenter.DefaultCenter().setData("current mission data", data);
    }

    /// Helpers
    /**
     * Get the next mission type
     *
     * If all mission type switches to the end, then go back to mission type at the first
     */
    private MissionPostman.MissionType getNextMissionType(MissionPostman.MissionType current)
    {
        // The count comes from the enum's names, and the modulo wraps the value; with 4 names,
        // value 3 gives 0 as the next type.
        int count = System.Enum.GetNames(typeof(MissionPostman.MissionType)).Length;
        MissionPostman.MissionType next = (MissionPostman.MissionType)(((int)current + 1) % count);

        PlayerMissionData.MissionGroupData[] groups = getGroupData(next);
        // No loaded mission data gives null here, and the search moves on to the type after this
        // one.
        if (groups == null)
        {
            return getNextMissionType(next);
        }

        // The first type in cycle order with at least one opened group is returned.
        foreach (PlayerMissionData.MissionGroupData m in groups)
        {
            if (m.isOpened())
                return next;
        }
        return getNextMissionType(next);
    }

    private PlayerMissionData.MissionGroupData[] getGroupData(MissionPostman.MissionType type)
    {
        PlayerMissionData playerMisssionData = MissionPostman.instance.getPlayerMissionData();
        // Null means mission data has not been loaded.
        if (playerMisssionData == null)
        {
            return null;
        }
        switch (type)
        {
            case MissionPostman.MissionType.puzzle:
                return playerMisssionData.puzzle;
            case MissionPostman.MissionType.special:
                return playerMisssionData.special;
            case MissionPostman.MissionType.mission:
                return playerMisssionData.mission;
            case MissionPostman.MissionType.training:
                return playerMisssionData.training;
            default:
                // Should not reach here!!!!
                return playerMisssionData.mission;
        }
    }
}
