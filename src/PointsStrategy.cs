/*
 * Moves a chessman only onto one of a fixed list of board points given in the parameters. init
 * parses "points" into Vector3 values. getPosition keeps the action's valid points that appear in
 * that list and picks one of them at random. Without a "points" parameter, no position is ever
 * found.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PointsStrategy : FooStrategy
{
	private Vector3[] points;

	public PointsStrategy()
	{
	}

	public override void init(string[] chesspieces, Dictionary<string, string> param, float skipRate)
	{
		base.init(chesspieces, param, skipRate);

		if (param != null && param.ContainsKey("points"))
		{
			// The format is "x,y" pairs separated by semicolons. For example, "2,3;4,5" gives
			// (2,3,0) and (4,5,0); each coordinate is read with Int32.Parse.
			string[] strPoints = param["points"].Split(';');
			points = new Vector3[strPoints.Length];
			for (int i = 0; i < strPoints.Length; ++i)
			{
				string[] xy = strPoints[i].Split(',');
				points[i] = new Vector3(Int32.Parse(xy[0]), Int32.Parse(xy[1]));
			}
		}
	}

	public override bool checkCurrentChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		if (base.checkCurrentChessman(gm, player, targetChessman) == true)
		{
			Vector3 targetPoint;
			IChessmanAction action = getAction(targetChessman);
			return getPosition(gm, targetChessman, action, out targetPoint);
		}
		return false;
	}

	public override IEnumerator playChessman(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
	{
		IChessmanAction action = getAction(targetChessman);
		Vector3 targetPoint;

		if (getPosition(gm, targetChessman, action, out targetPoint) == true)
		{
			yield return gm.StartCoroutine(action.onConfirmPoint(targetPoint));
		}
		else
		{
			yield return null;
		}
	}

	private bool getPosition(GamePlayManager gm, Chessman targetChessman, IChessmanAction action, out Vector3 targetPoint)
	{
		targetPoint = Vector3.zero;

		// A null chessman, action or point list means there is nothing to choose from.
		if (targetChessman == null || action == null || points == null)
		{
			return false;
		}

		List<Vector3> validPointList = action.getValidPoints();
		if (validPointList == null || validPointList.Count == 0)
		{
			return false;
		}

		for (int i = validPointList.Count - 1; i >= 0; i--)
		{
			// Array.IndexOf tests each valid point against the configured points using Vector3
			// equality.
			if (Array.IndexOf(points, validPointList[i]) < 0)
			{
				validPointList.RemoveAt(i);
			}
		}

		if (validPointList.Count > 0)
		{
			targetPoint = validPointList[UnityEngine.Random.Range(0, validPointList.Count)];
			return true;
		}
		else
		{
			return false;
		}
	}
}
