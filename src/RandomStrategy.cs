using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Plays a random legal move: it picks a random playable action of the chessman and confirms a
/// random valid point for that action. checkCurrentChessman accepts every chessman. skipStrategy
/// rolls against _skipRate in the same way FooStrategy does.
/// </summary>
public class RandomStrategy : DCScriptBase, IDungeonStrategy
{
	private float _skipRate;

	public RandomStrategy()
	{
	}

	/// <summary>
	/// Ignores every argument, so chesspieces, param and skipRate have no effect on this class.
	/// </summary>
	public virtual void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{

	}

	public virtual bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		return true;
	}

	public virtual bool skipStrategy()
	{
		float rate = Random.Range(0f, 1f);
		if (rate < _skipRate)
		{
			return true;
		}
		return false;
	}

	public virtual IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		IChessmanAction action = getAction(targetChessman);
		if (action != null)
		{
			List<Vector3> validPoint = action.getValidPoints();
			if (validPoint != null && validPoint.Count > 0)
			{
				// Every valid point is equally likely; the strategy waits for the action's
				// coroutine before yielding its final null.
				Vector3 targetPoint = validPoint[UnityEngine.Random.Range(0, validPoint.Count)];
				yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
			}
		}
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
		// Backward walk so removing unplayable actions does not skip entries; the choice is then
		// uniform among the playable ones.
		for (int i = acitons.Count - 1; i >= 0; i--)
		{
			if (acitons[i].canPlay() == false)
			{
				acitons.RemoveAt(i);
			}
		}
		if (acitons.Count > 0)
		{
			return acitons[Random.Range(0, acitons.Count)];
		}
		return null;
	}
}
