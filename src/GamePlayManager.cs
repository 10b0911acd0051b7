/*
 * Runs one battle scene as a singleton that other classes reach through instance. OnEnable builds
 * three state machines: the main game flow, a UI busy/idle gate driven by the holdUI counter, and
 * the current turn. Start loads the dungeon data and enters "init", and endTurn then rotates the
 * Hero, Dungeon and Battle turns, checking camp HP for the end of the game. The rest saves battle
 * progress, plays sounds and music, sets game speed and offers a paid redraw of the hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritix;
using UnityEngine;


/// <summary>
/// Game play manager.
/// </summary>
public class GamePlayManager : DCBase {
	private static GamePlayManager mInstance;
	/// <summary>
	/// Looked up lazily with FindObjectOfType and cached; OnDestroy clears the cache only when it
	/// points at this object.
	/// </summary>
	public static GamePlayManager instance {
		get {
			if (mInstance == null)
				mInstance = FindObjectOfType(typeof(GamePlayManager)) as GamePlayManager;
			
			return mInstance;
		}
	}

	// game sound
	public AudioSource bgm;
	public AudioClip audioClipConfirm;
	public AudioClip audioClipReconfirm;
	public AudioClip audioClipCancel;
	public AudioClip audioClipAlert;
	public AudioClip audioChestOpen;
	public AudioClip audioVictory;
	public AudioClip audioFailure;

	// prefebs
	public DungeonDataPostman dungeonDataPostman;
	private DungeonData _dungeonData;

	public GamePlayUIController uiController;
	public StepController stepController;
	public GamePlayPrefabCenter prefabCenter;
	public DCResourcePool resourcePool;
	public Battlefield bf;
	public GamePlayEventCenter eventCenter;
	public DeadFlow deadFlow;
	public SummonFlow summonFlow;
	
	// labels
	public UILabel turnNumberText;
	public UISprite playerName;
	public UISprite playerNameGlow;
	public UISprite dungeonName;
	public UISprite dungeonNameGlow;
	
	public DCPlayer hero;
	public DCPlayer dungeon;
	
	public GameObject heroStack;
	public GameObject heroGraveyardStack;
	public GameObject outside;
	
	public GameObject dungeonStack;
	public GameObject dungeonGraveyardStack;
	
	// Game main flow
	public enum Turn {
		Hero,
		Dungeon,
		Battle,
	};
	/// <summary>
	/// endTurn cycles through this order, and the turn number rises each time the index wraps back
	/// to 0.
	/// </summary>
	public Turn[] gameFlow = new Turn[]{
		Turn.Hero,
		Turn.Dungeon,
		Turn.Battle,
	};
	
	private FSMProxy<GamePlayManager> _fsm;
	private FSMProxy<GamePlayManager> _uiFsm;
	private FSMProxy<GamePlayManager> _turnFsm;
	private int _holdUINum;
	
	private int _currentFlowIndex = -1;
	private int _currentTurnNumber = 0;
	
	/// <summary>
	/// Main-machine state entered when each turn starts; the next mapping gives the matching
	/// turn-machine state.
	/// </summary>
	private Dictionary<Turn, string> _turnNameMapping = new Dictionary<Turn, string> {
		{ Turn.Hero, "heroStart" },
		{ Turn.Dungeon, "dungeonStart" },
		{ Turn.Battle, "battleStart" },
	};
	private Dictionary<Turn, string> _turnStateMapping = new Dictionary<Turn, string> {
		{ Turn.Hero, "heroTurn" },
		{ Turn.Dungeon, "dungeonTurn" },
		{ Turn.Battle, "battleTurn" },
	};
	/// <summary>
	/// Set once the mission type has been read from saved data, after which showCoinRedrawDialog
	/// uses the cached missionType.
	/// </summary>
	private bool didGetMissionType;
	
	private void OnDestroy() {
		// setGameSpeed changes the global Time.timeScale, so it is reset to 1 to keep the speed-up
		// out of the next scene.
		Time.timeScale = 1;
		
		if ( mInstance == this) {
			mInstance = null;
		}
		_fsm = null;
		_uiFsm = null;
		_turnFsm = null;
		
		NotificationCenter.DefaultCenter().offNotifications();
	}

	public void playConfirmSound() {
		NGUITools.PlaySound(audioClipConfirm);
	}
	
	public void playReConfirmSound() {
		NGUITools.PlaySound(audioClipReconfirm);
	}
	
	public void playCancelSound() {
		NGUITools.PlaySound(audioClipCancel);
	}
	
	public void playAlertSound() {
		NGUITools.PlaySound(audioClipAlert);
	}
	
	public DungeonData dungeonData {
		get {
			return _dungeonData;
		}
	}
	
	public FSMProxy<GamePlayManager> fsm {
		get {
			return _fsm;
		}
	}
	
	public FSMProxy<GamePlayManager> turnFsm {
		get {
			return _turnFsm;
		}
	}
	
	/// <summary>
	/// The label shows the countdown of the dungeon leader's MoraleCountDown when one exists, else
	/// the turn number, and pops with a scale tween to twice its size.
	/// </summary>
	public int currentTurnNumber {
		get {
			return _currentTurnNumber;
		}
		set {
			_currentTurnNumber = value;
			MoraleCountDown skill = getCountDownSkill();
			if (skill == null) {
				turnNumberText.text = _currentTurnNumber.ToString();
			} else {
				turnNumberText.text = skill.getCountDown().ToString();
			}
			
			TweenScale tween = DCTweenScale.Begin(turnNumberText.gameObject, 0.5f, Vector3.one * 2f);
			tween.animationCurve = uiController.buttonScaleCurve;
		}
	}
	
	private MoraleCountDown getCountDownSkill() {
		// Only the first leader is checked; the first of its IStageStart components that is a
		// MoraleCountDown is returned.
		if (dungeon.leader != null && dungeon.leader.Count > 0) {
			Chessman captain = dungeon.leader[0];
			List<IStageStart> components = captain.getComponents<IStageStart>();
			if (components != null) {
				MoraleCountDown countDow = null;
				for (int i = 0; i < components.Count; ++i) {
					countDow = components[i] as MoraleCountDown;
					if (countDow != null) {
						return countDow;
					}
				}
			}
		}
		return null;
	}
	
	public DCPlayer getPlayer(DCPlayer.Camp camp) {
		if (camp == DCPlayer.Camp.Hero) {
			return hero;
		} else {
			return dungeon;
		}
	}
	
	/// <summary>
	/// Calls nest: the first hold sets the UI machine busy and only the last matching release
	/// returns it to idle. Example: startEvent holds (1), a handler's startImmediateEvent holds (2)
	/// and releases (1), and the UI stays busy until startEvent releases (0).
	/// </summary>
	public void holdUI() {
		if (_holdUINum == 0) {
			_uiFsm.changeState("busy");
		}
		_holdUINum++;
	}
	
	public void releaseUI() {
		_holdUINum--;
		
		if (_holdUINum == 0) {
			_uiFsm.changeState("idle");
		}
	}
	
	public void endTurn() {
		// The first call starts at flow index 0 and turn 1 with no HP check.
		if (_currentTurnNumber == 0) {
			_currentFlowIndex = 0;
			currentTurnNumber = 1;
			_turnFsm.changeState(_turnStateMapping[gameFlow[_currentFlowIndex]]);
			_fsm.changeState(_turnNameMapping[gameFlow[_currentFlowIndex]]);
		} else {
			// Example: from Battle at index 2, (2 + 1) % 3 = 0 gives Hero, and because the index
			// wrapped to 0 the turn number goes from 4 to 5.
			_currentFlowIndex = (_currentFlowIndex + 1) % gameFlow.Length;
			Turn turn = gameFlow[_currentFlowIndex];
			// The turn machine is cleared before the HP check, so no turn state stays active if
			// the game ends here.
			_turnFsm.changeStateToNil();
			if (checkCampHp()) {
				if (_currentFlowIndex == 0) {
					currentTurnNumber++;
				}
				string turnState = _turnStateMapping[turn];
				string gameState = _turnNameMapping[turn];
				_turnFsm.changeState(turnState);
				_fsm.changeState(gameState);
			}
		}
	}

	private bool gameIsOnGoing = true;
	/// <summary>
	/// Hero HP is tested first, so the hero loses when both camps are at 0 or below. Once the game
	/// has ended the flag stays false, and later calls return false without entering the win or
	/// lose state again.
	/// </summary>
	public bool checkCampHp () {
		if (hero.campHp <= 0 && gameIsOnGoing) {
			_turnFsm.changeStateToNil();
			_fsm.changeState("heroLose");
			gameIsOnGoing = false;
		} else if (dungeon.campHp <= 0 && gameIsOnGoing) {
			_turnFsm.changeStateToNil();
			_fsm.changeState("heroWin");
			gameIsOnGoing = false;
		} else if (gameIsOnGoing) {
			gameIsOnGoing = true;
		}
		return gameIsOnGoing;
	}
	
	public BattlefieldData getBattlefieldData() {
		// Attaches the dungeon data held in memory, so anything saved back carries its current
		// redrawCount. Returns null when nothing is stored under "d_2".
		BattlefieldData data = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		if (data != null) {
			data.dungeonData = dungeonData;
		}
		return data;
	}

	public void saveBattlefieldData() {
		saveBattlefieldData( getBattlefieldData() );
	}
	
	/// <summary>
	/// Status is forced to Ongoing; updateBattlefieldStatus writes a given status instead. Null
	/// data writes nothing.
	/// </summary>
	public void saveBattlefieldData(BattlefieldData battlefieldData) {
		if (battlefieldData != null) {
			battlefieldData.status = BattlefieldData.BattleStatus.Ongoing;
			DCIo.instance.writePersistentData<BattlefieldData>("d_2", battlefieldData);
		}
	}

	public void updateBattlefieldStatus(BattlefieldData.BattleStatus status) {
		BattlefieldData battlefieldData = getBattlefieldData();
		if (battlefieldData != null) {
			battlefieldData.status = status;
			DCIo.instance.writePersistentData<BattlefieldData>("d_2", battlefieldData);
		}
	}
	
	public void handleError(ServerConnection.ErrorCode errorCode, string code, string errorMessage, 
			EventDelegate.Callback onRetry, EventDelegate.Callback onCancel) {
		uiController.dialogController.showErrorMessage(errorCode, code, errorMessage, onRetry, onCancel);
	}

	/// <summary>
	/// Unity calls OnEnable before Start, so the machines exist when Start changes state; enabling
	/// the object again rebuilds all three.
	/// </summary>
	void OnEnable() {
		// init fsm
		_fsm = new FSMProxy<GamePlayManager>(this);
		_fsm.addState("init", new GPInitState());
		_fsm.addState("initMarch", new GPInitMarchState());
		_fsm.addState("heroStart", new GPHeroStartState());
		_fsm.addState("heroIdle", new GPHeroIdleState());
		_fsm.addState("dungeonStart", new GPDungeonStartState());
		_fsm.addState("battleStart", new GPBattleStartState());
		_fsm.addState("heroWin", new GPHeroWinState());
		_fsm.addState("heroLose", new GPHeroLoseState());

		// init ui fsm
		_uiFsm = new FSMProxy<GamePlayManager>(this);
		_uiFsm.addState("idle", new GPUIEnableState());
		_uiFsm.addState("busy", new GPUIDisableState());

		// init turn fsm
		_turnFsm = new FSMProxy<GamePlayManager>(this);
		_turnFsm.addState("heroTurn", new GPTurnHero());
		_turnFsm.addState("dungeonTurn", new GPTurnDungeon());
		_turnFsm.addState("battleTurn", new GPTurnBattle());

	}

	private void eventBinding() {
		NotificationCenter.DefaultCenter().onNotification("show detail info", null, onNotifyShowDetail);
	}
	
	private bool onNotifyShowDetail(string n, System.Object sender, Dictionary<string, System.Object> info) {
		ChessmanData data = info["chessmanData"] as ChessmanData;
		uiController.detailPanel.showDetail(data);
		return true;
	}

	/// <summary>
	/// Without dungeon data the scene goes back to the lobby. Otherwise the UI machine is set idle
	/// before the main machine enters init.
	/// </summary>
	IEnumerator Start() {
		loadGameSpeed();
		
		yield return Resources.UnloadUnusedAssets();

		_dungeonData = dungeonDataPostman.getDungeonData();
		if (_dungeonData == null) {
			Debug.LogError("[GamePlayManager][Start] Get dungeon data failed");
			Application.LoadLevel("lobby");
			yield break;
		}

		eventBinding();
		uiController.initActionButton();
		_uiFsm.changeState("idle");
		_fsm.changeState("init");
	}
	
	void Update() {
		_fsm.update();
		_turnFsm.update();
	}
	
	private MissionPostman.MissionType missionType;
	public void showCoinRedrawDialog() {
		// Returns quietly unless every gate passes: no other dialog open, a known non-puzzle
		// mission, the first two hand slots filled and more than three cards in hand.
		if (uiController.dialogController.isShowingAnyDialog()) {
			return ;
		}
		
		// get mission type
		if (!didGetMissionType) {
			BattlefieldData btl = getBattlefieldData();
			if (btl != null) {
				missionType = btl.missionType;
				didGetMissionType = true;
			} else {
				return ;
			}
		}
		
		// do not show coin redraw dialog when playing puzzle
		if (missionType == MissionPostman.MissionType.puzzle) {
			return ;
		}
		
        if (hero.hand[0] == null || hero.hand[1] == null) {
            return ;
        }

		int handCount = 0;
		for (int i = 0; i < hero.hand.Count; ++i) {
			if (hero.hand[i] != null) {
				handCount ++;
			}
		}
		if (handCount <= 3) {
			return ;
		}

		DCLocalization loc = DCLocalization.instance;
		ServerSettingData setting = Authentication.instance.getServerSetting();
		BattlefieldData btlData = getBattlefieldData();
        
        // count of redraw by coin cost
        int count = btlData.dungeonData.redrawCount;
        if (count <= 0) {
            count = 1;
        }

        // buttons
        List<ButtonInfo> buttons = new List<ButtonInfo>();
		
		// count overflow
		if (btlData.dungeonData.redrawCount > setting.coinCostRedraw.Length) {
			buttons.Add(uiController.dialogController.okThenCloseButton(null));
			uiController.dialogController.showSmallDialog(loc.Get("bf_coin_redraw_overflow_desc"), 
					buttons, true);
			return ;
		}

        // cards
        List<ChessmanData> cards = new List<ChessmanData>();
        for (int i = 0; i < hero.hand.Count; ++i) {
            Chessman c = hero.hand[i];
            if (c == null) {
                cards.Add(null);
            } else {
                cards.Add(c.getChessmanData());
            }
        }

        ButtonInfo redraw = new ButtonInfo();
        redraw.buttonColor = Dialog.ButtonColor.Red;
        redraw.buttonText = loc.Get("bf_btn_redraw");
        int cost = setting.coinCostRedraw[count - 1];
        int current = PlayerPostman.instance.playerData.coin;
        string desc = loc.Get("bf_coin_redraw_desc").Replace("{cost}", cost.ToString("N0"));
        
		// With too few coins the text takes the warning format, the button gets no callback, and
		// the dialog's first medium button is disabled.
		if (current < cost) {
			desc = desc.Replace("{coin_format}", loc.Get("coin_format_warning"));
			redraw.callback = null;
		} else {
			desc = desc.Replace("{coin_format}", loc.Get("coin_format"));
			redraw.callback = onClickCoinRedraw;
		}
        desc = desc.Replace("{num}", current.ToString("N0"));
        desc = desc.Replace("{chance}", (setting.coinCostRedraw.Length + 1 - count).ToString());
        buttons.Add(redraw);
        buttons.Add(uiController.dialogController.okThenCloseButton("dialog_btn_cancel"));

		DialogLarge d = uiController.dialogController.showBattleRedrawDialog(cards, loc.Get("bf_coin_redraw_title"), 
				desc, buttons, false);
		if (current < cost) {
			d.mediumButtons[0].isEnabled = false;
		}
	}

	public void setGameSpeed(int speedUp) {
		// 1 gives 2x speed; 0 or any other value gives 1.7x. The choice is stored in PlayerPrefs
		// under "game speed", which loadGameSpeed reads with 0 as the default.
		float speed = 1.7f;
		if (speedUp == 1) {
			speed = 2f;
		}
		PlayerPrefs.SetInt("game speed", speedUp);
		Time.timeScale = speed;
	}
	
	public void loadGameSpeed() {
		int speed = PlayerPrefs.GetInt("game speed", 0);
		setGameSpeed(speed);
	}

	public void playMusic() {
		string name = null;
		string bInfoBgmName = null;
		
		BattlefieldData battlefieldData = getBattlefieldData();
		if (battlefieldData != null) {
			if (battlefieldData.missionType == MissionPostman.MissionType.puzzle) {
				bInfoBgmName = "puzzle";
			} else {
				bInfoBgmName = "battle 2";
			}
		}
		
		// The dungeon's own bgmName comes first; otherwise the mission type picks "puzzle" or
		// "battle 2". With neither, or with no clip under Resources/Audio, no music plays.
		name = _dungeonData.bgmName;
		if (string.IsNullOrEmpty(name)) {
			if (!string.IsNullOrEmpty(bInfoBgmName)) {
				name = bInfoBgmName;
			} else {
				return;
			}
		}
		
		AudioClip clip = Resources.Load("Audio/" + name) as AudioClip;
		if (clip == null) {
			return;
		}
		
		bgm.clip = clip;
		DCAudioController.playMusic(bgm, 3f);
	}
	
	private void onClickCoinRedraw() {
		uiController.dialogController.hideTopDialog();
		uiController.dialogController.showConnecting();
		BattlefieldData data = getBattlefieldData();
		
		MissionPostman.instance.requestCoinRedraw(
			data.battleId, data.dungeonData.redrawCount,
			requestCoinRedrawOK, handleCoinRedrawError);
	}
	
	/// <summary>
	/// The server's count is saved before the redraw. The UI is held and releaseUI is passed to
	/// redrawFullChessman, so the hold has its matching release.
	/// </summary>
	private void requestCoinRedrawOK(int redrawCount) {
		BattlefieldData data = getBattlefieldData();
		data.dungeonData.redrawCount = redrawCount;
		saveBattlefieldData(data);
		uiController.dialogController.hideConnectionDialog();
		holdUI();
		hero.redrawFullChessman(this, releaseUI, true);
	}
	
	private void handleCoinRedrawError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		// Retry sends the request again; cancel only hides the connecting dialog.
		handleError(errorCode, code, errorMessage, onClickCoinRedraw, uiController.dialogController.hideConnectionDialog);
	}
}
