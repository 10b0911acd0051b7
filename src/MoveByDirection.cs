/*
 * At battle start this unit slides up to steps cells in a fixed direction, stopping before the
 * board edge or the first occupied cell. onReceiveEvent computes the end cell first. It then plays
 * a wind-up that pulls the unit back and enlarges it, and tweens it to the end cell. Only after
 * both animations does it update the board position and notify unitController. Title and
 * description keys are built from the lowercase direction name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 召喚戦闘開始時、指定した方向に最大stepsマスまで前進。

public class MoveByDirection : ChessmanComponent, IBattleStart
{
	public enum Direction
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>
	/// Stays Left, the first enum value, when no "direction" parameter is given.
	/// </summary>
	private Direction direction;
	protected bool eternal = false;
	private int steps = 1;

	public override bool canBeDispelled()
	{
		return !eternal;
	}

	protected override void initParam(Dictionary<string, string> param)
	{
		if(param != null)
		{
			if(param.ContainsKey("eternal"))
			{
				eternal = bool.Parse(param["eternal"]);
			}
			if(param.ContainsKey("direction"))
			{
				// The parse ignores case, so "up" and "Up" both give Direction.Up.
				direction = (Direction)System.Enum.Parse(typeof(Direction), param["direction"], true);
			}
			if(param.ContainsKey("steps"))
			{
				steps = int.Parse(param["steps"]);
			}
		}
	}

	public override string getBattleTitle()
	{
		DCLocalization loc = DCLocalization.instance;
		string title;
		if(eternal)
		{
			// Eternal units use a separate title key ending in _eternal. The description keeps one
			// key and appends the no-dispel text instead.
			title = loc.Get("battleinfo_move_by_direction_title_" + direction.ToString().ToLower() + "_eternal");
		}
		else
		{
			title = loc.Get("battleinfo_move_by_direction_title_" + direction.ToString().ToLower());
		}
		title = title.Replace("{num}", steps.ToString());
		return title;
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		string description = loc.Get("battleinfo_move_by_direction_desc_" + direction.ToString().ToLower());
		description = description.Replace("{num}", steps.ToString());
		if(eternal)
		{
			description += loc.Get("battleinfo_no_dispel");
		}
		return description;
	}

	protected override void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}

	public override bool shouldExecuteEvent(GPEvent e)
	{
		return _chessman.hp > 0;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Chessman chessman = _chessman;
		Vector3 fromPoint = _componentContainer.point;
		Vector3 endPoint = findEndPoint(gm, fromPoint);
		chessman.attackingDepth();
		yield return StartCoroutine(readyPosition(gm, chessman, toVector3(direction)));
		yield return StartCoroutine(moveToEndPoint(gm, chessman, endPoint));
		// When the first cell was already blocked, the end cell is the current cell. The unit only
		// animates back to where it stood, and the board is left unchanged.
		if(endPoint != chessman.point)
		{
			gm.bf.unitController.moveChessman(chessman, endPoint);
			gm.bf.unitController.postUnitPositionChange();
		}
		chessman.resetDepth();
	}

	private IEnumerator readyPosition(GamePlayManager gm, Chessman c, Vector3 d)
	{
		float duration = 0.7f;
		// Pulls back 45 local units opposite the move direction while growing to 1.2 scale over
		// 0.7 seconds.
		Vector3 readyPos = gm.bf.pointToLocalPosition(c.point) - d * 45;
		TweenScale tweenScale = DCTweenScale.Begin(c.spriteFolder, duration, Vector3.one * 1.2f);
		tweenScale.method = UITweener.Method.EaseOut;
		TweenPosition tween = DCTweenPosition.Begin(c.gameObject, duration, readyPos);
		tween.method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(duration);
	}

	private IEnumerator moveToEndPoint(GamePlayManager gm, Chessman c, Vector3 endPoint)
	{
		Vector3 endPosition = gm.bf.pointToLocalPosition(endPoint);
		float speed = 400.0f;
		// Distance is measured from the pulled-back position at 400 units per second, and scale
		// returns to 1 over the same time.
		float duration = Vector3.Distance(c.transform.localPosition, endPosition) / speed;
		TweenPosition tween = DCTweenPosition.Begin(c.gameObject, duration, endPosition);
		tween.method = UITweener.Method.EaseOut;
		DCTweenScale.Begin(c.spriteFolder, duration, Vector3.one);

		yield return new WaitForSeconds(duration);
	}

	private Vector3 findEndPoint(GamePlayManager gm, Vector3 fromPoint)
	{
		Vector3 d = toVector3(direction);
		Chessman hitC;
		Vector3 endPoint = fromPoint;
		Vector3 checkPoint = fromPoint + d;
		// Example: steps 3 moving Right from (1,0) with (3,0) occupied. (2,0) is free and becomes
		// the end cell, then (3,0) stops the walk, giving (2,0).
		for(int i = 0; i < steps; i++)
		{
			if(gm.bf.isOutside(checkPoint))
			{
				break;
			}
			if(gm.bf.unitController.tryGetChessman(checkPoint, out hitC))
			{
				break;
			}
			endPoint = checkPoint;
			checkPoint += d;
		}
		return endPoint;
	}

	private Vector3 toVector3(Direction d)
	{
		switch(d)
		{
			case Direction.Up:
				return Vector3.up;
			case Direction.Down:
				return Vector3.down;
			case Direction.Right:
				return Vector3.right;
			case Direction.Left:
			// Any value without its own case falls back to left.
			default:
				return Vector3.left;
		}
	}
}
