/*
 * Shared base for dungeon move strategies. init stores an optional whitelist of chess ids and a
 * skip rate. checkCurrentChessman accepts a chessman only if it is on that whitelist, and
 * skipStrategy rolls against the skip rate. playChessman here only yields once; subclasses
 * override it and use getAction and getActionAreaFunc to choose what to do and where.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FooStrategy : DCScriptBase, IDungeonStrategy
{
	/// <summary>
	/// Allowed chess ids; null means no filter, so every chessman passes checkCurrentChessman.
	/// </summary>
	protected List<string> ids;
	private float _skipRate;

	public FooStrategy()
	{
	}

	public virtual void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		if (chesspieces != null)
		{
			this.ids = new List<string>(chesspieces);
		}
		else
		{
			this.ids = null;
		}

		this._skipRate = skipRate;
	}

	public virtual bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (ids == null)
		{
			return true;
		}

		// The chessman's id is first turned into a chess id by ChessmanData.getChessId, and only
		// that value is matched against the whitelist.
		return ids.Contains(ChessmanData.getChessId(targetChessman.id));
	}

	public virtual bool skipStrategy()
	{
		// A roll in [0,1] below _skipRate means skip; with a rate of 0.3, about three rolls in ten
		// skip.
		float rate = Random.Range(0f, 1f);
		if (rate < _skipRate)
		{
			return true;
		}
		return false;
	}

	public virtual IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		yield return null;
	}

	protected IChessmanAction getAction(Chessman target)
	{
		// 此棋子所有行动
		List<IChessmanAction> acitons = target.getComponents<IChessmanAction>();
		if (acitons == null)
		{
			return null;
		}
		// Walks backward so RemoveAt does not shift entries that have not been checked yet.
		for (int i = acitons.Count - 1; i >= 0; i--)
		{
			if (acitons[i].canPlay() == false)
			{
				acitons.RemoveAt(i);
			}
		}
		if (acitons.Count > 0)
		{
			// One playable action is picked at random, so two calls on the same chessman can
			// return different actions.
			return acitons[Random.Range(0, acitons.Count)];
		}
		return null;
	}

	protected System.Func<Vector3, int, List<Vector3>> getActionAreaFunc(Chessman targetChessman, out int range)
	{
		System.Func<Vector3, int, List<Vector3>> getActionAreaFunc;
		//目标棋子的行动方式
		List<IUnitCombat> combats = targetChessman.getComponents<IUnitCombat>();
		string unitCombatType;
		if (combats == null)
		{
			unitCombatType = "AttackNearOne";
			range = 1;
		}
		else
		{
			// One combat component is chosen at random, and its range comes back through the out
			// parameter. With no combat components, the melee defaults are used: "AttackNearOne"
			// with range 1.
			IUnitCombat combat = combats[Random.Range(0, combats.Count)];
			unitCombatType = combat.GetType().Name;
			range = combat.getRange();
		}
		// Dispatches on the combat class's type name. For example, a CrossOne component maps to
		// CrossOne.getActionArea, and any name not listed falls to AttackNearOne.getActionArea.
		switch (unitCombatType)
		{
			case "RemoteAttack":
				getActionAreaFunc = RemoteAttack.getActionArea;
				break;
			case "PenetrationAttack":
				getActionAreaFunc = PenetrationAttack.getActionArea;
				break;
			case "CrossOne":
				getActionAreaFunc = CrossOne.getActionArea;
				break;
			case "AttackNearOne":
			default:
				getActionAreaFunc = AttackNearOne.getActionArea;
				break;
		}
		return getActionAreaFunc;
	}
}
