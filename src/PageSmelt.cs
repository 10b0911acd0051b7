/// <summary>
/// Lets the player pick exactly five owned chesspieces to consume in a smelt, shows their summed
/// coin cost and quality, and sends the selection to the server. The scroll wrap lists the box in
/// the stored "sort smelt" order. Taps on box icons and on the five slot icons all reach
/// toggleChessman through one shared UEHSmeltChessman handler, which fills or empties slots in
/// selectedList; iconList mirrors those slots. After each selection change, updateItems recomputes
/// the cost, the button state and the quality bar and redraws the wrap. An optional ISmeltAdapter
/// given on enter can veto the materials, take over the back button, and is told when the page is
/// ready and when a smelt succeeds.
/// </summary>
public class PageSmelt : LobbyPage
{
    /// <summary>
    /// Tap and label state of one box icon. getItemState checks the states in the order InTeam,
    /// IsFavor, InSelectedList, SelectedListFull, then Default, so only Default icons can be added.
    /// </summary>
    private enum ItemState
    {
        Default,
        InTeam,
        IsFavor,
        InSelectedList,
        SelectedListFull
    } 
    
    public DCWrapContent wrapContent;       // scroll
    public UIButton smeltButton;            // [button] smelt
    public UILabel costLabel;               // cost amount
    public System.Collections.Generic.List<TeamMemberInEdit> iconList;  // 5 selected smelt chessmen

    public SmeltQualityBar qualityBar;      // quality bar on top of the page 
    
    /// <summary>
    /// Holds five slots from initWrap until leave clears it; a null entry is an empty slot, and
    /// slot i is shown by iconList[i]. The capacity only presizes the list, and initWrap pads it
    /// with nulls.
    /// </summary>
    private System.Collections.Generic.List<BoxData.ChessData> selectedList = new System.Collections.Generic.List<BoxData.ChessData>(5);
    /// <summary>
    /// Box pieces in display order; wrap row r shows entries 5r to 5r+4.
    /// </summary>
    private System.Collections.Generic.List<BoxData.ChessData> sortedList;
    /// <summary>
    /// One instance is set on both box icons and slot icons, so a tap on a filled slot reaches
    /// toggleChessman as InSelectedList and unselects it.
    /// </summary>
    private UEHSmeltChessman handler = new UEHSmeltChessman();
    
    /// <summary>
    /// Null unless the page was entered with an "adapter" parameter of this type; cleared again in
    /// leave.
    /// </summary>
    private ISmeltAdapter adapter = null;

    //////////////////////////////////////////////////////////
    // LobbyPage
    //////////////////////////////////////////////////////////
    public override string getPageName()
    {
        return "smelt";
    }   
    
    public override bool canChangeToNews()
    {
        // Leaving for the news page is only allowed while no adapter drives this page.
        return (adapter == null)? true : false;
    }   
    
    public override LobbyBottomFrame.TabNames tabName()
    {
        return LobbyBottomFrame.TabNames.Chesspieces;
    }
    
    public override bool isTabEnabled()
    {
        return true;
    }
    
    public override bool isTabHidden()
    {
        return false;
    }
    
    public override System.Collections.IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        // The label tween group started here is stopped in leave, so the two calls must stay
        // paired.
        TweenAlphaTogether.startGroup("display chessman label", 2, 2.0f);
        
        // The parameter is cast with as, so a value of another type leaves adapter null and the
        // page runs without an adapter.
        setAdapter(param.getParam("adapter") as ISmeltAdapter);
        
        initWrap();

        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_smelt"), LobbyTitleBar.Size.Normal, new EventDelegate.Callback(onCliCkBackButton));
        
        // pageReady is sent only after the slide-in tween to the origin has finished.
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, UnityEngine.Vector3.zero).waitTweener());

        if (adapter != null)
        {
            adapter.pageReady();
        }
    }

    public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        TweenAlphaTogether.stopGroup("display chessman label");

        // Selections, the sorted list and the quality bar are reset so the next enter starts with
        // five empty slots; setQuality with tween false jumps the bar to zero without animating.
        removeAdapter();

        selectedList.Clear();
        if (sortedList != null)
        {
            sortedList.Clear();
        }

        qualityBar.setQuality(0, false);

        lm.hideTitleBar();
        
        // Slides the page to x 640, the opposite of the move to zero in enter; the atlas cache is
        // released only once that tween ends.
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new UnityEngine.Vector3(640, 0)).waitTweener());

        // release cache of smelt wrap icons to save use of memory
        ResourceLoader.instance.releaseChessmanAtlasCache();
    }
    
    //////////////////////////////////////////////////////////
    //
    // logics
    //
    //////////////////////////////////////////////////////////
    #region logics
    
    private void initWrap()
    {
        // Slots are padded only while the list has fewer than five entries, so a rebuild after
        // sorting or smelting keeps existing selections; empty slots hide their icon and filled
        // ones keep their layout.
        for (int i = 0; i < 5; i++)
        {
            // create 5 selected icons
            if (selectedList.Count < 5)
            {
                selectedList.Add(null);
            }
            
            // init 5 selected icons
            iconList[i].chessman.uiEventHandler.setHandler(handler);
            if (selectedList[i] == null)
            {
                iconList[i].chessman.hiddenLayout();
            }
        }
        
        BoxData box = PlayerPostman.instance.playerData._box;
        // The stored sorting is read on every call, defaulting to Rarity, so onClickSort applies a
        // new order just by calling initWrap again.
        FilterData.SmeltSorting sorting = FilterData.readSorting("sort smelt", FilterData.SmeltSorting.Rarity);
        sortedList = FilterData.sortSmeltChesspieces(box.vChesspieces, sorting);

        // set row count of wrap
        wrapContent.rowCount = UnityEngine.Mathf.CeilToInt((sortedList.Count / 5f));

        // update callback
        wrapContent.onUpdateItem = onUpdateWrapItem;
        // rowCount and the update callback are set before Start is called. rowCount is ceil(count
        // / 5), so 12 pieces give 3 rows, the last one holding two icons.
        wrapContent.Start();
        
        // Refreshes the cost, the button and the quality bar for the current box and redraws the
        // rows.
        updateItems();
    }

    private void onUpdateWrapItem(UnityEngine.GameObject o, int index, int rowIndex)
    {
        // Rows outside 0 to rowCount - 1 are ignored.
        if (rowIndex < 0 || rowIndex >= wrapContent.rowCount)
        {
            return;
        }
        
        ResourceLoader loader = ResourceLoader.instance;
        ChesspieceRow row = o.GetComponent<ChesspieceRow>();
        
        // With 12 pieces and rowIndex 2, start is 10 and dataCount is 12, so cells 0 and 1 show
        // entries 10 and 11 and cells 2 to 4 are hidden.
        int start = rowIndex * 5;
        int dataCount = UnityEngine.Mathf.Min(start + 5, sortedList.Count);
        
        for (int i = start, index2 = 0; i < start + 5; i++, index2++)
        {
            DisplayChessman chessman = row.chesspieces[index2];

            // if this icon is out of cache data range then set invisible
            if (i >= dataCount)
            {
                chessman.hiddenLayout();
                continue;
            }

            // common
            chessman.useData(loader.getChessmanData(sortedList[i].chessId), sortedList[i], true);
            chessman.handLayout();
            // Rows are recycled, so data, layout and handler are set again on each update.
            chessman.uiEventHandler.setHandler(handler);
            
            // information label
            System.Collections.Generic.List<int> gridPos = null;
            // The out list carries the piece's team grid positions, used for the in-team label.
            ItemState state = getItemState(chessman.getChessData(), out gridPos);
            switch(state)
            {
            // In-team pieces are masked and get two labels: the in-team text in the warning color
            // and the team position text in the marked color.
            case ItemState.InTeam :
                chessman.hasMask = true;
                chessman.setLabels(new object[]{
                                        DCLocalization.instance.Get("lbl_in_team"), Constants.ChessmanLabelWarningColor,
                                        DisplayChessman.getInUseStringByTeam(gridPos), Constants.ChessmanLabelMarkedColor
                                    });
                break;
            // Favourites, and every unselected piece once five are picked, are masked with no
            // label. Selected pieces stay unmasked and show the selected label.
            case ItemState.IsFavor :
            case ItemState.SelectedListFull :
                chessman.hasMask = true;
                chessman.clearLabel();
                break;
            case ItemState.InSelectedList :
                chessman.hasMask = false;
                chessman.setLabel(DCLocalization.instance.Get("lbl_smelt_selected"), Constants.ChessmanLabelMarkedColor);
                break;
            case ItemState.Default :
            default :
                chessman.hasMask = false;
                chessman.clearLabel();
                break;
            }
        }
    }
    
    private void updateItems()
    {
        int sumQuality;
        // Cost and quality are summed only over filled slots.
        int cost = getSmeltCost(out sumQuality);
        int coin = PlayerPostman.instance.playerData.coin;
        // N0 formats the number with group separators and no decimals.
        costLabel.text = cost.ToString("N0");
        if (coin >= cost)
        {
            costLabel.color = Constants.SmeltCostColor;
        }
        else
        {
            costLabel.color = Constants.SmeltCostWarningColor;
        }
        
        // Smelting is only enabled when all five slots are filled and coin covers the cost.
        if (selectedNumber() == 5 &&
            coin >= cost)
        {
            smeltButton.isEnabled = true;
        }
        else
        {
            smeltButton.isEnabled = false;
        }

        // tween true lets the bar animate toward the new sum.
        qualityBar.setQuality(sumQuality, true);

        // Redraws the visible rows so masks and labels follow the new selection.
        wrapContent.wrapContent(true);
    }
    
    private void requestSmelt()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        // smeltOK or handleSmeltError runs when the server answers for the current selectedList.
        BoxPostman.instance.smeltChesspiece(selectedList, smeltOK, handleSmeltError);
    }
    
    private void smeltOK(PlayerData playerData)
    {
        LobbyManager lm = LobbyManager.instance;
        
        // update player info
        lm.topFrame.updatePlayerInfo(playerData);
        // The connecting dialog is hidden first, then the top dialog, and only then does the smelt
        // animation start.
        lm.dialogController.hideConnectionDialogThen(()=>{
            lm.dialogController.hideTopDialogThen(()=>{
                StartCoroutine(smeltAnimation());
            });
        });
    }
    
    private void handleSmeltError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        // LobbyManager.handleError receives requestSmelt, which resends the current selectedList,
        // and closeDialog, which hides the connecting dialog and then the top dialog.
        lm.handleError(errorCode, code, errorMessage, requestSmelt, closeDialog);
    }

    private void closeDialog()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.hideConnectionDialogThen(lm.dialogController.hideTopDialog);
    }
    
    #endregion logics

    //////////////////////////////////////////////////////////
    //
    // events
    //
    //////////////////////////////////////////////////////////
    #region events

    // pass to ok of smelt dialog
    public void onClickSmelt()
    {
        // 最後の最後で判定を入れる
        // 素材非認証のため合成不可のチェック
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;
        // When an adapter rejects the selection, the method returns before any confirmation dialog
        // is built.
        if (adapter != null && adapter.verifyMaterial(selectedList) == false)
        {
            return;
        }

        // The cost fills the {num} placeholder first, and that text then replaces
        // {lbl_smelt_cost_format} in the confirmation message.
        string smeltCostFormat = localization.Get("lbl_smelt_cost_format").Replace("{num}", getSmeltCost().ToString("N0"));
        string msg = localization.Get("dialog_msg_confirm_smelt").Replace("{lbl_smelt_cost_format}", smeltCostFormat);

        // [button] smelt
        ButtonInfo info = new ButtonInfo();
        info.buttonText = localization.Get("btn_smelt");
        // Only the red smelt button sends the request; the cancel button comes from
        // okThenCloseButton.
        info.callback = this.requestSmelt;
        info.buttonColor = Dialog.ButtonColor.Red;
        System.Collections.Generic.List<ButtonInfo> buttonInfos = new System.Collections.Generic.List<ButtonInfo>();
        buttonInfos.Add(info);
        
        // [button] cancel
        buttonInfos.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));

        lm.dialogController.showMediumDialog(null, msg, buttonInfos);
    }

    // pass to clear button
    public void onClickClear()
    {
        // clear icons
        for (int i = 0; i < 5; i++)
        {
            // Every slot is emptied and its icon hidden; updateItems then zeroes cost and quality
            // and unmasks the wrap.
            iconList[i].chessman.hiddenLayout();
            selectedList[i] = null;
        }

        updateItems();
    }

    // pass to sorting button
    public void onClickSort()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;
        
        string[] sortingNames = FilterData.getSmeltSortingNames(localization);
        // The enum value doubles as the radio index preselected in the dialog.
        int currentSorting = (int)FilterData.readSorting("sort smelt", FilterData.SmeltSorting.Rarity);
        
        // option dialog has one button which is ok
        ButtonInfo info = new ButtonInfo();
        info.buttonText = localization.Get("dialog_btn_ok");
        info.callback = ()=>{
            // get activated toggle's name from radio group
            // toggle's name is sort kind number(in int)
            int result = int.Parse(UIToggle.GetActiveToggle(1).name);
            // The wrap is only rebuilt when a different sorting was chosen; the dialog closes
            // either way.
            if (result != currentSorting)
            {
                // rewrite sort state
                FilterData.writeSorting("sort smelt", (FilterData.SmeltSorting)result);
                
                // update wrap content
                initWrap();
            }
            
            // close dialog
            lm.dialogController.hideTopDialog();
        };

        System.Collections.Generic.List<ButtonInfo> buttonInfos = new System.Collections.Generic.List<ButtonInfo>();
        buttonInfos.Add(info);

        lm.dialogController.showLargeDialogWithRadioGroup(localization.Get("dialog_title_sorting"), sortingNames, currentSorting, buttonInfos);
    }

    // pass to chesspiece button in wrap
    public void toggleChessman(BoxData.ChessData chessData, ChessmanData chessmanData)
    {
        LobbyManager lm = LobbyManager.instance;
        
        // Only Default icons are added and only InSelectedList icons removed; team, favourite and
        // full cases just play the alert sound.
        ItemState state = getItemState(chessData);
        switch(state)
        {
        case ItemState.Default :
            lm.playConfirmSound();
            selectChessman(chessData, chessmanData);
            break;
        case ItemState.InSelectedList :
            lm.playCancelSound();
            unselectChessman(chessData);
            break;
        case ItemState.SelectedListFull :
        default :
            lm.playAlertSound();
            break;
        }
    }
    #endregion events

    //////////////////////////////////////////////////////////
    //
    // commom functions
    //
    //////////////////////////////////////////////////////////
    #region common functions
    
    private void selectChessman(BoxData.ChessData chessData, ChessmanData chessmanData)
    {
        // get first empty slot
        int firstEmptyIconIndex = 0;
        // Default state means fewer than five slots are filled, so this loop finds a slot. The
        // lowest free index is used: after slot 1 of five is cleared, the next pick goes to slot
        // 1.
        for (int i = 0; i < 5; i++)
        {
            if (selectedList[i] == null)
            {
                selectedList[i] = chessData;
                firstEmptyIconIndex = i;
                break;
            }
        }
        
        // set icon
        iconList[firstEmptyIconIndex].chessman.useData(chessmanData, chessData);
        iconList[firstEmptyIconIndex].chessman.handLayout();

        // animation
        iconList[firstEmptyIconIndex].selectEffect();
        
        updateItems();
    }
    
    private void unselectChessman(BoxData.ChessData chessData)
    {
        // get index by chessData
        int index = selectedList.IndexOf(chessData);
        selectedList[index] = null;

        // animation
        iconList[index].unselectEffect();
        iconList[index].chessman.hiddenLayout();
        
        updateItems();
    }
    
    private int getSmeltCost()
    {
        // Discards the quality sum for callers that only need the cost.
        int dummy = 0;
        return getSmeltCost(out dummy);
    }

    private int getSmeltCost(out int sumQuality)
    {
        sumQuality = 0;

        ResourceLoader loader = ResourceLoader.instance;
        
        ChessmanData data;
        int cost = 0;
        float factor = Authentication.instance.getServerSetting().smeltCostFactor;
        for (int i = 0; i < 5; i++)
        {
            if (selectedList[i] != null)
            {
                data = loader.getChessmanData(selectedList[i].chessId);
                // Each filled slot adds sell × rarity × factor rounded up on its own. With sell
                // 100, rarity 3 and factor 0.25, each piece costs 75, and five such pieces cost
                // 375.
                cost += (int)UnityEngine.Mathf.Ceil(data.sell * data.rarity * factor);
                sumQuality += data.quality;
            }
        }
        
        return cost;
    }
    
    private ItemState getItemState(BoxData.ChessData chessData)
    {
        System.Collections.Generic.List<int> index = null;
        return getItemState(chessData, out index);
    }

    private ItemState getItemState(BoxData.ChessData chessData, out System.Collections.Generic.List<int> teamIndex)
    {
        // Team membership is checked first, so a team piece shows as in team even when it is also
        // a favourite.
        if (BoxData.isChesspieceInTeam(PlayerPostman.instance.playerData._box, chessData._id, out teamIndex) == true)
        {
            return ItemState.InTeam;
        }
        
        if (chessData.favorite == true)
        {
            return ItemState.IsFavor;
        }
        
        if (selectedList.Contains(chessData) == true)
        {
            return ItemState.InSelectedList;
        }
        
        // The full state only reaches pieces not already selected, because the Contains check runs
        // before it.
        if (selectedNumber() == 5)
        {
            return ItemState.SelectedListFull;
        }
        
        return ItemState.Default;
    }
    
    private int selectedNumber()
    {
        int num = 0;
        for (int i = 0; i < 5; i++)
        {
            if (selectedList[i] != null)
            {
                num++;
            }
        }
        
        return num;
    }
    
    private System.Collections.IEnumerator smeltAnimation()
    {
        LobbyManager lm = LobbyManager.instance;
        BoxData box = PlayerPostman.instance.playerData._box;
        // The result shown is the last entry of the box array, read when the animation starts.
        BoxData.ChessData lastChessman = box.vChesspieces[box.vChesspieces.Length - 1];
        ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(lastChessman.chessId);
        
        // sound
        StartCoroutine(playSound(lm));

        // fade out
        yield return lm.fadeout(1);

        // clear selected list
        onClickClear();
        
        // update box
        initWrap();
        
        // show result of smelt
        lm.detailPanel.showDetail(chessmanData);
        
        // While the screen is dark, selections are cleared and the wrap is rebuilt from the box;
        // the adapter hears smeltOK only after the fade-in completes.
        yield return lm.fadein(0.6f);
        
        // show result
        if (adapter != null)
        {
            adapter.smeltOK();
        }
    }
    
    private System.Collections.IEnumerator playSound(LobbyManager lm)
    {
        // play smelt sound
        NGUITools.PlaySound(lm.audioClipSmelt);
        
        // Run as its own coroutine so the sound starts without waiting for the fade-out.
        yield return null;
    }
    
    private void setAdapter(ISmeltAdapter smeltAdapter)
    {
        adapter = smeltAdapter;
    }

    private void removeAdapter()
    {
        adapter = null;
    }

    private void onCliCkBackButton()
    {
        LobbyManager lm = LobbyManager.instance;
        
        // Without an adapter, the back button returns to the "mid chesspiece" page; with one, the
        // adapter handles it.
        if (adapter == null)
        {
            lm.changePage(lm.getPage("mid chesspiece"));
        }
        else
        {
            adapter.onClickBackButton();
        }
    }
    
    #endregion common functions
}
