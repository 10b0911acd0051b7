/// <summary>
/// Lists the chesspieces that special smelting can produce, taken from the downloaded
/// SmeltVersionData and sorted by the stored "sort special smelt" order, and lets the player
/// request one. A tap on a wrap icon reaches showSpecialSmeltDialog through
/// UEHSpecialSmeltChessman. That method records targetId and, through getMaterialStates, fills
/// candidates with one owned piece per material. The dialog's smelt button closes the dialog and
/// calls requestSpecialSmelt, which sends targetId and candidates, so both fields reflect the last
/// dialog shown. On success the player info is updated and the newest box entry appears in the
/// detail panel.
/// </summary>
public class PageSpecialSmelt : LobbyPage
{
    public DCWrapContent wrapContent;       // 捜査線ラップ

    /// <summary>
    /// Downloaded special smelt data whose result entries are listed; set to null on leave.
    /// </summary>
    private SmeltVersionData smeltVersionData;
    private System.Collections.Generic.List<SpecialSmeltData> sortedList;
    private UEHSpecialSmeltChessman handler = new UEHSpecialSmeltChessman();
    
    // 特殊合成のサーバーリクエスト
    private string targetId;
    // 選択候補リスト
    private System.Collections.Generic.List<BoxData.ChessData> candidates = new System.Collections.Generic.List<BoxData.ChessData>();

    /// <summary>
    /// Row count of the current list, kept so onUpdateWrapItem can reject rows past the data.
    /// </summary>
    private int dataRowCount;
    
    //////////////////////////////////////////////////////////
    // LobbyPage
    //////////////////////////////////////////////////////////
    public override string getPageName()
    {
        return "special smelt";
    }   
    
    public override bool canChangeToNews()
    {
        return true;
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
        initWrap();
        
        // The title bar back button always returns to the "mid chesspiece" page.
        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_special_smelt"), LobbyTitleBar.Size.Normal, ()=>{
            lm.changePage(lm.getPage("mid chesspiece"));
        });
        
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, UnityEngine.Vector3.zero).waitTweener());
    }

    public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        // Drops the data, the claimed candidates and the sorted list so the next enter reloads
        // everything.
        smeltVersionData = null;
        candidates.Clear();
        
        clearList();

        lm.hideTitleBar();
        
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new UnityEngine.Vector3(640, 0)).waitTweener());
        
        // release cache of smelt wrap icons to save use of memory
        ResourceLoader.instance.releaseChessmanAtlasCache();
    }
    
    //////////////////////////////////////////////////////////
    //
    // events
    //
    //////////////////////////////////////////////////////////
    #region events
    
    // pass to sorting button
    public void onClickSort()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;
        
        string[] sortingNames = FilterData.getSpecialSmeltSortingNames(localization);
        // The enum value doubles as the radio index preselected in the dialog; the default is
        // RarityDesc.
        int currentSorting = (int)FilterData.readSorting("sort special smelt", FilterData.SpecialSmeltSorting.RarityDesc);
        
        // option dialog has one button which is ok
        ButtonInfo info = new ButtonInfo();
        info.buttonText = localization.Get("dialog_btn_ok");
        info.callback = ()=>{
            // get activated toggle's name from radio group
            // toggle's name is sort kind number(in int)
            int result = int.Parse(UIToggle.GetActiveToggle(1).name);
            // The wrap is only reloaded and re-sorted when a different sorting was chosen.
            if (result != currentSorting)
            {
                // rewrite sort state
                FilterData.writeSorting("sort special smelt", (FilterData.SpecialSmeltSorting)result);
                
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

    #endregion events

    //////////////////////////////////////////////////////////
    //
    // private
    //
    //////////////////////////////////////////////////////////
    private void initWrap()
    {
        // 捜査線データ取得
        smeltVersionData = DownloadPostman.instance.getSmeltVersionData();
        // ソートする
        sortBox();

        // set row count of wrap
        dataRowCount = UnityEngine.Mathf.CeilToInt(sortedList.Count / 5f);
        // Five icons per row: 7 entries give ceil(1.4) = 2 rows, the second showing two icons.
        wrapContent.rowCount = dataRowCount;

        // update callback
        wrapContent.onUpdateItem = onUpdateWrapItem;
        // The row count and callback are set before Start is called.
        wrapContent.Start();
    }

    private void onUpdateWrapItem(UnityEngine.GameObject o, int index, int rowIndex)
    {
        // Rows outside 0 to dataRowCount - 1 are ignored.
        if (rowIndex < 0 || rowIndex >= dataRowCount)
        {
            return;
        }
        
        ResourceLoader loader = ResourceLoader.instance;
        ChesspieceRow row = o.GetComponent<ChesspieceRow>();
        
        int start = rowIndex * 5;
        // With 7 entries and rowIndex 1, start is 5 and dataCount is 7, so cells 0 and 1 show
        // entries 5 and 6 and the rest are hidden.
        int dataCount = UnityEngine.Mathf.Min(start + 5, sortedList.Count);
        
        // 列にある全部のアイコンを更新する
        for (int i = start, index2 = 0; i < start + 5; i++, index2++)
        {
            DisplayChessman chessman = row.chesspieces[index2];

            // 特殊合成可能リストの長さを超えた列は表示なし
            if (i >= dataCount)
            {
                chessman.hiddenLayout();
                continue;
            }

            // 共通
            chessman.useData(loader.getChessmanData(sortedList[i].targetId), null);
            chessman.handLayout();
            chessman.uiEventHandler.setHandler(handler);
        }
    }
    
    private void sortBox()
    {
        // The previous list is emptied before the newly sorted list replaces it.
        clearList();
        
        FilterData.SpecialSmeltSorting sorting = FilterData.readSorting("sort special smelt", FilterData.SpecialSmeltSorting.RarityDesc);
        sortedList = FilterData.sortSpecialSmeltData(smeltVersionData.result, sorting);
    }
    
    private void clearList()
    {
        if (sortedList != null)
        {
            sortedList.Clear();
        }
    }
    
    // 選択されたチェスピースを特殊合成するダイアログを出す
    public void showSpecialSmeltDialog(ChessmanData chessmanData)
    {
        LobbyManager lm = LobbyManager.instance;
        ResourceLoader loader = ResourceLoader.instance;
        DCLocalization localization = DCLocalization.instance;
        
        // 特殊合成所持データから選択されたチェスピースデータを探す
        SpecialSmeltData targetSmeltData = null;
        // targetId is stored before the search and is what requestSpecialSmelt later sends; the
        // matching entry is found by a linear scan.
        targetId = chessmanData.getChessId();
        for (int i = 0; i < sortedList.Count; i++)
        {
            if (sortedList[i].targetId == targetId)
            {
                targetSmeltData = sortedList[i];
                break;
            }
        }
        
        // (ありえない)特殊合成可能リストの中に選択されたチェスピースがない場合
        if (targetSmeltData == null)
        {
            // Logs and returns without a dialog when the id is not in the list.
            UnityEngine.Debug.LogError("[PageSpecialSmelt][showSpecialSmeltDialog] Cannot find special smelt data : " + targetId);
            return;
        }
        
        System.Collections.Generic.List<ChessmanData> materialList = new System.Collections.Generic.List<ChessmanData>(targetSmeltData.material.Length);
        
        // 素材チェスピースメタデータ
        for (int i = 0; i < targetSmeltData.material.Length; i++)
        {
            // Metadata keeps the material order, so a repeated material id appears once per
            // occurrence.
            materialList.Add(loader.getChessmanData(targetSmeltData.material[i]));
        }

        // 素材チェスピースの入手状態
        System.Collections.Generic.List<string> materialState = getMaterialStates(materialList);
        
        // 捜査線合成画面表示
        string dialogTitle = chessmanData.dialogTitleText();
        string lblMsg = null;
        // smeltEnabled only becomes true when coin covers the cost and every material state is
        // "ok".
        bool smeltEnabled = false;
        // 費用チェック
        if (PlayerPostman.instance.playerData.coin >= targetSmeltData.cost)
        {
            lblMsg = localization.Get("lbl_special_smelt_cost").Replace("{num}", targetSmeltData.cost.ToString("N0"));
            
            // 素材チェック
            bool isMaterialOk = false;
            // The first material that is not ok decides the appended message and stops the scan;
            // "not exist" and "favor" share one message, and "in team" has its own. isMaterialOk
            // is set true in each of those blocking cases.
            for (int i = 0; i < materialState.Count; i++)
            {
                if (materialState[i] == "not exist")
                {
                    lblMsg += localization.Get("dialog_msg_special_smelt_material");
                    isMaterialOk = true;
                    break;
                }
                else if (materialState[i] == "in team")
                {
                    lblMsg += localization.Get("dialog_msg_special_smelt_in_team");
                    isMaterialOk = true;
                    break;
                }
                else if (materialState[i] == "favor")
                {
                    lblMsg += localization.Get("dialog_msg_special_smelt_material");
                    isMaterialOk = true;
                    break;
                }
            }
            
            if (isMaterialOk == false)
            {
                lblMsg += localization.Get("dialog_msg_special_smelt_ok");
                smeltEnabled = true;
            }
        }
        else
        {
            // When coin is short, only the shortage text is shown and materials are not checked
            // for the message.
            lblMsg = localization.Get("lbl_special_smelt_cost_not_enough").Replace("{num}", targetSmeltData.cost.ToString("N0"));
            lblMsg += localization.Get("dialog_msg_special_smelt_cost");
        }
        
        // [button] special smelt
        ButtonInfo info = new ButtonInfo();
        info.buttonText = localization.Get("btn_special_smelt");
        info.buttonColor = Dialog.ButtonColor.Red;
        // The dialog is hidden first, and the request is sent only after that.
        info.callback = ()=>{
            lm.dialogController.hideTopDialogThen(requestSpecialSmelt);
        };
        System.Collections.Generic.List<ButtonInfo> buttonInfos = new System.Collections.Generic.List<ButtonInfo>();
        buttonInfos.Add(info);
        // [button] cancel
        buttonInfos.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));

        DialogLarge dialog = lm.dialogController.showLargeDialogSpecialSmelt(chessmanData, dialogTitle, materialList, materialState, lblMsg, buttonInfos);
        dialog.mediumButtons[0].isEnabled = smeltEnabled;
    }
    
    private System.Collections.Generic.List<string> getMaterialStates(System.Collections.Generic.List<ChessmanData> materialList)
    {
        System.Collections.Generic.List<string> states = new System.Collections.Generic.List<string>(materialList.Count);
        
        BoxData boxData = PlayerPostman.instance.playerData._box;

        System.Collections.Generic.List<BoxData.ChessData> chessDataList = null;
        
        // 対象素材を見つけたらcandidatesに追加して次の素材の候補から外す
        candidates.Clear();
        
        // Materials [A, A] with one usable A give "ok" then "not exist": the first pass claims
        // that piece in candidates, and filterByCandidates removes it on the second pass.
        for (int i = 0; i < materialList.Count; i++)
        {
            
            // 所持品から素材となるチェスピースを探す
            chessDataList = BoxData.findChesspiecesByChessId(boxData, materialList[i].getChessId());
            // 前段階で見つけた素材を除外する
            chessDataList = filterByCandidates(chessDataList);
            // 候補の素材リストが空で素材がない 
            if (chessDataList.Count == 0)
            {
                // Filters run in the order candidates, favourite, team, so the state names the
                // filter that emptied the list: two A pieces, one favourite and one in a team,
                // give "in team".
                states.Add("not exist");
            }
            else
            {
                // 候補の素材リストからお気に入りを除く
                chessDataList = filterByFavor(chessDataList);
                // 除外後でも候補の素材リストが空でお気に入り登録している
                if (chessDataList.Count == 0)
                {
                    states.Add("favor");
                }
                else
                {
                    // 候補の素材リストからチームで使われている素材を除く
                    chessDataList = filterByTeam(chessDataList, boxData);
                    // 除外後でも候補の素材リストが空でチーム登録している
                    if (chessDataList.Count == 0)
                    {
                        states.Add("in team");
                    }
                    // ok
                    else
                    {
                        states.Add("ok");
                        // The first remaining piece is claimed for this material and is sent with
                        // the request.
                        candidates.Add(chessDataList[0]);
                    }
                }
            }
        }
        
        return states;
    }
    
    private System.Collections.Generic.List<BoxData.ChessData> filterByFavor(System.Collections.Generic.List<BoxData.ChessData> chessList)
    {
        // Each filter removes entries from the list it is given, walking backwards so that
        // removals do not shift unvisited indices, and returns that same list.
        for (int i = chessList.Count - 1; i >= 0; i--)
        {
            if (chessList[i].favorite == true)
            {
                chessList.RemoveAt(i);
            }
        }
        
        return chessList;
    }

    private System.Collections.Generic.List<BoxData.ChessData> filterByCandidates(System.Collections.Generic.List<BoxData.ChessData> chessList)
    {
        for (int i = chessList.Count - 1; i >= 0; i--)
        {
            if (candidates.Contains(chessList[i]) == true)
            {
                chessList.RemoveAt(i);
            }
        }
        
        return chessList;
    }
    
    private System.Collections.Generic.List<BoxData.ChessData> filterByTeam(System.Collections.Generic.List<BoxData.ChessData> chessList, BoxData boxData)
    {
        for (int i = chessList.Count - 1; i >= 0; i--)
        {
            if (BoxData.isChesspieceInTeam(boxData, chessList[i]._id) == true)
            {
                chessList.RemoveAt(i);
            }
        }
        
        return chessList;
    }
    
    private void requestSpecialSmelt()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();

        // Sends the targetId and candidates left by the last showSpecialSmeltDialog call.
        BoxPostman.instance.requestSpecialSmelt(targetId, candidates, onSpecialSmeltOK, handleSpecialSmeltError);
    }
    
    private void onSpecialSmeltOK(PlayerData playerData)
    {
        LobbyManager lm = LobbyManager.instance;
        
        // update player info
        lm.topFrame.updatePlayerInfo(playerData);
        // Only the connection dialog needs hiding, because the smelt dialog closed before the
        // request was sent.
        lm.dialogController.hideConnectionDialogThen(()=>{
            StartCoroutine(smeltAnimation());
        });
    }
    
    private void handleSpecialSmeltError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        // Retrying resends the same targetId and candidates; the other callback hides the
        // connection dialog.
        lm.handleError(errorCode, code, errorMessage, requestSpecialSmelt, lm.dialogController.hideConnectionDialog);
    }
    
    private System.Collections.IEnumerator smeltAnimation()
    {
        LobbyManager lm = LobbyManager.instance;
        BoxData box = PlayerPostman.instance.playerData._box;
        // The result shown is the last entry of the box array.
        BoxData.ChessData lastChessman = box.vChesspieces[box.vChesspieces.Length - 1];
        ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(lastChessman.chessId);
        
        // sound
        StartCoroutine(playSound(lm));

        // fade out
        yield return lm.fadeout(1);
        
        // show result of smelt
        lm.detailPanel.showDetail(chessmanData);
        
        // Fades back in with the detail panel showing the result.
        yield return lm.fadein(0.6f);
    }
    
    private System.Collections.IEnumerator playSound(LobbyManager lm)
    {
        // play smelt sound
        NGUITools.PlaySound(lm.audioClipSmelt);
        
        // The sound runs in its own coroutine so the fade-out starts at once.
        yield return null;
    }
}
