using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using JsonFx.Json;
using Quaritix;

public class LogoManager : DCBase {

	public AudioSource bgm;
	public DCDialogController dialogController;
	public UISprite whiteSprite;
	public UISprite quaritixLogo;
	public UISprite startButton;
	public UILabel versionInfo;
	public UILabel displayId;
	public UIButton resetButton;
	public UIButton clearDataButton;
	public UIButton removeAssetBundleButton;
	public DCUIEventHandler clickHandler;
	
	private UIInput loginKeyInput;

	public float logoDelayTime = 1f;
	public float logoFadeOutTime = 1f;
	public float whiteMaskFadeOutTime = 1f;
	public float buttonPingPongTime = 0.7f;

	private bool l10nOK;
	private bool eulaOK;
	private DialogLarge transferDialog;

	public UIInput playerNameInput;
	
	private ILogoStarter starter;
	
	private void OnEnable() {
		if(starter == null) {
			#if UNITY_ANDROID || NGUI_ANDROID
				starter = new ImpAndroidLogoStarter();
			#elif UNITY_IOS
				starter = new ImpIOSLogoStarter();
			#else
				starter = new ImpWebLogoStarter();
			#endif
		}
		
		if(starter != null) {
			starter.onLogoEnable(this);
		}
	}
	
	private void OnDisable() {
		if(starter != null) {
			starter.onLogoDisable(this);
		}
		
		starter = null;
	}
	
	private void Awake() {
		string previousVersion = PlayerPrefs.GetString("previous version", "0.0.0"); //使用者上次使用的版本
		if(previousVersion != "1.5.2") { // 當前版本有升級
			if(isVersionOnOrBefore(previousVersion, "0.7.2")) { // 上個版本小於等於 0.7.2
			}
			
			// 放最後
			PlayerPrefs.SetString("previous version", "1.5.2");
		}
	}
	
	private void Update() {
		if(Application.platform == RuntimePlatform.Android) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				DCUtility.minimizeApp();
			}
		}
	}

	// Use this for initialization
	private IEnumerator Start() {
		DCAudioController.playMusic(bgm, 3f);
		
		Time.timeScale = 1f;
		
		DCLocalization l10n = DCLocalization.instance;
		versionInfo.text = l10n.Get("version_info").Replace("{ver}", "1.5.2");
		
		// load display id from storage
		loadDisplayId();

		yield return StartCoroutine(logoFlow());
	}
	
	private void loadDisplayId() {
		if(string.IsNullOrEmpty(displayId.text)) {
			DCIo io = DCIo.instance;
			string encryptedDisplayId = PlayerPrefs.GetString(io.toPrivacy("display id"));
			if(!string.IsNullOrEmpty(encryptedDisplayId)) {
				string display = DCLocalization.instance.Get("display_id").Replace("{id}", io.decrypt(encryptedDisplayId));
				displayId.text = display;
			}
		}
	}

	private IEnumerator logoFlow() {
		yield return new WaitForSeconds(logoDelayTime);

		DCTweenAlpha.Begin(quaritixLogo.gameObject, logoFadeOutTime, 0f);
		yield return new WaitForSeconds(logoFadeOutTime);
		Destroy(quaritixLogo.gameObject);

		DCTweenAlpha.Begin(whiteSprite.gameObject, whiteMaskFadeOutTime, 0f);
		yield return new WaitForSeconds(whiteMaskFadeOutTime);
		Destroy(whiteSprite.gameObject);
		
		// 處理購買請求
		if(starter != null) {
			yield return StartCoroutine(starter.waitForStarter(this));
		}
		
		NGUITools.SetActiveSelf(startButton.gameObject, true);
		TweenAlpha buttonAlphaTween = DCTweenAlpha.Begin(startButton.gameObject, buttonPingPongTime, 0f);
		buttonAlphaTween.style = UITweener.Style.PingPong;
		
		clickHandler.bind(DCUIEventHandler.EventType.Click, clickScreen);
	}

	// 點擊畫面後，檢查資料並進入遊戲主選單
	private void clickScreen(GameObject o) {
		clickHandler.GetComponent<Collider>().enabled = false;
		NGUITools.SetActiveSelf(startButton.gameObject, false);

		if(shouldRunNewAccountFlow()) {
			StartCoroutine(newAccountFlow());
		} else {
			checkServerConfig();
		}
	}
	
	#region flow for checkServerConfig
	
	private void checkServerConfig() {
		dialogController.showConnecting();
		Authentication auth = Authentication.instance;
		auth.requestServerSetting(
			/** onOK */ delegate(ServerSettingData settings) {
				if(settings.needLoginKey && !auth.isAccountExist()) {
					// show input login key
					dialogController.hideConnectionDialogThen(showLoginKeyDialog);
				} else {
					startRequestToken();
				}
			},
			/** onFail */ handleServerConfigError
		);
	}
	
	#endregion
	
	#region flow for requestToken
	
	private void startRequestToken() {
		StartCoroutine(_startRequestToken());
	}
	
	private IEnumerator _startRequestToken() {
		dialogController.showConnecting();
		
		Hashtable tokenResult = new Hashtable();
		yield return Authentication.instance.requestToken(tokenResult);
		
		ConnectionData<Dictionary<string, string>> tokenResponse = tokenResult["response"] as ConnectionData<Dictionary<string, string>>;
		if(tokenResponse.errorCode == ServerConnection.ErrorCode.OK) {
			// verify account token OK
			startGetPlayerData();
		} else if(tokenResponse.errorCode == ServerConnection.ErrorCode.NoAccount) {
			// need to create anonymous account with default name
			createAccountWithDefaultName();
		} else {
			handleRequestTokenError(tokenResponse.errorCode, tokenResponse.code, tokenResponse.errorMessage);
		}
	}
	
	#endregion
	
	#region flow for getDataList
	
	private void startGetPlayerData() {
		dialogController.showConnecting();
		PlayerPostman.instance.getPlayerFullData(delegate() {
			// decrypt displayId if exist
			loadDisplayId();
			
			ChessPostman.instance.checkChessmanDictionaryVersion(/** OK */ checkEnchantmentData, /** error */ handleCheckChessmanVersionError);
		},
		handleGetPlayerDataError
		);
	}
	
	#endregion
	
	#region flow for checkEnchantmentData
	
	private void checkEnchantmentData() {
		dialogController.showConnecting();
		DownloadPostman.instance.checkEnchantmentVersion(
			delegate() {
				checkDownloadableData();
			},
			handleCheckEnchantmentError
		);
	}
	#endregion
	
	#region flow for checkDownloadableData
	
	private void checkDownloadableData() {
		dialogController.showConnecting();
		DownloadPostman.instance.checkStringDictionaryVersion(
			delegate() {
				checkSmeltData();
			},
			handleCheckDownloadableDataError
		);
	}
	
	#endregion
	
	#region flow for checkSmeltData
	
	private void checkSmeltData() {
		dialogController.showConnecting();
		DownloadPostman.instance.checkSmeltVersion(
			delegate() {
				checkAssetBundleInfo();
			}, handleCheckSmeltDataError
		);
	}
	
	#endregion
	
	#region flow for check asset bundle
	private void checkAssetBundleInfo() {
		dialogController.showConnecting();
		DownloadPostman.instance.checkAssetBundleInfo(onAssetBundleInfoOK, handleCheckAssetBundleInfoError);
	}
	
	private void onAssetBundleInfoOK(AssetBundleData info) {
		dialogController.showCheckingFiles();
		StartCoroutine(DownloadPostman.instance.downloadAssetBundle(this, info, onAssetBundleDownloadProgress, onAssetBundleDownloadError));
	}
	
	private void onAssetBundleDownloadProgress(DownloadPostman.AssetDownloadProgress progress) {
		if(progress.everythingOK) {
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			
			checkBoxFavorData();
		} else {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			dialogController.showDownloading(progress.currentFile, progress.totalFiles, progress.currentProgress);
		}
	}
	
	private void onAssetBundleDownloadError(DownloadPostman.ErrorCode error) {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		ButtonInfo retryButtonInfo = new ButtonInfo();
		retryButtonInfo.buttonText = DCLocalization.instance.Get("dialog_btn_retry");
		retryButtonInfo.callback = delegate() {
			dialogController.hideConnectionDialogThen(checkAssetBundleInfo);
		};
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(retryButtonInfo);
		
		if(error == DownloadPostman.ErrorCode.CannotWriteFile) {
			dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_write_file_failed"), buttonInfoList);
		} else if(error == DownloadPostman.ErrorCode.DecompressFail) {
			dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_decompress_failed"), buttonInfoList);
		} else {
			handleCheckAssetBundleInfoError(ServerConnection.ErrorCode.ConnectionError, null, null);
		}
	}
	
	#endregion
	
	#region box favor
	
	private void checkBoxFavorData() {
		BoxFavorData data = DCIo.instance.readPersistentData<BoxFavorData>("d_6");
		if(data == null) {
			data = new BoxFavorData();
			data.displayId = PlayerPostman.instance.getDisplayId();
			data.initWithBox(PlayerPostman.instance.playerData._box);
			
			DCIo.instance.writePersistentData<BoxFavorData>("d_6", data);
			
			playFlow();
		} else if(!data.isChanged) {
			playFlow();
		} else {
			syncBoxFavorData();
		}
	}
	
	private void syncBoxFavorData() {
		dialogController.showConnecting();
		
		BoxFavorData data = DCIo.instance.readPersistentData<BoxFavorData>("d_6");
		BoxPostman.instance.updateBoxFavor(data, playFlow, handleUpdateBoxFavorError);
	}
	#endregion
	
	#region flow for play
	
	private void playFlow() {
		// check tutorial
		PlayerData playerData = PlayerPostman.instance.playerData;
		if(playerData._achievement.getNextTutorialIndex() == 0) {
			StartCoroutine(loadLevel("tutorial 1"));
			return;
		}
		
		// check battle
		BattlefieldData battleData = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		if(battleData != null && battleData.status != BattlefieldData.BattleStatus.Win && battleData.status != BattlefieldData.BattleStatus.Lose) {
			DungeonData dungeonData = battleData.dungeonData;
			dungeonData.dropChest = null;
			dungeonData.specialChest = null;
			DCIo.instance.writePersistentData<BattlefieldData>("d_2", battleData);
			
			StartCoroutine(loadLevel("game play"));
			return;
		}
		
		StartCoroutine(loadLevel("lobby"));
	}
	
	private IEnumerator loadLevel(string levelName) {
		DCAudioController.stopMusic(1f);
		
		yield return new WaitForSeconds(1f);
		
		Application.LoadLevel(levelName);
	}
	
	#endregion
	
	#region flow for new account

	private void showLoginKeyDialog() {
		ButtonInfo buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
		buttonInfo.callback = onSubmitLoginKey;

		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(buttonInfo);

		DialogMedium dialog = dialogController.showLoginKeyDialog(buttonInfoList, 0);
		loginKeyInput = dialog.loginKeyInput;
		EventDelegate.Set(loginKeyInput.onChange, delegate () {
			string text = loginKeyInput.value;
			text = text.Trim ().ToUpper();
			loginKeyInput.value = text; // this is not another call to onCahnge
		});
	}
	
	private void onSubmitLoginKey() {
		if(loginKeyInput.value.Length == 6) {
			dialogController.hideTopDialogThen(startRequestToken);
		}
	}

	private string getUserLoginKey() {
		// The dialog is destroyed once hidden; its input still holds the key typed.
		if(object.ReferenceEquals(loginKeyInput, null)) {
			return string.Empty;
		}
		return loginKeyInput.value;
	}

	private bool shouldRunNewAccountFlow() {
		// 沒有預設帳號
		return !Authentication.instance.isAccountExist();
	}
	
	private IEnumerator newAccountFlow() {
		DialogLarge largeDialog = null;

		l10nOK = true;

		// 檢查 l10n 是否載入完畢
		do { yield return null; } while(!l10nOK); // delay 一個 frame，確保 l10n 會先 load
		
		// show eula
		largeDialog = dialogController.showEulaMenu();
		EventDelegate.Set(largeDialog.readEULAButton.onClick, showEulaPage);
		EventDelegate.Set(largeDialog.agreeEULAButton.onClick, onClickAgreeEula);
		EventDelegate.Set(largeDialog.disagreeEULAButton.onClick, onClickDisagreeEula);
		
		// 等待玩家是否同意 eula
		do { yield return null; } while(!eulaOK);
		
		// show 建立帳戶/轉移帳戶選項舊帳號
		showCreateOrTransferDialog();
		
		yield return null;
	}

	private void showEulaPage() {
		// show EULA
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(dialogController.okThenCloseButton("dialog_btn_close"));
		
		string format = "EULA/eula {region}";
		
		string eulaText = null; // left text to dialog
		
		TextAsset asset = Resources.Load(format.Replace("{region}", "zhTW")) as TextAsset;
		eulaText = asset.text;
		
		DialogLarge dialog = dialogController.showLargeDialog(null, string.Empty, eulaText, buttonInfoList, false);
		dialog.portraitChessman.useQuaritixIcon();
	}
	
	private void onClickAgreeEula() {
		eulaOK = true;
	}
	
	private void onClickDisagreeEula() {
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(dialogController.okThenCloseButton());
		dialogController.showSmallDialog(DCLocalization.instance.Get("msg_disagree_eula"), buttonInfoList, false);
	}
	
	private void showCreateOrTransferDialog() {
		DCLocalization l10n = DCLocalization.instance;

		// create
		ButtonInfo createButtonInfo = new ButtonInfo();
		createButtonInfo.buttonColor = Dialog.ButtonColor.Red;
		createButtonInfo.buttonText = l10n.Get("btn_new_account");
		createButtonInfo.callback = delegate() {
			dialogController.hideTopDialogThen(checkServerConfig);
		};
		
		// transfer
		ButtonInfo transferButtonInfo = new ButtonInfo();
		transferButtonInfo.buttonText = l10n.Get("btn_transfer_account");
		transferButtonInfo.callback = showTransferDialog;
		
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(createButtonInfo);
		buttonInfoList.Add(transferButtonInfo);
		
		dialogController.showMediumDialog(l10n.Get("dialog_ttl_create_account"), l10n.Get("msg_create_account"), buttonInfoList, true);
	}
	
	private void showTransferDialog() {
		DCLocalization l10n = DCLocalization.instance;
		
		// submit
		ButtonInfo submitButtonInfo = new ButtonInfo();
		submitButtonInfo.buttonText = l10n.Get("dialog_btn_ok");
		submitButtonInfo.callback = submitTransferCode;
		
		// cancel
		ButtonInfo cancelButtonInfo = new ButtonInfo();
		cancelButtonInfo.buttonText = l10n.Get("dialog_btn_cancel");
		cancelButtonInfo.callback = showCreateOrTransferDialog;
		
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(submitButtonInfo);
		buttonInfoList.Add(cancelButtonInfo);
		
		this.transferDialog = dialogController.showTransferMenu(buttonInfoList);
	}
	
	#endregion

	#region flow for createAccount

	private void createAccountWithDefaultName() {
		reset(false);

		string defaultName = DCLocalization.instance.Get("default_player_name");
		Authentication.instance.createAccount(defaultName, getUserLoginKey(), createAccountOK, new APIPostman.OnFail(handleCreateAccountError));
	}
	
	
	private void createAccountOK() {
		// show name input
		dialogController.hideConnectionDialogThen(showPlayerNameDialog);
	}
	
	private void showPlayerNameDialog() {
		DCLocalization l10n = DCLocalization.instance;
		
		// ok
		ButtonInfo okButtonInfo = new ButtonInfo();
		okButtonInfo.buttonText = l10n.Get("dialog_btn_ok");
		okButtonInfo.callback = onSubmitUserName;

		// skip naming
		ButtonInfo skipNamingButtonInfo = new ButtonInfo();
		skipNamingButtonInfo.buttonText = l10n.Get("dialog_btn_skip_naming");
		skipNamingButtonInfo.callback = onSkipNaming;

		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(okButtonInfo);
		buttonInfoList.Add(skipNamingButtonInfo);
		
		DialogMedium dialog = dialogController.showUserNameDialog(buttonInfoList, 0);
		
		playerNameInput = dialog.userNameInput;
	}

	private void onSubmitUserName() {
		string input = playerNameInput.value;
		input = PlayerPostman.instance.correctPlayerName(input);
		if(PlayerPostman.instance.validatePlayerName(input)) {
			dialogController.hideTopDialog();
			dialogController.showConnecting();
			PlayerPostman.instance.setPlayerName(input, startGetPlayerData, new APIPostman.OnFail(handleRenameError));
		} else {
			List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
			buttonInfoList.Add(dialogController.okThenCloseButton());
			dialogController.showSmallDialog(DCLocalization.instance.Get("dialog_msg_invalid_player_name"), buttonInfoList, false);
		}
	}

	//開始遊戲按鈕 skip略過
	public void onSkipNaming() {
		playerNameInput.value = DCLocalization.instance.Get ("default_player_name");
		onSubmitUserName ();
	}
	#endregion
	
	#region handle errors
	
	private void handleServerConfigError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, checkServerConfig, null);
	}
	
	private void handleRequestTokenError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, startRequestToken, null);
	}

	private void handleCreateAccountError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		if(string.IsNullOrEmpty(getUserLoginKey())) {
			handleError(errorCode, code, errorMessage, createAccountWithDefaultName, null);
		} else {
			// login key error
			if (code == "000008") {
				string msg = DCLocalization.instance.Get ("dialog_msg_invalid_login_key");
				ButtonInfo buttonInfo = new ButtonInfo();
				buttonInfo.buttonText = DCLocalization.instance.Get("dialog_btn_ok");
				buttonInfo.callback = delegate() {
					dialogController.hideConnectionDialogThen(showLoginKeyDialog);
				};
				
				List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
				buttonInfoList.Add(buttonInfo);
				dialogController.showConnectionMessage(msg, buttonInfoList);
			} else {
				handleError(errorCode, code, errorMessage, createAccountWithDefaultName, null);
			}
		}
	}
	
	private void handleRenameError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, null, showPlayerNameDialog);
	}
	
	private void handleGetPlayerDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, startGetPlayerData, null);
	}

	private void handleCheckChessmanVersionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, startGetPlayerData, null);
	}
	
	private void handleCheckEnchantmentError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, checkEnchantmentData, null);
	}

	private void handleCheckDownloadableDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, checkDownloadableData, null);
	}
	
	private void handleCheckAssetBundleInfoError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, checkAssetBundleInfo, null);
	}

	private void handleCheckSmeltDataError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		handleError(errorCode, code, errorMessage, checkSmeltData, null);
	}
	
	private void handleUpdateBoxFavorError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		if(ServerConnection.MatchErrorCode(40203, code)) {
			DCIo.instance.removePersistentData("d_6");
			checkBoxFavorData();
		} else {
			handleError(errorCode, code, errorMessage, syncBoxFavorData, null);
		}
	}
	
	private void handleTransferCodeError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		DCLocalization l10n = DCLocalization.instance;
		string message = null;
		if(ServerConnection.MatchErrorCode(203, code)) {
			message = l10n.Get("msg_transfer_fail");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
		} else if(ServerConnection.MatchErrorCode(202, code)) {
			message = l10n.Get("msg_transfer_fail");
			message = message.Replace("{error_code_format}", l10n.Get("error_code_format"));
			message = message.Replace("{code}", code);
		} else {
			handleError(errorCode, code, errorMessage, null, dialogController.hideConnectionDialog);
		}
		
		if(message != null) {
			List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
			buttonInfoList.Add(dialogController.connectionOKThenCloseButton());
			dialogController.showConnectionMessage(message, buttonInfoList);
		}
	}
	
	private void handleError(ServerConnection.ErrorCode errorCode, string code, string errorMessage, EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
		dialogController.showErrorMessage(errorCode, code, errorMessage, onRetry, onCancel);
	}
	
	#endregion
	
	public void onClickResetButton() {
		DCLocalization l10n = DCLocalization.instance;
		
		ButtonInfo doResetButtonInfo = new ButtonInfo();
		doResetButtonInfo.buttonColor = Dialog.ButtonColor.Red;
		doResetButtonInfo.buttonText = l10n.Get("dialog_btn_reset_account");
		doResetButtonInfo.callback = delegate() {
			dialogController.hideTopDialogThen(delegate() {
				reset(false);
			});
		};
		
		List<ButtonInfo> buttonInfoList = new List<ButtonInfo>();
		buttonInfoList.Add(doResetButtonInfo);
		buttonInfoList.Add(dialogController.okThenCloseButton("dialog_btn_cancel"));
		
		dialogController.showMediumDialog(l10n.Get("dialog_ttl_warn"), l10n.Get("dialog_msg_reset_account"), buttonInfoList, true);
	}
	
	public void onClickClearDataButton() {
		DCIo.instance.removePersistentData("d_2");
		ChessPostman.instance.clearDictionary();
		DownloadPostman.instance.clearData(false);
		DCIo.instance.removePersistentData("d_6");
	}

	public void onClickRemoveAssetBundleButton() {
		DCIo.instance.removePersistentData("d_7");
		DCIo.instance.removeFolder("a");
		DCIo.instance.removeFolder("u");
	}

	private void reset(bool removeAssetBundle) {
		PlayerPrefs.DeleteAll();
		
		Authentication auth = Authentication.instance;
		auth.reset();
		
		DCIo.instance.removePersistentData("d_2");
		ChessPostman.instance.clearDictionary();
		DownloadPostman.instance.clearData(removeAssetBundle);
		DCIo.instance.removePersistentData("d_6");
		PlayerPrefs.SetString("previous version", "1.5.2");
	}
	
	private void submitTransferCode() {
		string id = transferDialog.displayIdInput.value;
		string code = transferDialog.transferCodeInput.value;
		if(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(code)) {
			return;
		}
		
		dialogController.showConnecting();
		Authentication.instance.requestTransfer(id, code, delegate(string token) {
			dialogController.hideConnectionDialogThen(delegate() {
				dialogController.hideTopDialogThen(delegate() {
					clickScreen(null);
				});
			});
		}, handleTransferCodeError);
	}
	
	#region old version
	private bool isVersionOnOrBefore(string previousVersion, string targetVersion) {
		if(string.IsNullOrEmpty(previousVersion)) {
			return true;
		}
		
		if(previousVersion == targetVersion) {
			return true;
		}
		
		// get version
		Match match0 = Regex.Match(previousVersion, @"^(?<v0>\d+)\.(?<v1>\d+)\.(?<v2>\d+)(?:\.(?<v3>\d+))?$");
		if(match0.Success) {
			Match match1 = Regex.Match(targetVersion, @"^(?<v0>\d+)\.(?<v1>\d+)\.(?<v2>\d+)(?:\.(?<v3>\d+))?$");
			
			// compare version number
			for(int i = 1; i < match1.Groups.Count; ++i) {
				string i0 = string.IsNullOrEmpty(match0.Groups[i].Value) ? "0" : match0.Groups[i].Value;
				string i1 = string.IsNullOrEmpty(match1.Groups[i].Value) ? "0" : match1.Groups[i].Value;
				
				int n0;
				if(!int.TryParse(i0, out n0)) {
					Debug.LogWarning("Parse previous version failed. " + previousVersion);
					return true;
				}
				
				int n1 = int.Parse(i1);
				if(n0 < n1) {
					return true;
				}
				if(n0 > n1) {
					return false;
				}
			}
			
			return false;
		}
		
		Debug.LogWarning("Previous version match failed. " + previousVersion);
		return true;
	}
	#endregion
}
