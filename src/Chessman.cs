/*
 * Represents one game piece as a Unity behaviour, covering its stats, its on-screen widgets, its
 * attached components and conditions, and its combat, damage and leave-the-board coroutines. init
 * copies a ChessmanData into private fields, adds components and conditions, and recomputes power
 * and max HP through the ConditionManager cm. It then builds two state machines, one for touch
 * handling and one for widget layout, and ends hidden and inactive. getCombatComponent and
 * getCounterComponent pick a random combat component and write its targets into the Hashtable
 * under "targetList", which combatFlow reads to run a normal or a counter attack. Components are
 * kept per ChessmanComponent.Type and are active only while inBattle is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Quaritix;
using UnityEngine;

public class Chessman : DCBase, IAddonSender, IChessmanLayout, IComponentContainer
{
    /// <summary>
    /// Piece kind. Leader pieces show SP instead of HP and use different border sprites in every
    /// layout state.
    /// </summary>
    public enum ChessmanType
    {
		Unit,
		Item,
		Leader,
		
		Undefined,		// 預設值，如果有出現此值，一定是出現問題了
	};

	/// <summary>
	/// Read from ChessmanData in init and exposed through combatType; nothing else in this class
	/// branches on it.
	/// </summary>
	public enum CombatIconType
	{
		Near,
		Cross1,
		Cross2,
		Cross4,
		Remote,
		Global,
		X1,
		X2,
		X4,
		Special,
		
		Undefined,		// 預設值，如果有出現此值，一定是出現問題了
	};
	
	/// <summary>
	/// Tag strings that hasTag can look for in the tags array loaded from ChessmanData.
	/// </summary>
	public const string TagPuppet = "tag_puppet";
	public const string TagGoblin = "tag_goblin";
	public const string TagSea = "tag_sea";
	public const string TagWhiteKnight = "tag_white_knight";
	public const string TagBlackKnight = "tag_black_knight";
	
	// Sprites
	public GameObject spriteFolder;
	/// <summary>
	/// The widgets below are re-layered together by the depth methods, which always keep the order
	/// sprite, overlay, effect, border, addonIcon, labels, mask from bottom to top.
	/// </summary>
	public UISprite sprite;
	public UISprite spriteOverlay;		// 高亮為亮色
	public UISprite border;
	public UISprite addonIcon;
	
	// Labels
	public UILabel orderLabel;
	/// <summary>
	/// Shows HP for units and items, but the sp setter also writes here, so Leaders show their SP
	/// in this label.
	/// </summary>
	public UILabel hpLabel;
	public UILabel powerLabel;
	public UISprite effectSprite;
	public UISprite maskSprite;
	
	// Component
	public GameObject componentFolder;
	
	// Temp
	public GameObject tempFolder;
	
	// Data field
	private DCPlayer.Camp _camp;
	private string _id;
	private string _displayId;
	private string _nameKey;
	private string _atlas;
	private string _spriteName;
	private string _spriteOverlay;
	private string _artist;
	private string _description;
	private string _avatarName;
	private string _ultimateName;
	private string _summonEffect;
	private ChessmanType _type;
	private float _hp;
	private float _maxHp;
	/// <summary>
	/// Set from data.maxHp in init and only read through originalHp; later max HP changes from
	/// conditions do not touch it.
	/// </summary>
	private float _originalHp;
	private float _power;
	/// <summary>
	/// Baseline that updatePower compares against to colour the power label.
	/// </summary>
	private float _originalPower;
	private float _sp;
	private float _maxSp;
	private int _limit;
	private int _rankLimit;
	private int _rarity;
	private CombatIconType _combatIcontype;
	/// <summary>
	/// May be null when the data has no tags; hasTag then answers false for everything.
	/// </summary>
	private string[] _tag;
	private Vector3 _point;
	private bool _inBattle;
	private int _order;			// 戰場上的疊加位置 1, 2, 3...
	private int _orderNumber;	// 主要用在 Vampire power
	private DCUIEventHandler _uiEventDelegate;		// 處理觸碰 UI 事件的委派者
	/// <summary>
	/// Created once, on the first init, and reused when the object is initialised again; the same
	/// holds for layoutFsm.
	/// </summary>
	private FSMProxy<Chessman> uiEventFsm;
	private FSMProxy<Chessman> layoutFsm;
	/// <summary>
	/// Last offset seen by the orderNumber getter, so the label is recoloured only when the offset
	/// changes. It starts at 0, so a zero offset on the first read leaves the colour as it was.
	/// </summary>
	private int _oldOffset;
	
	// Component Data
	private int _nextAddonId;
	
	// HasCombat
	public bool hasCombat;
	
	/// <summary>
	/// Kept by reference from init and returned unchanged by getChessmanData.
	/// </summary>
	private ChessmanData _chessmanData;
	
	// Animation
	private Dictionary<Vector3, string> _animNameAttack = new Dictionary<Vector3, string>
	{
		{Vector3.zero, "chessman action"},
		{new Vector3(1, 0), "attack right"},
		{new Vector3(1, 1), "attack top right"},
		{new Vector3(0, 1), "attack top"},
		{new Vector3(-1, 1), "attack top left"},
		{new Vector3(-1, 0), "attack left"},
		{new Vector3(-1, -1), "attack bottom left"},
		{new Vector3(0, -1), "attack bottom"},
		{new Vector3(1, -1), "attack bottom right"},
	};
	
	/// <summary>
	/// Keys are direction vectors whose x and y are each -1, 0 or 1, as built by
	/// _getUnderAttackOffset. The zero key doubles as the fallback for unknown offsets.
	/// </summary>
	private Dictionary<Vector3, string> _animNameUnderAttack = new Dictionary<Vector3, string>
	{
		{Vector3.zero, "under attack top"},
		{new Vector3(1, 0), "under attack right"},
		{new Vector3(1, 1), "under attack top right"},
		{new Vector3(0, 1), "under attack top"},
		{new Vector3(-1, 1), "under attack top left"},
		{new Vector3(-1, 0), "under attack left"},
		{new Vector3(-1, -1), "under attack bottom left"},
		{new Vector3(0, -1), "under attack bottom"},
		{new Vector3(1, -1), "under attack bottom right"},
	};
	
	/// <summary>
	/// Non-null only while a spriteFolder clip started by playSpriteFolderAnimation is running.
	/// Pause and resume act only when it is set.
	/// </summary>
	private string _currentAnimationName;
	private bool _animationPaused;
	
	// Effect
	private float _effectTweenDuration = 0.3f;
	/// <summary>
	/// Parallel to _effectNames with matching indexes; index 0 is the effect currently tinting
	/// effectSprite. Both lists are created lazily on the first addEffect.
	/// </summary>
	private List<Color> _effectColors;
	private List<string> _effectNames;
	
	// Looping Fx
	private List<GameObject> fxList = new List<GameObject>();

	// Addon Icon
	private string _currentStateIcon;
	
	// Component Data
	private Dictionary<ChessmanComponent.Type, List<ChessmanComponent>> _componentDictionary = new Dictionary<ChessmanComponent.Type, List<ChessmanComponent>>();
	
	// Condition
	private ConditionManager _cm = ScriptableObject.CreateInstance<ConditionManager>();
	
	public string id
	{
		get
		{
			return _id;
		}
	}
	
	public string displayId
	{
		get
		{
			return _displayId;
		}
	}
	
	public string nameKey
	{
		get
		{
			// Falls back to the key "name" when the data carried no name.
			if(_nameKey == null) return "name";
            return _nameKey;
		}
	}
	
	public int limit
	{
		get {return _limit;}
	}
	
	public int rankLimit
	{
		get {return _rankLimit;}
	}
	
	public int rarity
	{
		get {return _rarity;}
	}
	
	public string[] tags
	{
		get {return _tag;}
	}
	
	public bool hasTag(string targetTag)
	{
		// Lookup is an exact string match through Array.IndexOf, so "tag_sea" matches only that
		// exact element.
		if(_tag == null || targetTag == null) return false;
		return Array.IndexOf(_tag, targetTag) >= 0;
	}
	
	public string atlas
	{
		get
		{
			return _atlas;
		}
	}
	
	public string spriteName
	{
		get
		{
			return _spriteName;
		}
	}
	
	public string overlay
	{
		get
		{
			return _spriteOverlay;
		}
	}
	
	public string artist
	{
		get
		{
			return _artist;
		}
	}
	
	public string description
	{
		get
		{
			return _description;
		}
	}
	
	public string avatarName
	{
		get
		{
			return _avatarName;
		}
	}
	
	public string ultimateName
	{
		get
		{
			return _ultimateName;
		}
	}
	
	public string summonEffect
	{
		get
		{
			return _summonEffect;
		}
	}
	
	public ChessmanType type
	{
		get {return _type;}
	}
	
	public CombatIconType combatType
	{
		get {return _combatIcontype;}
	}
	
	public DCPlayer.Camp camp
	{
		get
		{
			return _camp;
		}
		// Only Unit pieces can change camp; for other types the assignment is silently ignored.
		set
		{
			if(type == ChessmanType.Unit)
			{
				_camp = value;
				if(inBattle)
				{
					// Leaves the current layout state first, so that battlefieldLayout enters the
					// battlefield state again and rebuilds the border sprite name from the new
					// camp. Passing false skips the order label jump.
					layoutFsm.changeStateToNil();
					battlefieldLayout(false);
				}
			}
			
		}
	}
	
	public Vector3 point
	{
		get
		{
			return _point;
		}
		set
		{
			_point = value;
		}
	}
	
	public bool inBattle
	{
		get
		{
			return _inBattle;
		}
		// Acts only on a real change. Entering battle activates every component and condition.
		// Leaving resets both order fields to -1 and deactivates them, but writes _order directly,
		// so orderLabel keeps its old text.
		set
		{
			if(_inBattle != value)
			{
				_inBattle = value;
				if(_inBattle)
				{
					activateBattleComponents();
				}
				else
				{
					_order = -1;
					_orderNumber = -1;
					deactivateBattleComponents();
				}
			}
		}
	}
	
	public int order
	{
		// Outside callers see a 0-based order, while _order is 1-based and -1 means unplaced, so
		// an unplaced piece reports -2.
		get
		{
			return _order - 1;
		}
		set
		{
			int newOrder = value + 1;		// 內部計算 order 是從 1 開始, 外部則看到 0 開始
			if(newOrder != _order)
			{
				// Example: the first assignment of 0 sets _order from -1 to 1 and shows "1" with
				// no jump. A later assignment of 2 sets it to 3 and jumps the label. Assigning -1
				// gives 0 and blanks the label.
				bool shouldJumpOrder = _order >= 0;		// -1 的時候是第一次設定, 不需要做 jump
				if(_order == newOrder) shouldJumpOrder = false;
				_order = newOrder;
				if(_order > 0)
				{
					orderLabel.text = string.Format("{0}", _order);
					if(shouldJumpOrder)
					{
						jumpOrder(0);
					}
				}
				else
				{
					orderLabel.text = string.Empty;		// Order 小於等於 0 則不顯示
				}
			}
		}
	}
	
	public int orderNumber
	{
		/*
		 * 除了 order 之外另外存一個 orderNumber 是因為 vampire power 會造成順序計算影響
		 * 
		 * ps: vampire 會影響原本的順序計算: 將number 減去對方的 power , 至於vampire的 power 供變成自己的減去對方的power
		 * 		因此另外存一個 vampire 供可以作原本的 order 計算
		 * 
		 */
		get
		{
			// Reading this getter has a side effect: it pulls the battle order offset from the
			// conditions and may recolour orderLabel. Example: _orderNumber 5 with offset -2
			// returns 3 and turns the label to the positive colour.
			int offset = cm.getBattleOrderOffset();
			if(offset != _oldOffset)
			{
				_oldOffset = offset;
				if(offset > 0)
				{
					orderLabel.color = Constants.NegativeColor;		// 減號顯示紅色
				}
				else if(offset < 0)
				{
					orderLabel.color = Constants.PositiveColor;		// 加號顯示綠色
				}
				else
				{
					orderLabel.color = Constants.NormalColor;		// 沒有變化顯示白色
				}
			}
			return  _orderNumber + offset;	// order 比較以此為主
		}
		set
		{
			_orderNumber = value;
		}
	}
	
	public int orderNumberNoOffset
	{
		// Raw order number without the condition offset, and without touching the label colour.
		get {return _orderNumber;}
	}
	
	public float power
	{
		get
		{
			return _power;
		}
	}

    public void updatePower()
    {
        // Power always comes from the condition manager, never from a stored modifier. Example:
        // original 3 and new 5 gives "5" in the positive colour with a jump. A value of 0 or less
        // also makes getCombatComponent return null.
        float newPower = cm.getPower();
        if(_power != newPower)
        {

            _power = newPower;
            powerLabel.text = string.Format("{0}", _power);

            if(_power > _originalPower)
            {
                powerLabel.color = Constants.PositiveColor;
            }
            else if(_power < _originalPower)
            {
                powerLabel.color = Constants.NegativeColor;
            }
            else
            {
                powerLabel.color = Constants.NormalColor;
            }

            jumpObject(powerLabel.gameObject, 0);
        }
    }
	
	public float originalPower
	{
		get
		{
			return _originalPower;
		}
	}
	
	public float hp
	{
		get
		{
			return _hp;
		}
		set
		{
			// Clamps to the range 0 to maxHp, so takeDamage can test for exactly 0. Example: with
			// max 10, setting 12 stores 10 in the normal colour and setting -3 stores 0. Any value
			// below max turns the label negative.
			_hp = Mathf.Clamp(value, 0, _maxHp);
			hpLabel.text = string.Format("{0}", _hp);
			if(_hp == _maxHp)
			{
				hpLabel.color = Constants.NormalColor;
			}
			else
			{
				hpLabel.color = Constants.NegativeColor;
			}
		}
	}
	
	public float maxHp
	{
		get
		{
			return _maxHp;
		}
	}

    public void updateMaxHp()
    {
        float newMaxHp = cm.getMaxHp();
        if(_maxHp != newMaxHp)
        {
            // _maxHp is assigned before hp is raised, so the hp setter's clamp already uses the
            // new limit. Example: max 10 and hp 7, new max 12 gives an offset of 2 and hp 9.
            float maxHpOffset = newMaxHp - _maxHp;
            _maxHp = newMaxHp;

            if(maxHpOffset >= 0)
            {
                hp += maxHpOffset;
                jumpObject(hpLabel.gameObject, 0);
            }
            else if(_hp > _maxHp)
            {
                hp = _maxHp;
                jumpObject(hpLabel.gameObject, 0);
            }
        }
    }
	
	public float originalHp
	{
		get
		{
			return _originalHp;
		}
	}
	
	public float sp
	{
		get
		{
			return _sp;
		}
		set
		{
			float oldSp = _sp;
			// Clamped to the range 0 to maxSp. The label text and jump happen only on a change,
			// but the full-SP colour is re-evaluated on every assignment.
			_sp = Mathf.Clamp(value, 0, _maxSp);
			if(_sp != oldSp)
			{
				hpLabel.text = string.Format("{0}", _sp);
				jumpSP();
			}
			
			if(_sp == _maxSp)
			{
				hpLabel.color = Constants.FullSPColor;
			}
			else
			{
				hpLabel.color = Constants.NormalColor;
			}
		}
	}

	public float maxSP
	{
		get
		{
			return _maxSp;
		}
	}
	
	public int nextAddonId
	{
		get
		{
			// Every read hands out a new id, starting at 1 after init resets the counter, so even
			// an inspection read consumes a value.
			_nextAddonId ++;
			return _nextAddonId;
		}
	}
	
	public ChessmanData getChessmanData()
	{
		return _chessmanData;
	}
	
	public void resetDepth()
	{
		// Default band 11 to 17. The other depth methods use the same layering shifted to 1 to 7,
		// 21 to 27, 31 to 37 and 206 to 212, so a piece in a higher band draws over pieces left at
		// the default.
		sprite.depth = 11;
		spriteOverlay.depth = 12;
		border.depth = 14;
		addonIcon.depth = 15;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = 16;
		effectSprite.depth = 13;
		maskSprite.depth = 17;
	}
	
	public void chessman3Depth()
	{
		// Band 1 to 7, below the default band.
		sprite.depth = 1;
		spriteOverlay.depth = 2;
		border.depth = 4;
		addonIcon.depth = 5;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = 6;
		effectSprite.depth = 3;
		maskSprite.depth = 7;
	}
	
	public void movingDepth()
	{
		// Band 21 to 27; takeDamage sets it before the under-attack animation, whose end resets to
		// the default band.
		sprite.depth = 21;
		spriteOverlay.depth = 22;
		border.depth = 24;
		addonIcon.depth = 25;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = 26;
		effectSprite.depth = 23;
		maskSprite.depth = 27;
	}
	
	public void attackingDepth()
	{
		// Band 31 to 37, used by sacrificeFlow while its attack animation runs with depth reset
		// disabled.
		sprite.depth = 31;
		spriteOverlay.depth = 32;
		border.depth = 34;
		addonIcon.depth = 35;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = 36;
		effectSprite.depth = 33;
		maskSprite.depth = 37;
	}
	
	public void topDepth()
	{
		// Highest fixed band, 206 to 212.
		sprite.depth = 206;
		spriteOverlay.depth = 207;
		border.depth = 209;
		addonIcon.depth = 210;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = 211;
		effectSprite.depth = 208;
		maskSprite.depth = 212;
	}
	
	public void setBaseDepth(int baseDepth)
	{
		// Same layering from any base. Example: base 40 gives sprite 40, overlay 41, effect 42,
		// border 43, addonIcon 44, labels 45 and mask 46.
		sprite.depth = baseDepth;
		spriteOverlay.depth = baseDepth + 1;
		effectSprite.depth = baseDepth + 2;
		border.depth = baseDepth + 3;
		addonIcon.depth = baseDepth + 4;
		hpLabel.depth = powerLabel.depth = orderLabel.depth = baseDepth + 5;
		maskSprite.depth = baseDepth + 6;
	}
	
	// 給坐標，轉成用在 AnimationName 的方向
	public Vector3 offsetPointToOffsetVector(Vector3 fromPosition, Vector3 toPosition)
	{
		// A 60-unit dead zone per axis keeps the result within the animation table keys. Example:
		// from (0,0) to (100,30) gives (1,0), "attack right", and to (-61,-200) gives (-1,-1).
		var border = 60f;
		var x = toPosition.x > fromPosition.x + border ? 1 : toPosition.x < fromPosition.x - border ? -1 : 0;
		var y = toPosition.y > fromPosition.y + border ? 1 : toPosition.y < fromPosition.y - border ? -1 : 0;
		
		return new Vector3(x, y);
	}
	
	public string attackAnimationName(Vector3 offset = default(Vector3))
	{
		// The default zero offset maps to "chessman action". Any vector outside the table, such as
		// (2,0), logs a warning and falls back to "attack right".
		if(_animNameAttack.ContainsKey(offset))
		{
			return _animNameAttack[offset];
		}
		
		Debug.LogWarning("[Chessman][attackAnimationName] Incorrect offset: " + offset);
		return "attack right";
	}
	
	public string underAttackAnimationName(Vector3 offset)
	{
		// Unknown offsets fall back to the zero entry, "under attack top".
		if(_animNameUnderAttack.ContainsKey(offset))
		{
			return _animNameUnderAttack[offset];
		}
		
		Debug.LogWarning("[Chessman][attackAnimationName] Incorrect offset: " + offset);
		return _animNameUnderAttack[Vector3.zero];
	}
	
	public void playSpriteFolderAnimation(string animationName, Action done, bool bResetDepth = true)
	{
		// Clips are looked up on the spriteFolder Animation first. A missing clip is loaded from
		// Resources under "Animations/" plus its name and registered, so each clip is loaded once.
		// If loading fails, the method logs and returns without calling done.
		var ani = spriteFolder.GetComponent<Animation>().GetClip(animationName);
		if(ani == null)
		{
			ani = Resources.Load("Animations/{animation}".Replace("{animation}", animationName)) as AnimationClip;
			if(ani == null)
			{
				Debug.LogError("[Chessman][playAnimation] Load animation failed. " + animationName);
				return;
			}
			spriteFolder.GetComponent<Animation>().AddClip(ani, animationName);
		}
		_currentAnimationName = animationName;
		_animationPaused = false;
		spriteFolder.GetComponent<Animation>().Play(animationName);
		// The coroutine polls for the end of the clip, calls done, and optionally resets depth.
		StartCoroutine(coWaitForSpriteAnimation(animationName, done, bResetDepth));
	}
	
	public IEnumerator playSpriteFolderAnimation(string animationName, bool bResetDepth = true)
	{
		// Turns the callback version into something a coroutine can yield on, waiting one extra
		// frame after done fires.
		bool isDone = false;
		playSpriteFolderAnimation(animationName, () => {isDone = true;}, bResetDepth);
		do
		{
			yield return null;
		}
		while(!isDone);
		yield return null;
	}
	
	public void pauseSpriteFolderAnimation()
	{
		if(_currentAnimationName != null)
		{
			_animationPaused = true;
			// Speed 0 freezes the clip, and the flag keeps coWaitForSpriteAnimation waiting even
			// though the clip might otherwise stop reporting as playing.
			spriteFolder.GetComponent<Animation>()[_currentAnimationName].speed = 0;
		}
	}
	
	public void resumeSpriteFolderAnimation()
	{
		if(_currentAnimationName != null && _animationPaused)
		{
			_animationPaused = false;
			spriteFolder.GetComponent<Animation>()[_currentAnimationName].speed = 1;
		}
	}
	
	public void revertSpriteFolder()
	{
		revertSpriteFolder(0.1f, null);
	}
	
	public void revertSpriteFolder(float duration)
	{
		revertSpriteFolder(duration, null);
	}
	
	public void revertSpriteFolder(float duration, Action done)
	{
		// Resuming first restores the clip speed to 1. Clearing the name and flag then lets any
		// waiting coWaitForSpriteAnimation finish on its next frame and call its done.
		resumeSpriteFolderAnimation();
		_currentAnimationName = null;
		_animationPaused = false;
		if(spriteFolder.GetComponent<Animation>().isPlaying)
		{
			// Rewind returns the clip to its start before Stop, so the stopped pose is not left
			// mid-animation.
			spriteFolder.GetComponent<Animation>().Rewind();
			spriteFolder.GetComponent<Animation>().Stop();
		}
		// Tweens spriteFolder back to zero offset, unit scale and no rotation over the given
		// duration, which is 0.1 s in the shorter overloads.
		var ts = TweenSet.create();
		ts.addTween(TweenPosition.Begin(spriteFolder, duration, Vector3.zero));
		ts.addTween(TweenScale.Begin(spriteFolder, duration, Vector3.one));
		ts.addTween(TweenRotation.Begin(spriteFolder, duration, Quaternion.identity));
		if(done != null)
		{
			ts.onFinished += () => done();
		}
	}
	
	private IEnumerator coWaitForSpriteAnimation(string animationName, Action done, bool bResetDepth)
	{
		var ani = spriteFolder.GetComponent<Animation>();
		do
		{
			yield return null;
		}
		while(ani.IsPlaying(animationName) || _animationPaused);
		_currentAnimationName = null;
		if(done != null) done();
		if(bResetDepth) resetDepth();
		yield return null;
	}
	
	private void jumpOrder(float delay = 0)
	{
		jumpObject(orderLabel.gameObject, delay);
	}
	
	private void jumpSP()
	{
		jumpObject(hpLabel.gameObject, 0);
	}
	
	private void jumpObject(GameObject target, float delay)
	{
		// Scale tween from 1 toward 2 over 0.7 s, shaped by buttonScaleCurve. This is the shared
		// "jump" used for the power, HP, SP, order and addon icon widgets.
		var duration = 0.7f;
		var to = Vector3.one * 2;
		var tw = DCTweenScale.Begin(target, duration, to);
		tw.from = Vector3.one;
		tw.animationCurve = buttonScaleCurve;
		tw.delay = delay;
	}
	
	private Vector3 _getUnderAttackOffset(Vector3 attackerPosition, Vector3 chessmanPosition)
	{
		// Same 60-unit dead zone as offsetPointToOffsetVector, measured from the chessman toward
		// the attacker. Example: attacker at (200,0) and chessman at (0,0) gives (1,0), "under
		// attack right".
		var border = 60f;
		var x = attackerPosition.x > chessmanPosition.x + border ? 1 : attackerPosition.x < chessmanPosition.x - border ? -1 : 0;
		var y = attackerPosition.y > chessmanPosition.y + border ? 1 : attackerPosition.y < chessmanPosition.y - border ? -1 : 0;
		
		return new Vector3(x, y, 0);
	}

	public void noEffect()
	{
		// The lists exist only after the first addEffect; _effectColors is created alongside
		// _effectNames, so checking one covers both.
		if(_effectNames != null)
		{
			_effectNames.Clear();
			_effectColors.Clear();
		}
		effectSprite.alpha = 0;
		effectSprite.enabled = false;
	}

	public void addEffect(string effectName, Color color)
	{
		if(_effectNames == null)
		{
			_effectNames = new List<string>();
			_effectColors = new List<Color>();
		}
		// The newest effect goes to the front. Example: adding A red then B blue gives [B, A]
		// tinted blue; adding A green again gives [A, B] tinted green.
		var index = _effectNames.IndexOf(effectName);
		if(index >= 0)
		{
			_effectNames.RemoveAt(index);
			_effectColors.RemoveAt(index);
		}
		_effectNames.Insert(0, effectName);
		_effectColors.Insert(0, color);
		effectSprite.enabled = true;
		var tw = TweenColor.Begin(effectSprite.gameObject, _effectTweenDuration, color);
		// The tween follows game time, so it pauses when time scale is 0.
		tw.ignoreTimeScale = false;
	}
	
	public void removeEffect(string effectName)
	{
		int index = -1;
		if(_effectNames != null)
		{
			if((index = _effectNames.IndexOf(effectName)) >= 0)
			{
				_effectNames.RemoveAt(index);
				_effectColors.RemoveAt(index);
				// Only removing the front entry changes the tint. Example: with [B, A], removing A
				// leaves blue, while removing B tweens to A's colour.
				if(index == 0)
				{
					// 如果剩下是空的, tween 到淡出, 如果剩下有東西, tween 到剩下那東西
					Color toValue;
					bool isEmpty = false;
					if(_effectNames.Count > 0)
					{
						toValue = _effectColors[0];
					}
					else
					{
						toValue = new Color(1, 1, 1, 0);
						isEmpty = true;
					}
					var tw = TweenColor.Begin(effectSprite.gameObject, _effectTweenDuration, toValue);
					tw.ignoreTimeScale = false;
					if(isEmpty)
					{
						EventDelegate.Set(tw.onFinished, () => {
							// Re-checks emptiness when the fade ends, because an addEffect during
							// the fade would otherwise be wiped by noEffect.
							if(_effectNames.Count == 0) noEffect();
						});
					}
				}
			}
		}
	}
	
	public GameObject addLoopingFx(GameObject fx)
	{
		// Parents the effect at the chessman's origin so it follows the piece, and tracks it for
		// removal.
		fx.placeIn(transform, Vector3.zero);
		fxList.Add(fx);
		return fx;
	}
	
	public void removeLoopingFx(GameObject fx)
	{
		// Only tracked effects are moved. The effect is not destroyed; it is placed in the
		// battlefield effect folder at this piece's grid position.
		if(fxList.Remove(fx)) 
		{
			var gm = GamePlayManager.instance;
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point, 0f));
		}
	}
	
	public IEnumerator combatFlow(IUnitCombat combat, Hashtable combatData)
	{
		// combatData must hold a bool under "isCounter"; unboxing a missing entry throws.
		if((bool)combatData["isCounter"])
		{
			yield return StartCoroutine(coCounterFlow(combat, combatData));
		}
		else
		{
			yield return StartCoroutine(coCombatFlow(combat, combatData));
		}
		yield return null;
	}
	
	public IUnitCombat getCombatComponent(Hashtable data)
	{
		// Conditions can disable combat entirely, and a power of 0 or less means this piece never
		// attacks.
		if(cm.combatDisabled() || power <= 0f)
		{
			return null;
		}
		List<IUnitCombat> combatComponentList = getComponents<IUnitCombat>();
		if(combatComponentList != null && combatComponentList.Count > 0)
		{
			List<int> combatComponentIndexList = new List<int>(combatComponentList.Count);
			List<List<Chessman>> possibleTargetListList = new List<List<Chessman>>(combatComponentList.Count);
			
			int count = combatComponentList.Count;
			// Only components that have at least one target after filtering are candidates.
			// Example: with three components where the second has none, the candidates are 0 and
			// 2.
			for(var i = 0; i < count; i++)
			{
				List<Chessman> possibleTargetList = combatComponentList[i].getTargetList(data);
				possibleTargetList = modifyCombatTarget(possibleTargetList);
				if(possibleTargetList != null && possibleTargetList.Count > 0)
				{
					combatComponentIndexList.Add(i);
					possibleTargetListList.Add(possibleTargetList);
				}
			}
			
			if(combatComponentIndexList.Count > 0)
			{
				// The integer Random.Range excludes its upper bound, so each candidate is equally
				// likely. The chosen target list travels to combatFlow through data["targetList"].
				int index = UnityEngine.Random.Range(0, combatComponentIndexList.Count);
				
				data["targetList"] = possibleTargetListList[index];
				return combatComponentList[combatComponentIndexList[index]];
			}
		}
		
		return null;
	}
	
	private List<Chessman> modifyCombatTarget(List<Chessman> targetList)
	{
		if(targetList == null || targetList.Count == 0) return targetList;
		List<Chessman> highPriorityTarget = new List<Chessman>();
		
		// Walks backward so RemoveAt does not skip entries. The list from getTargetList is changed
		// in place. If any target is high priority, only those are returned, in reverse order.
		// Example: [A high, B removed, C] returns [A], and [B removed, C] returns [C].
		for(var i = targetList.Count - 1; i >= 0; i--)
		{
			var chessman = targetList[i];
			switch((Condition.WouldBeTarget)chessman.cm.wouldBeTarget())
			{
				case Condition.WouldBeTarget.HighPriority:
					highPriorityTarget.Add(chessman);
					break;
					
				case Condition.WouldBeTarget.Remove:
					targetList.RemoveAt(i);
					break;
					
				default:
					break;
			}
		}
		
		if(highPriorityTarget.Count > 0) return highPriorityTarget;
		
		return targetList;
	}
	
	public IUnitCombat getCounterComponent(Hashtable data, Chessman attacker)
	{
		// Unlike the attack path, power is not checked here; the piece only needs combat enabled
		// and counter attacks allowed by its conditions.
		if(cm.combatDisabled() || cm.canCounterAttack() == false)
		{
			return null;
		}
		List<IUnitCombat> combatComponentList = getComponents<IUnitCombat>();
		if(combatComponentList == null || combatComponentList.Count == 0)
		{
			return null;
		}
		
		// getComponents builds a fresh list on each call, so pruning non-counter components here
		// leaves the dictionary untouched.
		for(var i = combatComponentList.Count - 1; i >= 0; i--)
		{
			if(combatComponentList[i].isCounterCombat() == false)
			{
				combatComponentList.RemoveAt(i);
			}
		}
		
		List<int> combatComponentIndexList = new List<int>(combatComponentList.Count);
		List<List<Chessman>> possibleTargetListList = new List<List<Chessman>>(combatComponentList.Count);
		
		int count = combatComponentList.Count;
		for(var i = 0; i < count; i++)
		{
			// Counter targets come straight from the component, without the priority or removal
			// filtering that modifyCombatTarget applies to attacks.
			List<Chessman> possibleTargetList = combatComponentList[i].getCounterTargetList(attacker);
			if(possibleTargetList != null && possibleTargetList.Count > 0)
			{
				combatComponentIndexList.Add(i);
				possibleTargetListList.Add(possibleTargetList);
			}
		}
		
		if(combatComponentIndexList.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, combatComponentIndexList.Count);
			
			data["targetList"] = possibleTargetListList[index];
			return combatComponentList[combatComponentIndexList[index]];
		}
		
		return null;
	}
	
	public IEnumerator takeDamage(Vector3 attackerPosition, Hashtable damageData)
	{
		var gm = GamePlayManager.instance;
		var offset = Vector3.zero;
		// A zero attacker position means no direction, which produces the "under attack top"
		// animation.
		if(attackerPosition != Vector3.zero)
		{
			offset = _getUnderAttackOffset(attackerPosition, gm.bf.pointToLocalPosition(point));
		}
		
		// The HP before the hit is recorded before conditions rewrite the data. "isMiss",
		// "hasCritical", "power" and "critical" must all be present with bool or float values.
		damageData["oldHp"] = hp;
		damageData = cm.lateModifyDamage(damageData);
		var isMiss = (bool)damageData["isMiss"];
		var hasCritical = (bool)damageData["hasCritical"];
		var damage = (float)damageData["power"];
		var criticalDamage = (float)damageData["critical"];
		
		GamePlayNumber number;
		if(isMiss)
		{
			damage = 0;
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Damage);
			number.label.text = "MISS";
		}
		else
		{
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Damage);
			number.label.text = string.Format("{0}", damage);
		}
		number.transform.localPosition = gm.bf.pointToLocalPosition(point);
		number.jump();
	
		// Critical damage is added even on a miss. Example: a miss with critical 2 shows "MISS"
		// yet removes 2 HP; power 4 with critical 3 and hasCritical shows "4", then "3" after 0.3
		// s, and removes 7.
		if(criticalDamage > 0)
		{
			damage += criticalDamage;
		}
		
		if(hasCritical)
		{
			number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Critical);
			number.label.text = string.Format("{0}", criticalDamage);
			number.transform.localPosition = gm.bf.pointToLocalPosition(point);
			number.jumpWithDelay(0.3f);
		}
		
		hp -= damage;
		// The hp setter clamps, so any lethal hit lands exactly on 0. The dead chessman is only
		// queued here, and the hit animation still plays.
		if(hp == 0)
		{
			gm.deadFlow.addDeadChessman(this, damageData);
		}
		
		// A pure miss only waits for the number to show: no DidTakeDamage event and no animation.
		if(isMiss && criticalDamage <= 0 && !hasCritical)
		{
			yield return new WaitForSeconds(0.7f);
			yield break;
		}
		
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidTakeDamage, this, damageData);
		
		movingDepth();
		yield return StartCoroutine(playSpriteFolderAnimation(underAttackAnimationName(offset), true));
	}
	
	public IEnumerator takeDamage(Chessman damageDirection, Hashtable damageData)
	{
		var gm = GamePlayManager.instance;
		// The attacker's position is used only while it is still on the battlefield; otherwise the
		// hit has no direction.
		if(damageDirection != null && damageDirection.inBattle)
		{
			return takeDamage(gm.bf.getLocalPositionByChessman(damageDirection), damageData);
		}
		return takeDamage(Vector3.zero, damageData);
	}
	
	public IEnumerator deadFlow(Hashtable damageData)
	{
		var gm = GamePlayManager.instance;
		
		var duration = 0.5f;
		// Shakes for 0.5 s, then spawns the "dead" effect and moves the piece under the graveyard
		// stack of its camp, where Hero goes to the hero stack and every other camp to the dungeon
		// stack.
		yield return StartCoroutine(gm.uiController.shakePosition(gameObject, duration));
		
		var fx = gm.resourcePool.getNextObject("dead");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point, 0));
		
		Transform targetTransform;
		if(_camp == DCPlayer.Camp.Hero)
		{
			targetTransform = gm.heroGraveyardStack.transform;
		}
		else
		{
			targetTransform = gm.dungeonGraveyardStack.transform;
		}
		transform.parent = targetTransform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		
		// Copies the hit details into the DidDie event data; point still holds the last grid
		// position because nothing here resets it.
		var didDieData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidDie);
		didDieData["attacker"] = damageData["attacker"];
		didDieData["attackerAddon"] = damageData["attackerAddon"];
		didDieData["target"] = damageData["target"];
		didDieData["power"] = damageData["power"];
		didDieData["critical"] = damageData["critical"];
		didDieData["isMiss"] = damageData["isMiss"];
		didDieData["point"] = point;
		
		var leaveData = gm.eventCenter.defaultData(ChessmanComponent.Type.LeaveBattlefield);
		leaveData["chessman"] = this;
		leaveData["point"] = point;
		
		// Releases the castle or enchantment at point before the unit is removed from that point.
		// LeaveBattlefield is pushed before DidDie. inBattle is left unchanged here; of the three
		// leave flows, only forceLeaveFlow clears it.
		didLeaveBattlefield();
		gm.bf.unitController.removeUnit(point);
		gm.eventCenter.pushEvent(ChessmanComponent.Type.LeaveBattlefield, this, leaveData);
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidDie, this, didDieData);
		NGUITools.SetActiveSelf(gameObject, false);
		
		Dictionary<string, object> info = new Dictionary<string, object>();
		info.Add("target", this);
		info.Add("point", point);
		NotificationCenter.DefaultCenter().postNotification("death animation", null, info);
		
		yield return null;
	}
	
	public IEnumerator sacrificeFlow()
	{
		var gm = GamePlayManager.instance;
		
		// sprite folder
		attackingDepth();
		var fx = gm.resourcePool.getNextObject("sacrifice aura");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point, 0));
		// Passing false keeps the attacking depth through the animation so the piece stays drawn
		// above others.
		yield return StartCoroutine(playSpriteFolderAnimation(attackAnimationName(Vector3.zero), false));
		yield return new WaitForSeconds(0.2f);
		
		var duration = 0.4f;
		var animationDone = false;
		var tweenScale = DCTweenScale.Begin(gameObject, duration, new Vector3(3f, 3f, 2f));
		tweenScale.method = UITweener.Method.EaseIn;
		DCTweenAlpha.Begin(spriteFolder, duration, 0f);
		// The listener is one-shot and flips the flag the wait loop below polls, ending the
		// scale-up and fade.
		EventDelegate.Add(tweenScale.onFinished, () => 
		{
			animationDone = true;
			
		}, true);
		do
		{
			yield return null;
		}
		while(animationDone == false);
		
		Transform targetTransform;
		if(_camp == DCPlayer.Camp.Hero)
		{
			targetTransform = gm.heroGraveyardStack.transform;
		}
		else
		{
			targetTransform = gm.dungeonGraveyardStack.transform;
		}
		// Reparenting resets the 3x scale-up, and restoring the sprite folder alpha to 1 undoes
		// the fade so the piece can be shown again.
		transform.parent = targetTransform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		
		spriteFolder.GetComponent<UIWidget>().alpha = 1;

		var leaveData = gm.eventCenter.defaultData(ChessmanComponent.Type.LeaveBattlefield);
		leaveData["chessman"] = this;
		leaveData["point"] = point;
		
		// Only LeaveBattlefield is pushed, with no DidDie. Here the event goes out before the unit
		// is removed from its point, the reverse of deadFlow.
		didLeaveBattlefield();
		gm.eventCenter.pushEvent(ChessmanComponent.Type.LeaveBattlefield, this, leaveData);
		gm.bf.unitController.removeUnit(point);
		NGUITools.SetActiveSelf(gameObject, false);
		
		yield return null;
	}
	
	public IEnumerator forceLeaveFlow()
	{
		var gm = GamePlayManager.instance;
		// Moves the piece under gm.outside with no effect or events. Clearing inBattle deactivates
		// its components and conditions and resets its order fields.
		transform.parent = gm.outside.transform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		
		didLeaveBattlefield();
		gm.bf.unitController.removeUnit(point);
		inBattle = false;
		NGUITools.SetActiveSelf(gameObject, false);
		
		yield return null;
	}
	
	private IEnumerator coCounterFlow(IUnitCombat combat, Hashtable combatData)
	{
		if(combat.isCounterCombat() == false || combatData["targetList"] == null)
		{
			yield break;
		}
		var combatTargets = combatData["targetList"] as List<Chessman>;
		if(combatTargets == null || combatTargets.Count == 0)
		{
			yield break;
		}
		
		// For attacking counters, conditions adjust each damage entry, and an "alert" effect shows
		// 32 units up and right of the piece for 1 s before the action starts.
		var damageDataList = combat.getDamageData(combatTargets);
		if(combat.isAttackCombat() && damageDataList != null)
		{
			for(int i = 0, count = damageDataList.Count; i < count; i++)
			{
				updateDamageData(damageDataList[i]);
			}
			GamePlayManager gm = GamePlayManager.instance;
			GameObject fxAlert = gm.resourcePool.getNextObject("alert");
			fxAlert.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point) + new Vector3(32f, 32f));
			fxAlert.GetComponent<Animation>().Play("alert");
			yield return new WaitForSeconds(1f);
			NGUITools.SetActiveSelf(fxAlert, false);
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
		}
		else
		{
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
		}
		
		// This path never asks the targets for counters, so a counter attack cannot trigger
		// another counter.
		yield return StartCoroutine(combat.continueAction(combatTargets, damageDataList));
	}
	
	private IEnumerator coCombatFlow(IUnitCombat combat, Hashtable combatData)
	{
		var possibleTargetList = combatData["targetList"] as List<Chessman>;
		// The component narrows the possible targets chosen in getCombatComponent to the ones it
		// actually hits.
		var combatTargets = combat.getCombatTargetList(possibleTargetList);
		if(combatTargets == null || combatTargets.Count == 0)
		{
			yield break ;
		}
		
		var gm = GamePlayManager.instance;
		var damageDataList = combat.getDamageData(combatTargets);
		if(combat.isAttackCombat() && damageDataList != null)
		{
			for(int i = 0, count = damageDataList.Count; i < count; i++)
			{
				updateDamageData(damageDataList[i]);
			}
			
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
			
			// Indexes damageDataList with target indexes, so getDamageData must return one entry
			// per target in the same order. Targets whose entry names an attacker are offered a
			// counter, queued as a UnitCombat event before continueAction runs.
			for(int i = 0, count = combatTargets.Count; i < count; i++)
			{
				if(damageDataList[i]["attacker"] != null)
				{
					var counterData = gm.eventCenter.defaultData(ChessmanComponent.Type.UnitCombat);
					counterData["isCounter"] = true;
					IUnitCombat counterCombat = combatTargets[i].getCounterComponent(counterData, this);
					if(counterCombat != null)
					{
						gm.eventCenter.pushEvent(ChessmanComponent.Type.UnitCombat, counterCombat, counterData);	
					}
				}
			}
		}
		else
		{
			combat.startActionAnimation(combatTargets);
			yield return new WaitForSeconds(combat.willActionDelay());
		}
		
		yield return StartCoroutine(combat.continueAction(combatTargets, damageDataList));
	}

	private void updateDamageData(Hashtable attackData)
	{
		// Assigning the result only rebinds the parameter, so only changes modifyDamage makes to
		// the Hashtable itself reach the caller's list.
		attackData = cm.modifyDamage(attackData);
	}
	
	public void didEnterBattlefield()
	{
		// point must already hold the new grid position, since the castle and enchantment at that
		// point are claimed by this piece.
		var gm = GamePlayManager.instance;
		
		resetDepth();
		battlefieldLayout();
		updateAddonIcon();
		GamePlayCastle castle;
		if(gm.bf.castleController.tryGetCastle(point, out castle))
		{
			castle.taken(this);
		}
		var enchantment = gm.bf.enchantmentController.getEnchantment(point);
		if(enchantment != null)
		{
			enchantment.taken(this);
		}
	}
	
	public void didLeaveBattlefield()
	{
		// Undoes didEnterBattlefield at the current point; it does not change inBattle.
		var gm = GamePlayManager.instance;
		
		hiddenLayout();
		GamePlayCastle castle;
		if(gm.bf.castleController.tryGetCastle(point, out castle))
		{
			castle.release();
		}
		var enchantment = gm.bf.enchantmentController.getEnchantment(point);
		if(enchantment != null)
		{
			enchantment.release();
		}
	}
	
	public bool isEnemy(Chessman otherChessman)
	{
		// Compares camps through the camp property; null is never an enemy.
		if(otherChessman == null) return false;
		return camp != otherChessman.camp;
	}
	
	public void init(ChessmanData data, DCPlayer.Camp camp)
	{
		init(data, camp, null);
	}
	
	public void init(ChessmanData data, DCPlayer.Camp camp, IAddonSender sender)
	{
		// The object can be initialised again. The event handler and both state machines are
		// created only once, while the stats are overwritten each time.
		_nextAddonId = 0;
		_chessmanData = data;
		
		_camp = camp;
		
		_id = data.id;
		_displayId = data.displayId;
		_nameKey = data.name;
		_atlas = data.atlas;
		_spriteName = data.sprite;
		_spriteOverlay = data.spriteOverlay;
		_artist = data.artist;
		_description = data.description;
		_avatarName = data.avatarName;
		_ultimateName = data.ultimateName;
		// An empty summon effect in the data falls back to "drop".
		_summonEffect = string.IsNullOrEmpty(data.summonEffect) ? "drop" : data.summonEffect;
		
		_type = data.type;
		
		_hp = data.hp;
		_maxHp = data.maxHp;
		_originalHp = data.maxHp;
		
		_power = data.power;
		_originalPower = data.originalPower;
		
		_sp = data.sp;
		_maxSp = data.maxSp;
		
		_limit = data.limit;
		_rankLimit = data.rankLimit;
		
		_rarity = data.rarity;
		
		_combatIcontype = data.combatIconType;
		
		_tag = data.tag;
		
		_order = -1;
		_orderNumber = -1;
		
		// Fields are assigned before the setters run, so the clamp uses the new maxima. Example:
		// data hp 12 with maxHp 10 ends as 10. Leaders display SP in hpLabel instead of HP.
		if(_type == ChessmanType.Leader)
		{
			hpLabel.text = _sp.ToString();
			sp = _sp;
		}
		else
		{
			hpLabel.text = _hp.ToString();
			hp = _hp;
		}
		powerLabel.text = _power.ToString();
		
		// Components are added before conditions, and cm is bound to this piece before its
		// conditions are added. A component added while _inBattle is still true from earlier use
		// is activated immediately.
		if(data.components != null)
		{
			for(int i = 0; i < data.components.Length; i++)
			{
				addComponent(data.components[i], sender);
			}
		}
		
		_cm.init(this);
		if(data.conditions != null)
		{
			for(int i = 0, count = data.conditions.Length; i < count; i++)
			{
				_cm.addCondition(data.conditions[i], sender);
			}
		}
		
		// Recomputed only after every condition is present, so condition modifiers are applied. A
		// raised max also raises hp by the same amount.
		updatePower();
		updateMaxHp();
		
		if(_uiEventDelegate == null)
		{
			_uiEventDelegate = gameObject.AddComponent<DCUIEventHandler>();
		}
		
		resetDepth();
		noEffect();
		
		if(uiEventFsm == null)
		{
			uiEventFsm = new FSMProxy<Chessman>(this);
			uiEventFsm.addState("hand", new UIEventHandState());
			uiEventFsm.addState("detailOnly", new UIEventDetailOnlyState());
			uiEventFsm.addState("battlefield", new UIEventBattlefieldState());
		}
		// The input machine starts in the nil state, so touches do nothing until a layout caller
		// picks a state.
		uiEventFsm.changeStateToNil();
		
		if(layoutFsm == null)
		{
			layoutFsm = new FSMProxy<Chessman>(this);
			layoutFsm.addState("hidden", new HiddenLayoutState());
			layoutFsm.addState("battlefield", new BattlefieldLayoutState());
			layoutFsm.addState("willSacrifice", new BattlefieldWillSacrificeLayoutState());
			layoutFsm.addState("hand", new HandLayoutState());
			layoutFsm.addState("selected", new SelectedLayoutState());
			layoutFsm.addState("disabled", new DisabledLayoutState());
		}
		// Ends hidden and inactive; a caller must activate the object and pick a layout.
		hiddenLayout();
		
		NGUITools.SetActiveSelf(gameObject, false);
	}
	
	public void setUIHandler(IUIEventHandler handler)
	{
		// Only valid after init has created _uiEventDelegate.
		_uiEventDelegate.setHandler(handler);
	}
	
	public IUIEventHandler getUIHandler()
	{
		return _uiEventDelegate.getHandler();
	}
	
	/***********************
	 * implement IComponentContainer
	 ***********************/
	
	public ChessmanComponent addComponent(ChessmanComponentData data, IAddonSender sender = null)
	{
		// Each component type gets its own list on first use.
		if(!_componentDictionary.ContainsKey(data.type) || _componentDictionary[data.type] == null)
		{
			_componentDictionary.Add(data.type, new List<ChessmanComponent>());
		}
		
		// The class is resolved from its name in the data and added to componentFolder. If it is
		// not a ChessmanComponent, the cast gives null and the next line throws.
		var component = componentFolder.AddComponent(Type.GetType(data.name)) as ChessmanComponent;
		component.addonId = nextAddonId;
		_componentDictionary[data.type].Add(component);
		component.onAddToChessman(this, data, sender);
		
		// Ability components are not activated when added mid-battle, although
		// activateBattleComponents does activate them on entering battle.
		if(_inBattle && data.type != ChessmanComponent.Type.Ability)
		{
			component.activateComponent();
			updateAddonIcon();
		}
		
		return component;
	}
	
	public bool removeComponent(ChessmanComponent component)
	{
		return removeComponent(component.getComponentType(), component, false);
	}
	
	public bool removeComponent(ChessmanComponent component, bool force)
	{
		return removeComponent(component.getComponentType(), component, force);
	}
	
	public bool removeComponent(ChessmanComponent.Type componentType, ChessmanComponent component, bool force)
	{
		// Returns false when the type has never been added, the component is not in its list, or
		// it refuses dispelling without force.
		if(_componentDictionary.ContainsKey(componentType))
		{
			var index = _componentDictionary[componentType].IndexOf(component);
			if(index < 0) return false;
			if(!force && !component.canBeDispelled()) return false;
			
			if(_inBattle)
			{
				component.deactivateComponent();
				updateAddonIcon();
			}
			_componentDictionary[componentType].RemoveAt(index);
			// Destroy is deferred by Unity until the end of the frame; the component is already
			// out of the dictionary.
			Destroy(component);
			return true;
		}
		return false;
	}
	
	public void clearComponents()
	{
		clearComponents(false);
	}
	
	public void clearComponents(bool force)
	{
		if(force)
		{
			// Forced clearing deactivates and destroys everything, whether or not the piece is in
			// battle, and skips the dispel check.
			foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
			{
				for(var i = 0; i < row.Value.Count; i++)
				{
					row.Value[i].deactivateComponent();
					Destroy(row.Value[i]);
				}
				row.Value.Clear();
			}
		}
		else
		{
			foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
			{
				// Walks backward because removeComponent shifts later entries. Components that
				// cannot be dispelled stay in place. Only the inner lists change, so the
				// dictionary enumeration stays valid.
				for(var i = row.Value.Count - 1; i >= 0; i--)
				{
					removeComponent(row.Value[i], force);
				}
			}
		}
		
		updateAddonIcon();
	}
	
	public List<IAddon> getAllAddons()
	{
		List<IAddon> addons = new List<IAddon>();
		// Components come first, grouped in dictionary order, followed by the condition manager's
		// conditions.
		foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
		{
			
			addons.AddRange(row.Value.ConvertAll(new Converter<ChessmanComponent, IAddon>(input => input)));
		}
		
		// 加上 condition
		var conditions = _cm.getConditions();
		if(conditions != null)
		{
			addons.AddRange(conditions.ConvertAll(new Converter<Condition, IAddon>(input => input)));
		}
		
		return addons;
	}
	
	public List<T> getComponents<T>()
	{
		// TypeMapping turns a C# type into a component category. The result is null when the type
		// is unmapped or that category was never added, and empty when all of its components were
		// removed. Each call builds a new list, and a stored item that is not a T throws on the
		// cast.
		Type typeKey = typeof(T);
		if(ChessmanComponent.TypeMapping.ContainsKey(typeKey))
		{
			ChessmanComponent.Type key = ChessmanComponent.TypeMapping[typeKey];
			if(_componentDictionary.ContainsKey(key))
			{
				var count = _componentDictionary[key].Count;
				List<T> tList = new List<T>(count);
				for(int i = 0; i < count; i++)
				{
					object item = _componentDictionary[key][i];
					tList.Add((T)item);
				}
				
				return tList;
			}
		}
		return null;
	}
	
	private void activateBattleComponents()
	{
		// Activates all component types, Ability included, then the conditions.
		foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
		{
			for(int i = 0, count = row.Value.Count; i < count; i++)
			{
				row.Value[i].activateComponent();
			}
		}
		
		_cm.activateConditions();
	}
	
	private void deactivateBattleComponents()
	{
		foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
		{
			for(int i = 0, count = row.Value.Count; i < count; i++)
			{
				row.Value[i].deactivateComponent();
			}
		}
		
		_cm.deactivateCondition();
	}
	
	public void updateAddonIcon()
	{
		updateAddonIcon(0f, false);
	}
	
	public void updateAddonIcon(float iconJumpDelay, bool force)
	{
		// Collects distinct non-empty icon names, from components first and then from conditions.
		List<string> stateIconAtlasList = new List<string>();
		foreach(KeyValuePair<ChessmanComponent.Type, List<ChessmanComponent>> row in _componentDictionary)
		{
			for(int i = 0, count = row.Value.Count; i < count; i++)
			{
				var s = row.Value[i].getAddonIconName();
				if(!string.IsNullOrEmpty(s) && !stateIconAtlasList.Contains(s))
				{
					stateIconAtlasList.Add(s);
				}
			}
		}
		
		// 再加 Condition 的內容
		var conditions = _cm.getConditions();
		if(conditions != null)
		{
			for(int j = 0, count = conditions.Count; j < count; j++)
			{
				var s = conditions[j].getAddonIconName();
				if(!string.IsNullOrEmpty(s) && !stateIconAtlasList.Contains(s))
				{
					stateIconAtlasList.Add(s);
				}
			}
		}
		
		string currentState = null;
		// Zero names hide the icon, one name shows it, and two or more show "state multiple".
		// Example: "poison" twice shows "poison", while "poison" and "shield" show "state
		// multiple".
		if(stateIconAtlasList.Count == 0)
		{
			_currentStateIcon = null;
			NGUITools.SetActiveSelf(addonIcon.gameObject, false);
			addonIcon.enabled = false;
			return;
		}
		else if(stateIconAtlasList.Count == 1)
		{
			currentState = stateIconAtlasList[0];
		}
		else
		{
			currentState = "state multiple";
		}

		// The icon jumps only when the shown name changes, or when force is set.
		if((force || currentState != _currentStateIcon))
		{
			_currentStateIcon = currentState;
			addonIcon.spriteName = _currentStateIcon;
			jumpObject(addonIcon.gameObject, iconJumpDelay);
		}
		
		NGUITools.SetActiveSelf(addonIcon.gameObject, true);
		addonIcon.enabled = true;
	}
	
	/***********************
	 * end IComponentContainer
	 ***********************/
	
	public void clearTempFolder()
	{
		// Components placed on tempFolder are destroyed, walking from last to first.
		var components = tempFolder.GetComponents<ChessmanComponent>();
		if(components != null)
		{
			for(var i = components.Length - 1; i >= 0; i--)
			{
				Destroy(components[i]);
			}
			Array.Clear(components, 0, components.Length);
		}
	}
	
	public ConditionManager cm
	{
		// Created when the object is constructed and bound to this piece in init.
		get{return _cm;}
	}
	
	/***********************
	 * implement IChessmanLayout
	 ***********************/
	
	public void uiEventDisabled()
	{
		// Moving to nil runs the current state's exit, which clears the input handler.
		uiEventFsm.changeStateToNil();
	}
	
	public void uiEventHand()
	{
		uiEventFsm.changeState("hand");
	}
	
	public void uiEventDetailOnly()
	{
		uiEventFsm.changeState("detailOnly");
	}
	
	public void uiEventBattlefield()
	{
		uiEventFsm.changeState("battlefield");
	}

	/// <summary>
	/// Each input state installs its own handler on enter and sets it to null on exit, so the
	/// handler always matches the current state.
	/// </summary>
	private class UIEventHandState : FSMState<Chessman> 
	{ 
		public void enter (Chessman owner) 
		{ 
			owner.setUIHandler(new UEHHandChessman(owner));
		} 

		public void update (Chessman owner) {} 

		public void exit (Chessman owner) 
		{
			owner.setUIHandler(null);
		}
	}
	
	private class UIEventDetailOnlyState : FSMState<Chessman> 
	{ 
		public void enter (Chessman owner) 
		{ 
			owner.setUIHandler(new UEHHandDetailOnly(owner));
		} 

		public void update (Chessman owner) {} 

		public void exit (Chessman owner) 
		{
			owner.setUIHandler(null);
		}
	}
	
	private class UIEventBattlefieldState : FSMState<Chessman> 
	{ 
		public void enter (Chessman owner) 
		{ 
			owner.setUIHandler(new UEHBattlefieldChessman(owner));
		} 

		public void update (Chessman owner) {} 
		
		public void exit (Chessman owner) 
		{
			owner.setUIHandler(null);
		}
	}
	
	public void hiddenLayout()
	{
		layoutFsm.changeState("hidden");
	}
	
	public void handLayout()
	{
		layoutFsm.changeState("hand");
	}
	
	/// <summary>
	/// The camp setter passes false to redraw the border without a jump.
	/// </summary>
	public void battlefieldLayout(bool shouldJumpOrder = true)
	{
		layoutFsm.changeState("battlefield");
		if(shouldJumpOrder)
		{
			jumpOrder();
		}
	}
	
	public void willSacrificeLayout()
	{
		layoutFsm.changeState("willSacrifice");
	}
	
	public void selectedLayout()
	{
		layoutFsm.changeState("selected");
	}
	
	public void disabledLayout()
	{
		layoutFsm.changeState("disabled");
	}

	/// <summary>
	/// Turns off every widget and the sprite folder; exit turns the folder back on so the next
	/// state's widgets can show.
	/// </summary>
	private class HiddenLayoutState : FSMState<Chessman> 
	{ 
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = false;
			owner.spriteOverlay.enabled = false;
			owner.border.enabled = false;
			owner.addonIcon.enabled = false;
			owner.orderLabel.enabled = false;
			owner.powerLabel.enabled = false;
			owner.hpLabel.enabled = false;
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;
			NGUITools.SetActiveSelf(owner.spriteFolder, false);
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) 
		{ 
			NGUITools.SetActiveSelf(owner.spriteFolder, true);
		}
	}
	
	private class BattlefieldLayoutState : FSMState<Chessman> 
	{ 
		/// <summary>
		/// The border name is built from camp and type, for example "border Hero Unit power hp
		/// order" for a Hero unit. Items take the unit branch. addonIcon is left to
		/// updateAddonIcon.
		/// </summary>
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = true;
			owner.spriteOverlay.enabled = true;
			owner.border.enabled = true;
			if(owner.type == ChessmanType.Leader)
			{
				owner.border.spriteName = string.Format("border {0} Leader sp", owner.camp.ToString());
				owner.orderLabel.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			}
			else
			{
				owner.border.spriteName = string.Format("border {0} Unit power hp order", owner.camp.ToString());
				owner.orderLabel.enabled = true;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			}
			owner.effectSprite.enabled = true;
			owner.maskSprite.enabled = false;
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) { }
	}
	
	private class BattlefieldWillSacrificeLayoutState : FSMState<Chessman> 
	{ 
		/// <summary>
		/// Shows the mask and plays "will sacrifice chessman" with no callback. exit resets depth
		/// and reverts spriteFolder over 0.1 s, which stops that clip.
		/// </summary>
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = true;
			owner.spriteOverlay.enabled = true;
			owner.border.spriteName = string.Format("border {0} Unit power hp order", owner.camp.ToString());
			owner.border.enabled = true;
			owner.orderLabel.enabled = true;
			owner.powerLabel.enabled = true;
			owner.hpLabel.enabled = true;
			owner.effectSprite.enabled = true;
			owner.maskSprite.enabled = true;
			owner.playSpriteFolderAnimation("will sacrifice chessman", null);
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) 
		{
			owner.resetDepth();
			owner.revertSpriteFolder(0.1f);
		}
	}
	
	private class HandLayoutState : FSMState<Chessman> 
	{ 
		/// <summary>
		/// Hides the order. Leaders get a border without "sp" and hide both numbers; addonIcon is
		/// turned off for units and items but left as it was for leaders.
		/// </summary>
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = true;
			owner.spriteOverlay.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if(owner.type == ChessmanType.Leader)
			{
				owner.border.spriteName = string.Format("border {0} Leader", owner.camp.ToString());
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			else if(owner.type == ChessmanType.Unit)
			{
				owner.border.spriteName = string.Format("border {0} Unit power hp", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			}
			else
			{
				owner.border.spriteName = string.Format("border {0} Item", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) { }
	}
	
	private class SelectedLayoutState : FSMState<Chessman> 
	{ 
		/// <summary>
		/// Like the hand layout, except that leaders show SP with the "sp" border and the
		/// "selected" clip plays until exit reverts it.
		/// </summary>
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = true;
			owner.spriteOverlay.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if(owner.type == ChessmanType.Leader)
			{
				owner.border.spriteName = string.Format("border {0} Leader sp", owner.camp.ToString());
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			}
			else if(owner.type == ChessmanType.Unit)
			{
				owner.border.spriteName = string.Format("border {0} Unit power hp", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			}
			else
			{
				owner.border.spriteName = string.Format("border {0} Item", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = false;
			owner.playSpriteFolderAnimation("selected", null);
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) 
		{
			owner.resetDepth();
			owner.revertSpriteFolder(0.1f);
		}
	}
	
	private class DisabledLayoutState : FSMState<Chessman> 
	{ 
		/// <summary>
		/// Same widgets as the selected layout with no animation, plus the mask showing the
		/// "chessman disabled" sprite.
		/// </summary>
		public void enter (Chessman owner) 
		{
			owner.sprite.enabled = true;
			owner.spriteOverlay.enabled = true;
			owner.border.enabled = true;
			owner.orderLabel.enabled = false;
			if(owner.type == ChessmanType.Leader)
			{
				owner.border.spriteName = string.Format("border {0} Leader sp", owner.camp.ToString());
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = true;
			}
			else if(owner.type == ChessmanType.Unit)
			{
				owner.border.spriteName = string.Format("border {0} Unit power hp", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = true;
				owner.hpLabel.enabled = true;
			}
			else
			{
				owner.border.spriteName = string.Format("border {0} Item", owner.camp.ToString());
				owner.addonIcon.enabled = false;
				owner.powerLabel.enabled = false;
				owner.hpLabel.enabled = false;
			}
			owner.effectSprite.enabled = false;
			owner.maskSprite.enabled = true;
			owner.maskSprite.spriteName = "chessman disabled";
		}
		
		public void update (Chessman owner) { }
		
		public void exit (Chessman owner) { }
	}
	/***********************
	 * end IChessmanLayout
	 ***********************/
}
