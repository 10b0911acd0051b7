/*
 * News page that, on enter, runs a chain of server steps: server settings, chessman dictionary,
 * enchantment, string dictionary and smelt version checks, then asset bundle info, and then the
 * asset bundle download. Each success callback starts the next step, and each error handler asks
 * LobbyManager.handleError to retry that same step. After the download completes it fetches news
 * and shows it in a dialog; enter waits by checking connectionOK each frame, then shows the title
 * bar and waits for its animation. Closing the news either prompts about unread messages and opens
 * the messages page, or goes to the lobby's default page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

public class PageNews : LobbyPage
{

    /// <summary>
    /// Kept so closeNews can read newMessages after the dialog closes; leave clears it.
    /// </summary>
    private NewsData _data;
    /// <summary>
    /// Set only in didGetNews, which ends the wait loop in enter.
    /// </summary>
    private bool connectionOK;

    public override string getPageName()
    {
        return "news";
    }

    public override bool canChangeToNews()
    {
        return false;
    }

    public override bool isTabEnabled()
    {
        return false;
    }

    public override bool isTabHidden()
    {
        return false;
    }

    public override LobbyBottomFrame.TabNames tabName()
    {
        return LobbyBottomFrame.TabNames.None;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        connectionOK = false;
        requestServerSettings();
        while (!connectionOK)
        {
            yield return null;
        }

        // showTitleBar returns the length of its animation, and enter waits that long before
        // finishing.
        float duration = lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_news"), LobbyTitleBar.Size.Normal, null);
        yield return new WaitForSeconds(duration);
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
    {
        _data = null;
        // Waits for the duration that hideTitleBar returns.
        yield return new WaitForSeconds(lm.hideTitleBar());
    }

    private void requestServerSettings()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        Authentication.instance.requestServerSetting(
            (ServerSettingData res) =>
            {
                checkChessmanDictionary();
            },
            handleRequestServerSettingsError);
    }

    private void checkChessmanDictionary()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        ChessPostman.instance.checkChessmanDictionaryVersion(checkEnchantmentData, handleCheckChessmanDictionaryError);
    }

    private void checkEnchantmentData()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        DownloadPostman.instance.checkEnchantmentVersion(checkDownloadableData, handleCheckEnchantmentError);
    }

    private void checkDownloadableData()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        DownloadPostman.instance.checkStringDictionaryVersion(checkSmeltData, handleCheckDownloadableDataError);
    }

    private void checkSmeltData()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        DownloadPostman.instance.checkSmeltVersion(checkAssetBundleInfo, handleCheckSmeltDataError);
    }

    private void checkAssetBundleInfo()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        DownloadPostman.instance.checkAssetBundleInfo(onAssetBundleInfoOK, handleCheckAssetBundleInfoError);
    }

    private void onAssetBundleInfoOK(AssetBundleData info)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showCheckingFiles();
        // The download coroutine runs on this page and reports through the progress callback until
        // everythingOK is set, or through the error callback.
        StartCoroutine(DownloadPostman.instance.downloadAssetBundle(this, info,
            onAssetBundleDownloadProgress,
            onAssetBundleDownloadError));
    }

    private void onAssetBundleDownloadProgress(DownloadPostman.AssetDownloadProgress progress)
    {
        // Once everything is done, the system sleep setting is restored and the news fetch starts;
        // until then the screen is kept awake and the downloading dialog shows file counts and
        // progress.
        if (progress.everythingOK)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            getNews();
            return;
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        LobbyManager.instance.dialogController.showDownloading(
            progress.currentFile, progress.totalFiles, progress.currentProgress);
    }

    private void onAssetBundleDownloadError(DownloadPostman.ErrorCode error)
    {
        // Sleep is restored on any error; only the two codes below show a message, with no buttons
        // passed.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        if (error == DownloadPostman.ErrorCode.CannotWriteFile)
        {
            LobbyManager.instance.dialogController.showConnectionMessage(
                DCLocalization.instance.Get("dialog_msg_write_file_failed"), null);
        }
        else if (error == DownloadPostman.ErrorCode.DecompressFail)
        {
            LobbyManager.instance.dialogController.showConnectionMessage(
                DCLocalization.instance.Get("dialog_msg_decompress_failed"), null);
        }
    }

    private void getNews()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        NewsPostman.instance.getNewsData(
            (NewsData newsData) =>
            {
                // didGetNews runs only after the connecting dialog is hidden, so the news dialog
                // is not shown under it.
                lm.dialogController.hideConnectionDialogThen(() => didGetNews(newsData));
            },
            handleGetNewsError);
    }

    private void didGetNews(NewsData newsData)
    {
        // Setting the flag lets enter continue, so the title bar appears while the news dialog is
        // open.
        connectionOK = true;

        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        // Set data
        _data = newsData;

        // Set text
        string final = l10n.Get("dialog_msg_news_login_dates").Replace("{num}", newsData.loginDates.ToString()) + "\n";
        // For example, 5 login days gives the localized login line with "5" and a blank line, then
        // for each item a blank line, its title, and its description.
        if (newsData.news != null)
        {
            string transp;
            string dateTimeFormat = l10n.Get("news_time_format");
            for (int i = 0; i < newsData.news.Length; ++i)
            {
                final += "\n";
                final = final + newsData.news[i].title + "\n";
                transp = newsData.news[i].description;
                // The localized date format is placed inside a composite format, so "{0:" + format
                // + "}" renders the date converted to local time.
                transp = transp.Replace("{eventStartDate}", string.Format("{0:" + dateTimeFormat + "}", newsData.news[i].eventStartDate.ToLocalTime()));
                transp = transp.Replace("{eventEndDate}", string.Format("{0:" + dateTimeFormat + "}", newsData.news[i].eventEndDate.ToLocalTime()));
                final = final + transp + "\n";
            }
        }

        List<ButtonInfo> buttons = new List<ButtonInfo>(1);
        ButtonInfo button = new ButtonInfo();
        button.buttonText = l10n.Get("dialog_btn_ok");
        // OK runs closeNews, which decides where the lobby goes next.
        button.callback = closeNews;
        buttons.Add(button);

        lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_news"),
                                             final,
                                             buttons, true);
    }

    private void closeNews()
    {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        // With unread messages, the news dialog is swapped for a prompt whose OK opens the
        // messages page; with none, the lobby goes to its default page.
        if (_data.newMessages > 0)
        {
            lm.dialogController.hideTopDialog();
            List<ButtonInfo> buttons = new List<ButtonInfo>(1);
            ButtonInfo button = new ButtonInfo();
            button.buttonText = l10n.Get("dialog_btn_ok");
            button.callback = gotoMessageBox;
            buttons.Add(button);

            string numOfUnreadMessage = _data.newMessages.ToString();
            lm.dialogController.showMediumDialog(null,
                                             l10n.Get("dialog_msg_unread_message").Replace("{num}", numOfUnreadMessage),
                                             buttons, true);
        }
        else
        {
            lm.dialogController.hideTopDialog();
            lm.changePage(lm.defaultPage);
        }
    }

    private void gotoMessageBox()
    {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.hideTopDialog();
        lm.changePage(lm.getPage("messages"));
    }


    private void handleRequestServerSettingsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        // Only a retry of this step is passed, so each failure in the chain is retried from the
        // step that failed.
        lm.handleError(errorCode, code, errorMessage, requestServerSettings);
    }

    private void handleCheckChessmanDictionaryError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, checkChessmanDictionary);
    }

    private void handleCheckEnchantmentError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, checkEnchantmentData);
    }

    private void handleCheckDownloadableDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, checkDownloadableData);
    }

    private void handleCheckSmeltDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, checkSmeltData);
    }

    private void handleCheckAssetBundleInfoError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, checkAssetBundleInfo);
    }

    private void handleGetNewsError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
    {
        LobbyManager lm = LobbyManager.instance;
        lm.handleError(errorCode, code, errorMessage, getNews);
    }
}
