/*
 * Keeps one side's match state: camp, health, leaders, a four-slot hand and a draw stack of
 * chessmen, and runs the UI moves between them. init builds the leaders, stack and empty hand;
 * draws pop from the stack front and redraws push hand pieces back to its end, reporting
 * completion through a callback after the last move animation ends. Per-turn flags record whether
 * a hand piece and each leader were played, and the activate, release and hold methods set leader
 * and hand UI from them. setDungeonStrategy and setDungeonHeroBehavior build strategy objects and
 * a behavior component from data, and Update eases the health bar toward the stored fraction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Action = System.Action;

public class DCPlayer : DCBase {
	public UISlider hpBar;
	public UILabel hpLabel;

	public enum Camp { Hero = 0, Dungeon = 1, Neutral = 2, All = 3 }
	
	public bool canDualSummon;
	/// <summary>
	/// Holds the caller's completion callback while verifyHand runs, since verifyHand is passed
	/// where an Action with no arguments is expected; verifyHand clears it after calling it.
	/// </summary>
	private Action _done;
	
	public IDungeonStrategy[] dungeonStrategy;
	
	public DungeonHeroBehaviorController heroBehaviorController;

	private Camp _camp;
	private Chessman _systemLeader;
	/// <summary>
	/// Leaders in the order built; stays null for a dungeon player with no leader data, and each
	/// method here that walks the leaders checks for that first.
	/// </summary>
	private List<Chessman> _leader;
	/// <summary>
	/// Four slots created once, with null for an empty slot; only slots 0 and 1 get hand UI and
	/// playability checks, while slots 2 and 3 hold the next pieces.
	/// </summary>
	private List<Chessman> _handChessman;
	/// <summary>
	/// Index 0 is the next draw; pieces moved back are appended at the end and their objects are
	/// deactivated.
	/// </summary>
	private List<Chessman> _chessmanStack;
	private float _maxHp;
	private float _currentHp;
	/// <summary>
	/// Target fill fraction, 0 to 1, that Update eases the bar toward.
	/// </summary>
	private float _hpBarValue;

	/// <summary>
	/// 玩家当前回合使用棋子的状态
	/// true:已使用
	/// false:未使用
	/// </summary>
	private bool _didPlayChessmanInTurn = true;

	/// <summary>
	/// 玩家领袖使用的状态
	/// true:已使用
	/// false:未使用
	/// </summary>
	private bool[] _leaderPlayedInTurn = new bool[]{ true, true };

	public Camp camp {
		get { return _camp; }
	}

	/// <summary>
	/// Only Dungeon maps to Hero; Hero, Neutral and All all map to Dungeon.
	/// </summary>
	public Camp againstCamp {
		get { return _camp == Camp.Dungeon ? Camp.Hero : Camp.Dungeon; }
	}

	public float campHp {
		get { return _currentHp; }
		set {
			// Clamped to 0..max before the bar fraction is derived: with max 30, setting 36 stores
			// 30 and fraction 1, setting 12 stores 12 and fraction 0.4.
			_currentHp = Mathf.Clamp(value, 0, _maxHp);
			_hpBarValue = _currentHp / _maxHp;
		}
	}

	public float maxCampHp {
		get {
			return _maxHp;
		}
	}

	public Chessman systemLeader {
		get { return _systemLeader; }
	}

	public List<Chessman> leader {
		get { return _leader; }
	}

	public List<Chessman> hand {
		get { return _handChessman; }
	}

	public List<Chessman> stack {
		get { return _chessmanStack; }
	}

	public void init(GamePlayManager gm, Camp playerCamp, List<ChessmanData> leaderData, List<ChessmanData> stackData, float maxHP) {
		// camp is set first because leader and stack chessmen are created with it.
		_camp = playerCamp;

		Transform parent = playerCamp == Camp.Hero ? gm.heroStack.transform : gm.dungeonStack.transform;
		_currentHp = _maxHp = maxHP;
		if (playerCamp == Camp.Dungeon) {
			initDungeonLeader(gm, parent, leaderData);
		} else {
			initLeader(gm, parent, leaderData);
		}
		// Runs for both camps; it rebuilds the stack but leaves an existing hand list in place.
		initChessmanList(parent, stackData);
	}

	/// <summary>
	/// Strategy class names come from data and are instantiated by name. With no data a single
	/// FooStrategy is created without init being called; a name that yields no IDungeonStrategy is
	/// logged and replaced by RandomStrategy, which still receives that entry's init arguments.
	/// </summary>
	public void setDungeonStrategy(DungeonData.StrategyData[] strategy)
    {
		if (strategy == null)
        {
			dungeonStrategy = new IDungeonStrategy[1];
			dungeonStrategy[0] = ScriptableObject.CreateInstance(typeof(FooStrategy).Name) as IDungeonStrategy;
		}
		else
		{
			dungeonStrategy = new IDungeonStrategy[strategy.Length];
			for(int i = 0; i < strategy.Length; i++)
			{
				IDungeonStrategy s = ScriptableObject.CreateInstance(strategy[i].name) as IDungeonStrategy;
				if(s == null) {
					Debug.LogError("[DCPlayer][setDungeonStrategy] Cannot create strategy " + strategy[i].name + ". Use default strategy");
					s = ScriptableObject.CreateInstance(typeof(RandomStrategy).Name) as IDungeonStrategy;
				}
				dungeonStrategy[i] = s;
				dungeonStrategy[i].init(strategy[i].chesspieces, strategy[i].param, strategy[i].skipRate);
			}
		}
	}

	public void setDungeonHeroBehavior(DungeonBehaviorData[] behaviorData)
    {
		if (heroBehaviorController != null) {
			// The previous controller is destroyed so only the new one, built from behaviorData,
			// stays attached.
			Destroy(heroBehaviorController);
		}

		heroBehaviorController = gameObject.AddComponent<DungeonHeroBehaviorController>();
		heroBehaviorController.init(behaviorData);
	}

	public void shuffle() {
		// Each index is swapped with a random index anywhere in the list, so a piece can move more
		// than once; a list of zero or one pieces is left unchanged.
		for (int i = 0; i < _chessmanStack.Count; i++) {
			int swapIdx = Random.Range(0, _chessmanStack.Count);
			Chessman temp = _chessmanStack[i];
			_chessmanStack[i] = _chessmanStack[swapIdx];
			_chessmanStack[swapIdx] = temp;
		}
	}

	public void redrawFullChessman(GamePlayManager gm, Action done, bool verify) {
		StartCoroutine(_redrawFull(gm, null, done, verify));
	}

	public void redrawFullChessman(GamePlayManager gm, System.Func<List<Chessman>, List<Chessman>> customizeShuffle, Action done, bool verify)
	{
		StartCoroutine(_redrawFull(gm, customizeShuffle, done, verify));
	}
	
	/// <summary>
	/// Sends each occupied hand slot back to the stack, then shuffles and redraws. Slots are
	/// cleared at once, animations are staggered by 0.1 s per piece already sent (with slots 0 and
	/// 2 occupied they start at 0 and 0.1 s), and each finished piece is appended to the stack end.
	/// </summary>
	private IEnumerator _redrawFull(GamePlayManager gm, System.Func<List<Chessman>, List<Chessman>> customizeShuffle, Action done, bool verify)
	{
        const float animDuration = 0.5f;
        const float animDelay = 0.1f;
        
      	int needMoveCount = 0;
        int finishedMoveCount = 0;

        // Empty hand slots are skipped; with an empty hand the redraw goes on after the loop.
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < 4; i++)
        {
        	Chessman c = _handChessman[i];
            if (c != null)
            {
            	_handChessman[i] = null;
            	// The lambda reads needMoveCount when it runs, so the piece that finishes last
            	// starts the shuffle and draw once.
            	gm.uiController.chessmanMoveBackToStack(c, (GamePlayUIController.StackIndex)i, (x) => {
            		finishedMoveCount ++;
            		pushChessmanStack(x);

            		if(finishedMoveCount == needMoveCount)
            		{
            			// verifyHand takes no arguments, so done is parked in _done for it to
            			// call.
            			if(verify)
            			{
            				_done = done;
            				didMoveBackChessman(gm, customizeShuffle, verifyHand);
            			}
            			else
            			{
            				didMoveBackChessman(gm, customizeShuffle, done);
            			}
            		}
            	}, animDuration, animDelay * needMoveCount);
            	needMoveCount++;
            }
        }

        // With no hand pieces no move callback would ever fire, so the shuffle and draw start here
        // instead.
        if (needMoveCount == 0)
        {
            if (verify)
            {
                _done = done;
                didMoveBackChessman(gm, customizeShuffle, verifyHand);
            }
            else
            {
                didMoveBackChessman(gm, customizeShuffle, done);
            }
        }
	}

    /// <summary>
    /// Accepts the drawn hand unless the occupied front slots are all unplayable. Two or fewer
    /// pieces are accepted outright. Otherwise a failing hand is redrawn with verify off, so a
    /// second bad draw is still accepted and done runs then.
    /// </summary>
    private void verifyHand()
    {
        int sum = 0;
        // Count how many chessmen we have
        for (int i = 0, c = hand.Count; i < c; ++i)
        {
            if (hand[i] != null)
            {
                ++sum;
            }
        }

        if (sum <= 2)
        {
            // No need to verify
            _done();
            _done = null;
        }
        else
        {
            int sum2 = 0;
            int sum3 = 0;
            // Verify first 2 chessmen only
            for (int i = 0; i < 2; ++i)
            {
                var c = hand[i];
                if (c != null)
                {
                    ++sum3;
                    if (!canPlayChessman(c))
                    {
                        ++sum2;
                    }
                }
            }

            // Example: slot 0 unplayable and slot 1 playable give sum3 2 and sum2 1, so the hand
            // is kept.
            if (sum3 != sum2)
            {
                // at least one playable chessman
                _done();
                _done = null;
            }
            else
            {
                // redraw until valid chessmen
                redrawFullChessman(GamePlayManager.instance, _done, false);
            }
        }
    }

    /// <summary>
    /// True when any attached IChessmanAction reports canPlay; a chessman with no actions counts as
    /// unplayable.
    /// </summary>
    private bool canPlayChessman(Chessman c)
    {
        var actions = c.getComponents<IChessmanAction>();
        if (actions.Count > 0)
        {
            for (int j = 0, m = actions.Count; j < m; ++j)
            {
                if (actions[j].canPlay())
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    private void didMoveBackChessman(GamePlayManager gm, System.Func<List<Chessman>, List<Chessman>> customizeShuffle, Action done)
    {
        // A custom shuffle may return a different list, which then becomes the stack.
        if (customizeShuffle == null) shuffle();
        else
        {
            _chessmanStack = customizeShuffle(_chessmanStack);
        }

        StartCoroutine(_didMoveBackChessman(gm, done));
    }

    private IEnumerator _didMoveBackChessman(GamePlayManager gm, Action done)
	{
        // Short pause between the last move-back and the draw.
        yield return new WaitForSeconds(0.1f);

        drawFullChessman(gm, done);
    }

    /// <summary>
    /// Pops up to four pieces from the stack front into slots 0 to 3 in order, stopping at the
    /// first failed pop, then animates every occupied slot with a 0.1 s stagger per slot index.
    /// done runs when the last animation ends, or at once when no slot is occupied. With two pieces
    /// in the stack, slots 0 and 1 are filled and slots 2 and 3 keep their previous contents.
    /// </summary>
    public void drawFullChessman(GamePlayManager gm, Action done = null)
    {
        const float animDuration = 0.5f;
        const float animDelay = 0.1f;

        int totalNum = 0;
        for (int i = 0; i < 4; i++)
        {
            Chessman c;
            if ( tryPopChessmanStack(out c) ) 
                _handChessman[i] = c;
            else
            	break;
        }
        for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] != null)
            {
                totalNum++;
                gm.uiController.moveStackChessman(_handChessman[i], true, (GamePlayUIController.StackIndex)i, () => {
                    totalNum--;
                    if (totalNum == 0 && done != null)
                        done();
                }, animDuration, animDelay * i);
            }
        }
        
        if (totalNum == 0 && done != null)
            done();
    }
	
	/// <summary>
	/// Both draw paths index slots 0 to 3, so a hand of any other length is rejected with an error
	/// and done is not called.
	/// </summary>
	public void drawChessman(GamePlayManager gm, Action done) {
		if (_handChessman.Count != 4) {
			Debug.LogError("[DCPlayer][drawChessman] Length of hand chesspieces isn't 4");
			return;
		}
		if (_camp == Camp.Hero) {
			heroDrawChessman(gm, done);
		} else {
			dungeonDrawChessman(gm, done);
		}
	}
	
	/// <summary>
	/// Only the two front slots carry hand UI, so only they are disabled.
	/// </summary>
	public void disableHandUIEvent()
    {
        for (int i = 0; i < 2; ++i)
        {
			if (_handChessman[i] != null)
				_handChessman[i].uiEventDisabled();
        }
    }

	public void activateHandChessman()
	{
        // Opens this turn for a hand play; didPlayChessman closes it.
        _didPlayChessmanInTurn = false;
        for (int i = 0; i < 2; ++i)
        {
			if (_handChessman[i] != null)
			{
                _handChessman[i].handLayout();
                _handChessman[i].uiEventHand();
			}
        }
	}

	public void enableHandChessmanDetail()
	{
		if (_handChessman == null) return;
		for (int i = 0; i < 2; ++i)
		{
			if(_handChessman[i] != null)
				_handChessman[i].uiEventDetailOnly();
		}
	}

	public void inactivateHandChessman()
    {
        if (_handChessman == null) return;
		for (int i = 0; i < 2; ++i)
		{
			if(_handChessman[i] != null)
			{
				_handChessman[i].disabledLayout();
            	_handChessman[i].uiEventDisabled();
			}
		}
	}

	/// <summary>
	/// Starts leader turns: every leader is marked unplayed, and leaders in battle become
	/// interactive while the rest are hidden and disabled.
	/// </summary>
	public void activateLeader()
	{
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; ++i)
            {
                _leaderPlayedInTurn[i] = false;
                if (_leader[i].inBattle)
                {
                    _leader[i].uiEventHand();
                    _leader[i].battlefieldLayout(true);
                }
                else
                {
                    _leader[i].uiEventDisabled();
                    _leader[i].hiddenLayout();
                }
            }
        }
	}

	/// <summary>
	/// Restores leader UI after holdLeaderUI: unplayed leaders get the same treatment as in
	/// activateLeader, played leaders in battle go back to detail-only, and played leaders out of
	/// battle are left as they are.
	/// </summary>
	public void releaseLeaderUI()
	{
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; ++i)
            {
                if (!_leaderPlayedInTurn[i])
                {
                    if (_leader[i].inBattle)
                    {
                        _leader[i].uiEventHand();
                        _leader[i].battlefieldLayout(true);
                    }
                    else
                    {
                        _leader[i].uiEventDisabled();
                        _leader[i].hiddenLayout();
                    }
                }
                else if (_leader[i].inBattle)
                {
                    _leader[i].uiEventDetailOnly();
                }
            }
        }
    }

    /// <summary>
    /// Disables every leader whatever its played flag; releaseLeaderUI restores them from the
    /// flags.
    /// </summary>
    public void holdLeaderUI()
    {
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; ++i)
            {
                inactivateLeader(_leader[i]);
            }
        }
    }

    private void inactivateLeader(Chessman leaderChessman)
    {
        if (leaderChessman.inBattle)
        {
            leaderChessman.uiEventDisabled();
            leaderChessman.disabledLayout();
        }
        else
        {
            leaderChessman.uiEventDisabled();
            leaderChessman.hiddenLayout();
        }
    }

	/// <summary>
	/// True only when both front slots hold a piece and no action on either can play; an empty
	/// front slot means not stuck. A null action list counts as having no playable action.
	/// </summary>
	public bool isTwoHandStuck()
	{
        for (int i = 0; i < 2; ++i)
        {
            if (hand[i] == null)
                return false;
            else
            {
                var actions = hand[i].getComponents<IChessmanAction>();
                if (actions != null)
                {
                    for (int j = 0, m = actions.Count; j < m; ++j)
                    {
                        if (actions[j].canPlay())
                            return false;
                    }
                }
            }
        }
        return true;
	}
	
	/// <summary>
	/// A hand piece counts only while no hand chessman was played this turn; an unplayed leader
	/// counts only if one of its actions can play and its sp covers that action's actionSP.
	/// </summary>
	public bool canDoSomething()
	{
		if (!didPlayChessmanInTurn)
        {
            for (int i = 0; i < 2; ++i)
            {
				if (hand[i] != null)
				{
	                var actions = hand[i].getComponents<IChessmanAction>();
	                if (actions != null)
	                {
	                    for (int j = 0, m = actions.Count; j < m; ++j)
	                    {
	                        if (actions[j].canPlay())
	                            return true;
	                    }
	                }
				}
            }
        }

        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; ++i)
            {
                if (!_leaderPlayedInTurn[i])
                {
					var actions = _leader[i].getComponents<IChessmanAction>();
					if (actions != null)
					{
	                    for (int j = 0, m = actions.Count; j < m; ++j)
	                    {
	                        if (actions[j].canPlay()
                             && _leader[i].sp >= actions[j].actionSP())
	                            return true;
	                    }
					}
                }
            }
        }
        
        return false;
	}

    public void didPlayChessman(Chessman playedChessman)
    {
        // The flag is set even if the chessman is not found in the hand.
        _didPlayChessmanInTurn = true;
		removeHandChessman(playedChessman);
    }

    public bool didPlayChessmanInTurn
    {
        get { return _didPlayChessmanInTurn; }
    }

    public void didPlayedLeader(Chessman leaderChessman)
    {
        if (_leader == null) return;
        // A chessman that is not one of the leaders is ignored.
        int i = _leader.IndexOf(leaderChessman);
        if (i >= 0)
        {
            // Marks the leader played; in battle it keeps detail view with the disabled layout,
            // otherwise it is hidden.
            _leaderPlayedInTurn[i] = true;
            if (leaderChessman.inBattle)
            {
                leaderChessman.uiEventDetailOnly();
                leaderChessman.disabledLayout();
            }
            else
            {
                leaderChessman.uiEventDisabled();
                leaderChessman.hiddenLayout();
            }
        }
    }

    public bool didPlayAnyLeader
    {
        get
        {
            if (_leader == null) return false;
            for (int i = 0; i < _leader.Count; ++i)
            {
                if (_leaderPlayedInTurn[i])
                    return true;
            }
            return false;
        }
    }
	
    /// <summary>
    /// Fills slot 0, then slot 1 once slot 0's move has finished, then refills slots 2 and 3; done
    /// runs after that last step. With [null, null, C, D], slot 0 takes C, slot 1 takes D, and
    /// slots 2 and 3 are drawn from the stack.
    /// </summary>
    private void heroDrawChessman(GamePlayManager gm, Action done) {
        fillHandSlot(gm, 0, () => {
            fillHandSlot(gm, 1, () => {
                fillNextSlot(gm, done);
            });
        });
	}

	/// <summary>
	/// Dungeon hands draw without animation and call done at once. Each null met in the first pass
	/// is removed and a null appended, moving later pieces forward: [A, null, B, C] becomes [A, B,
	/// C, null]. Then empty slots are filled from the stack front in index order until the stack
	/// runs out.
	/// </summary>
	private void dungeonDrawChessman(GamePlayManager gm, Action done) {
		for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] == null)
            {
                _handChessman.RemoveAt(i);
                _handChessman.Add(null);
            }
        }
        for (int i = 0; i < 4; i++)
        {
        	Chessman c;
            if (_handChessman[i] == null)
            {
                if ( tryPopChessmanStack(out c) ) 
                    _handChessman[i] = c;
                else
                	break;
            }
        }
        if (done != null) done();
	}
	
    /// <summary>
    /// The slot is set to null in place, not compacted, and the chessman's UI handler is cleared.
    /// </summary>
    private void removeHandChessman(Chessman chessman)
    {
        int index = _handChessman.IndexOf(chessman);
        if (index >= 0)
        {
            _handChessman[index].setUIHandler(null);
            _handChessman[index] = null;
        }
        else
        {
            Debug.LogWarning("[DCPlayer][removeHandChessman] Cannot remove hand chessman since it isn't in hand list");
        }
    }
	
    /// <summary>
    /// Fills an empty front slot from slot 2 if occupied, else from slot 3, else from the stack
    /// front. Pieces moved within the hand are animated with false and popped ones with true. done
    /// goes to the animation, or runs at once when the slot was already occupied or the stack is
    /// empty.
    /// </summary>
    private void fillHandSlot(GamePlayManager gm, int index, Action done)
    {
        if (_handChessman[index] == null)
        {
            const float animDuration = 0.5f;
            const float animDelay = 0.0f;

            GamePlayUIController uc = gm.uiController;
            GamePlayUIController.StackIndex idx = (GamePlayUIController.StackIndex)index;
            if (_handChessman[2] == null)
            {
                // Hand3 = null
                if (_handChessman[3] == null)
                {
                	Chessman c;
                    if ( tryPopChessmanStack(out c) ) {
                        _handChessman[index] = c;
                        uc.moveStackChessman(_handChessman[index], true, idx, done, animDuration, animDelay);
                    }
                    else if(done != null) done();
                }
                else
                {
                    _handChessman[index] = _handChessman[3];
                    _handChessman[3] = null;
                    uc.moveStackChessman(_handChessman[index], false, idx, done, animDuration, animDelay);
                }
            }
            else
            {
                // Hand3 != null
                _handChessman[index] = _handChessman[2];
                _handChessman[2] = null;
                // Hand4 might be not null
                uc.moveStackChessman(_handChessman[index], false, idx, done, animDuration, animDelay);
            }
        }
        else if(done != null) done();
    }

    /// <summary>
    /// Refills the two back slots: slot 2 takes slot 3's piece or the stack front, then an empty
    /// slot 3 takes the stack front. A failed pop leaves null, since tryPopChessmanStack outputs
    /// null. Both back slots animate with true, slot 3 starting 0.1 s after slot 2, and done waits
    /// for both.
    /// </summary>
    private void fillNextSlot(GamePlayManager gm, Action done)
    {
        const float animDuration = 0.5f;
        const float animDelay = 0.1f;

        if (_handChessman[2] == null)
        {
        	Chessman c;
            if (_handChessman[3] == null)
            {
                tryPopChessmanStack(out c); 
                _handChessman[2] = c;
            }
            else
            {
                _handChessman[2] = _handChessman[3];
                _handChessman[3] = null;
            }
        }
        if (_handChessman[3] == null)
        {
        	Chessman c;
            tryPopChessmanStack(out c); 
            _handChessman[3] = c;
        }

        int total = 0;

        for (int i = 2; i < 4; i++)
        {
            if (_handChessman[i] != null)
            {
                total++;
                gm.uiController.moveStackChessman(_handChessman[i], true, (GamePlayUIController.StackIndex)i, () => {
                    total--;
                    if (total == 0 && done != null) done();
                }, animDuration, animDelay * (i - 2));
            }
        }
        
        if (total == 0 && done != null) done();
    }

    /// <summary>
    /// Hero leaders: at most two, placed at stack indexes 4 and 5 with zero duration. A null
    /// leaderData leaves an empty list, and the two-entry played flags are kept.
    /// </summary>
    private void initLeader(GamePlayManager gm, Transform parent, List<ChessmanData> leaderData)
    {
        _leader = new List<Chessman>(2);
        if (leaderData == null) return;
        for (int i = 0; i < 2 && i < leaderData.Count; ++i)
        {
            Chessman c = ChessmanFactory.instance.createChessman(leaderData[i], parent, camp);
            NGUITools.SetActiveSelf(c.gameObject, true);
            c.disabledLayout();
			// The enum cast applies to i before adding 4, so leader 0 goes to index 4 and leader 1
			// to index 5.
			gm.uiController.moveStackChessman(c, false, (GamePlayUIController.StackIndex)i + 4, null, 0f, 0f);
            c.resetDepth();
            c.inBattle = true;
            _leader.Add(c);
        }
    }

    private void initDungeonLeader(GamePlayManager gm, Transform parent, List<ChessmanData> leaderData)
    {
		// Not available leader
        if (leaderData == null || leaderData.Count == 0) return;

		_leader = new List<Chessman>(leaderData.Count);
		// Flags match the leader count and start true so no leader is playable before
		// activateLeader.
		_leaderPlayedInTurn = new bool[leaderData.Count];
		for (int i = 0; i < _leaderPlayedInTurn.Length; ++i)
		{
			_leaderPlayedInTurn[i] = true;
		}
        for (int i = 0; i < leaderData.Count; ++i)
        {
            Chessman c = ChessmanFactory.instance.createChessman(leaderData[i], parent, camp);
            NGUITools.SetActiveSelf(c.gameObject, true);
            c.hiddenLayout();
            // Dungeon leaders are not moved by the UI controller; they sit hidden at the stack
            // origin.
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = Vector3.one;
            c.resetDepth();
            c.inBattle = true;
            _leader.Add(c);
        }
    }
    
	/// <summary>
	/// Parented under the dungeon stack whatever the camp, and created with the current camp field,
	/// which init sets.
	/// </summary>
	public void initSystemLeader(GamePlayManager gm, ChessmanData leaderData)
	{
        if (leaderData == null) return;
        Transform parent = gm.dungeonStack.transform;
        _systemLeader = ChessmanFactory.instance.createChessman(leaderData, parent, camp);
        NGUITools.SetActiveSelf(_systemLeader.gameObject, true);
        _systemLeader.hiddenLayout();
        _systemLeader.transform.localPosition = Vector3.zero;
        _systemLeader.transform.localScale = Vector3.one;
        _systemLeader.resetDepth();
        _systemLeader.inBattle = true;
	}
	
    private void initChessmanList(Transform parent, List<ChessmanData> stackData)
    {
        // A null list is treated as empty, giving an empty stack.
        if (stackData == null) stackData = new List<ChessmanData>();
        if (_chessmanStack == null)
        {
            _chessmanStack = new List<Chessman>();
        }
        else
        {
            _chessmanStack.Clear();
        }
        for (int i = 0; i < stackData.Count; ++i)
        {
            _chessmanStack.Add(ChessmanFactory.instance.createChessman(stackData[i], parent, camp));
        }

        // The hand is only built the first time, with four null slots.
        if (_handChessman == null)
        {
            _handChessman = new List<Chessman>(4);
            for (int i = 0; i < 4; ++i)
            {
                _handChessman.Add(null);
            }
        }
    }

    public bool tryPopChessmanStack(out Chessman chessman)
    {
        // Draws from index 0 and activates the piece's object; on an empty stack the output is
        // null and false is returned.
        if (_chessmanStack.Count > 0)
        {
            chessman = _chessmanStack[0];
            NGUITools.SetActiveSelf(chessman.gameObject, true);
            _chessmanStack.RemoveAt(0);
            return true;
        }
        chessman = null;
        return false;
    }

    public void pushChessmanStack(Chessman chessman)
    {
        _chessmanStack.Add(chessman);
        // Pieces in the stack are kept deactivated until drawn.
        NGUITools.SetActiveSelf(chessman.gameObject, false);
    }

	void Update()
	{
		// The exact inequality keeps the easing running each frame until the bar value equals the
		// target.
		if (_hpBarValue != hpBar.value) {
			// Covers 3.5 times deltaTime of the remaining gap each frame, about 6 percent at 60
			// frames per second.
			hpBar.value = Mathf.Lerp(hpBar.value, _hpBarValue, Time.deltaTime * 3.5f);
			// The "0." format prints no decimals: bar 0.5 with max 30 shows 15.
			hpLabel.text = (hpBar.value * _maxHp).ToString("0.");
		}
	}
}
