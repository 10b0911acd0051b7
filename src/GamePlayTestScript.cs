using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quaritix;

/// <summary>
/// Base of the in-game test scripts that TestingChain and StrategyTestingChain add to a battle
/// scene. A script drives the real battle as a player would: it resets the board and the hands,
/// plays cards and skills through their actions, ends turns with pass and waits for the points of
/// the battle flow (the FSM's states, and the "endOfBattleStart" and "battleEnd" notifications).
/// test() records a failure without stopping the script; getErrorNumber() counts them.
/// </summary>
public abstract class GamePlayTestScript : DCBase
{
	/// <summary>
	/// A start datum of the script, usable where the game takes one.
	/// </summary>
	public class DungeonChessmanStartData : global::DungeonChessmanStartData
	{
		public DungeonChessmanStartData(string id, Vector3 point, DCPlayer.Camp camp) : base(id, point, camp)
		{
		}
	}

	public static class GAME_STATE
	{
		public const string heroIdle = "heroIdle";
	}

	public GamePlayManager gm;

	private int _errorNumber;
	private string _groupName;
	private int _groupErrors;
	private List<string> _arrivals = new List<string>();
	private string _lastState;
	private static readonly string[] _pointNames = { Constants.HeroIdleEventName, Constants.EndOfBattleStartEventName, Constants.BattleEndEventName };

	public abstract IEnumerator startTest();

	#region chain
	/// <summary>
	/// Before each script: the dungeon plays nothing by itself and no dungeon hero acts, until a
	/// script sets them.
	/// </summary>
	public void resetAll()
	{
		_errorNumber = 0;
		foreach (string name in _pointNames)
		{
			NotificationCenter.DefaultCenter().onNotification(name, null, onPoint);
		}
		resetDungeonStrategy(null);
		resetDungeonHeroBehavior(null);
	}

	/// <summary>
	/// Each script starts on an empty board, as the first does: the board left by the script
	/// before is cleared once the hero is idle, before the script goes on.
	/// </summary>
	public void beforeTest()
	{
		StartCoroutine(coBeforeTest());
	}

	IEnumerator coBeforeTest()
	{
		yield return StartCoroutine(coWaitForState(Constants.HeroIdleEventName));
		resetBattlefield();
	}

	public void leaveTest()
	{
		foreach (string name in _pointNames)
		{
			NotificationCenter.DefaultCenter().offNotification(name, onPoint);
		}
	}

	public int getErrorNumber()
	{
		return _errorNumber;
	}

	void OnDestroy()
	{
		leaveTest();
	}

	bool onPoint(string notification, object sender, Dictionary<string, object> info)
	{
		_arrivals.Add(notification);
		return true;
	}

	/// <summary>
	/// The FSM's states count as points of the flow when they are entered.
	/// </summary>
	void Update()
	{
		string state = gm != null && gm.fsm != null ? gm.fsm.currentStateName : null;
		if (state != _lastState && state != null && state != Constants.HeroIdleEventName)
		{
			_arrivals.Add(state);
		}
		_lastState = state;
	}
	#endregion

	#region flow
	/// <summary>
	/// Goes on at once when the battle is in that state already, else when it gets there.
	/// </summary>
	protected Coroutine waitForState(string state)
	{
		return StartCoroutine(coWaitForState(state));
	}

	IEnumerator coWaitForState(string state)
	{
		if (gm.fsm.currentStateName == state)
		{
			yield break;
		}
		_arrivals.Clear();
		while (!_arrivals.Contains(state))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Ends the hero's turn as the pass button does, once the hero is idle, and goes on when the
	/// battle next reaches the point: "heroIdle" is a whole round later.
	/// </summary>
	protected Coroutine pass(string state = Constants.HeroIdleEventName)
	{
		return StartCoroutine(coPass(state));
	}

	IEnumerator coPass(string state)
	{
		yield return StartCoroutine(coWaitForState(Constants.HeroIdleEventName));
		_arrivals.Clear();
		gm.endTurn();
		while (!_arrivals.Contains(state))
		{
			yield return null;
		}
	}
	#endregion

	#region checks
	protected void startTestCaseGroup(string name)
	{
		_groupName = name;
		_groupErrors = 0;
		Debug.Log("[" + GetType().Name + "] " + name);
	}

	protected void endTestCaseGroup()
	{
		Debug.Log("[" + GetType().Name + "] " + _groupName + (_groupErrors == 0 ? " passed" : " : " + _groupErrors + " error(s)"));
	}

	/// <summary>
	/// Records a failure when actual is not expected; engine objects compare as the engine does,
	/// so a destroyed one equals null.
	/// </summary>
	protected void test<T>(T actual, T expected, string message)
	{
		Object a = actual as Object, e = expected as Object;
		bool same = (a != null || e != null || actual is Object || expected is Object) ? a == e : object.Equals(actual, expected);
		if (!same)
		{
			error(message + " (expected " + describe(expected) + ", got " + describe(actual) + ")");
		}
	}

	static string describe(object value)
	{
		return value == null ? "null" : value.ToString();
	}

	protected void error(string message)
	{
		_errorNumber++;
		_groupErrors++;
		Debug.LogError("[" + GetType().Name + "][" + _groupName + "] " + message);
	}

	protected bool isPointValid(Vector3 point, Vector3[] points)
	{
		return System.Array.IndexOf(points, point) >= 0;
	}
	#endregion

	#region board
	/// <summary>
	/// Takes every unit, enchantment and castle off the board and empties the graveyards, puts
	/// both camps back to full hp, then places each start datum at once: its customize is laid
	/// over the stored piece, all but the components, which are the customize's own. The board
	/// lists its units in the order they are placed.
	/// </summary>
	protected void resetBattlefield(global::DungeonChessmanStartData[] startData = null)
	{
		UnitController uc = gm.bf.unitController;
		foreach (Chessman c in uc.getChessmanList(UnitController.CapabilityFilterLevel.All))
		{
			uc.removeUnit(c.point);
			remove(c);
		}
		// A fresh table, as at the start of a battle, so the units are listed in the order placed.
		uc.enabled = false;
		uc.enabled = true;
		foreach (GameObject graveyard in new GameObject[] { gm.heroGraveyardStack, gm.dungeonGraveyardStack })
		{
			foreach (Chessman c in graveyard.GetComponentsInChildren<Chessman>(true))
			{
				remove(c);
			}
		}
		gm.bf.enchantmentController.clearEnchantments();
		gm.bf.castleController.clearCastles();
		gm.hero.campHp = gm.hero.maxCampHp;
		gm.dungeon.campHp = gm.dungeon.maxCampHp;
		if (startData == null)
		{
			return;
		}
		foreach (global::DungeonChessmanStartData d in startData)
		{
			ChessmanData data = ResourceLoader.instance.getChessmanData(d.id);
			if (!string.IsNullOrEmpty(d.customize))
			{
				// A script's unit has the components it is given, none when it gives none; overwrite
				// carries no id, so the unit keeps the one it was asked for, as ResourceLoader does.
				ChessmanData custom = JsonData<ChessmanData>.convertFromJson(d.customize);
				data = ChessmanData.overwrite(data, custom);
				data.components = custom.components;
				data.id = d.id;
				// A power it is given is its own, not a change from the stored piece's.
				if (custom.originalPower < 0 && custom.power >= 0) data.originalPower = custom.power;
			}
			Chessman c = ChessmanFactory.instance.createChessman(data, gm.bf.unitFolder, d.camp);
			if (uc.tryAddUnit(c, d.point))
			{
				NGUITools.SetActiveSelf(c.gameObject, true);
				c.transform.localPosition = gm.bf.pointToLocalPosition(d.point);
				c.didEnterBattlefield();
			}
		}
	}

	/// <summary>
	/// Out of the battle at once, so its addons stop listening, and gone at the end of the frame.
	/// </summary>
	void remove(Chessman c)
	{
		c.inBattle = false;
		c.transform.parent = null;
		Destroy(c.gameObject);
	}

	/// <summary>
	/// Puts the enchantment on the point, replacing one there as the game does.
	/// </summary>
	protected Enchantment createEnchantment(EnchantmentData data, Vector3 point, DCPlayer.Camp camp = DCPlayer.Camp.Neutral)
	{
		Enchantment enchantment = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, gm.bf.pointToLocalPosition(point), camp);
		gm.bf.enchantmentController.placeOn(enchantment, point);
		return enchantment;
	}

	/// <summary>
	/// A castle of style Castle1 on the point, counting at once; a unit on it holds it.
	/// </summary>
	protected void createCastle(Vector3 point, float heroKeepScore = 0, float dungeonKeepScore = 0)
	{
		GamePlayCastle castle = gm.prefabCenter.createCastle();
		castle.init(new CastleData(heroKeepScore, 0, dungeonKeepScore, 0, GamePlayCastle.Style.Castle1, point));
		castle.transform.localPosition = gm.bf.pointToLocalPosition(point);
		gm.bf.castleController.tryAddCastle(castle, point);
		Chessman holder;
		if (gm.bf.unitController.tryGetChessman(point, out holder))
		{
			castle.taken(holder);
		}
	}

	/// <summary>
	/// Chests shown on the points, as drop chests of the battle.
	/// </summary>
	protected void resetChestMap(Vector3[] points)
	{
		DungeonData.ChestData[] chests = new DungeonData.ChestData[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			chests[i] = new DungeonData.ChestData();
			chests[i].chestId = i.ToString();
			chests[i].chessId = "0";
			chests[i].state = "showed";
			chests[i].point = points[i];
		}
		gm.dungeonData.dropChest = chests;
		gm.dungeonData.specialChest = null;
		gm.bf.chestController.init(gm.dungeonData);
	}
	#endregion

	#region hands
	/// <summary>
	/// A new stack for the hero from handCards, and new leaders from whichever leader list is
	/// given; the hand stays empty until it is drawn.
	/// </summary>
	protected void resetHeroHand(List<ChessmanData> handCards = null, List<ChessmanData> leaderCards = null, List<ChessmanData> skills = null, List<ChessmanData> leaderData = null)
	{
		resetPlayer(gm.hero, DCPlayer.Camp.Hero, handCards, leaderCards ?? skills ?? leaderData);
	}

	protected void resetDungeonHand(List<ChessmanData> handCards = null, List<ChessmanData> leaderCards = null, List<ChessmanData> skills = null, List<ChessmanData> leaderData = null)
	{
		resetPlayer(gm.dungeon, DCPlayer.Camp.Dungeon, handCards, leaderCards ?? skills ?? leaderData);
	}

	void resetPlayer(DCPlayer player, DCPlayer.Camp camp, List<ChessmanData> cards, List<ChessmanData> leaders)
	{
		List<Chessman> old = new List<Chessman>();
		if (player.hand != null)
		{
			old.AddRange(player.hand);
			for (int i = 0; i < player.hand.Count; i++)
			{
				player.hand[i] = null;
			}
		}
		if (player.stack != null) old.AddRange(player.stack);
		if (player.leader != null) old.AddRange(player.leader);
		foreach (Chessman c in old)
		{
			// A unit played from the hand stays on the board.
			if (c != null && !(c.inBattle && c.type == Chessman.ChessmanType.Unit))
			{
				remove(c);
			}
		}
		player.init(gm, camp, leaders, cards, player.maxCampHp);
		if (camp == DCPlayer.Camp.Hero)
		{
			player.activateLeader();
		}
	}

	protected Coroutine heroDrawFullHand()
	{
		return StartCoroutine(coDrawFullHand());
	}

	IEnumerator coDrawFullHand()
	{
		bool done = false;
		gm.hero.drawFullChessman(gm, () => done = true);
		while (!done)
		{
			yield return null;
		}
		gm.hero.activateHandChessman();
	}

	protected void resetDungeonStrategy(DungeonData.StrategyData[] strategy)
	{
		gm.dungeon.setDungeonStrategy(strategy);
	}

	protected void resetDungeonHeroBehavior(DungeonBehaviorData[] behaviorData)
	{
		gm.dungeon.setDungeonHeroBehavior(behaviorData);
	}
	#endregion

	#region plays
	/// <summary>
	/// Plays the hero's hand card through its action on the point, as a strategy does, and goes
	/// on when it has resolved; a sacrifice action takes the given units.
	/// </summary>
	protected Coroutine playHandChessmanOn(int handIndex, Vector3 point, int actionIndex = 0, List<Chessman> sacrifices = null)
	{
		return StartCoroutine(coPlay(gm.hero.hand[handIndex], point, actionIndex, sacrifices));
	}

	protected Coroutine playDungeonHandOn(int handIndex, Vector3 point, int actionIndex = 0, List<Chessman> sacrifices = null)
	{
		return StartCoroutine(coPlay(gm.dungeon.hand[handIndex], point, actionIndex, sacrifices));
	}

	/// <summary>
	/// Uses the leader's skill on the point, as a player does: a skill on a point shows its flags
	/// on its valid points only, so on any other point it does nothing.
	/// </summary>
	protected Coroutine useLeaderSkillOn(int leaderIndex, Vector3 point, int actionIndex = 0)
	{
		return StartCoroutine(coPlay(gm.hero.leader[leaderIndex], point, actionIndex, null, true));
	}

	protected Coroutine useDungeonSkillOn(int leaderIndex, Vector3 point, int actionIndex = 0)
	{
		return StartCoroutine(coPlay(gm.dungeon.leader[leaderIndex], point, actionIndex, null, true));
	}

	IEnumerator coPlay(Chessman card, Vector3 point, int actionIndex, List<Chessman> sacrifices, bool skill = false)
	{
		IChessmanAction action = card.getComponents<IChessmanAction>()[actionIndex];
		if (skill && action is ActionOnPoint)
		{
			List<Vector3> validPoints = action.getValidPoints();
			if (validPoints == null || !validPoints.Contains(point))
			{
				yield break;
			}
		}
		ISacrificeAction sacrifice = action as ISacrificeAction;
		if (sacrifice != null && sacrifices != null)
		{
			foreach (Chessman oblation in sacrifices.ToArray())
			{
				if (!sacrifice.getSacrificeList().Contains(oblation))
				{
					sacrifice.addOblation(oblation);
				}
			}
		}
		yield return gm.StartCoroutine(action.onConfirmPoint(point));
	}
	#endregion

	#region data
	/// <summary>
	/// A plain unit, a fresh one each call: hp 1 and power 0, so it can be played onto the board
	/// and has a melee combat, yet strikes no one until a script gives it power.
	/// </summary>
	protected virtual ChessmanData defaultChessmanData()
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		return data;
	}

	/// <summary>
	/// A leader with 10 SP and no skill; scripts put their skill in components.
	/// </summary>
	protected virtual ChessmanData defaultLeaderData()
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero warrior";
		data.sp = data.maxSp = 10;
		return data;
	}

	protected virtual EnchantmentData defaultEnchantmentData()
	{
		EnchantmentData data = new EnchantmentData();
		data.id = "0";
		data.name = "enchantment_name_0";
		data.spriteName = "altar";
		return data;
	}
	#endregion
}
