/*
 * At battle start this unit throws a shuriken along each of four diagonals. Each shuriken stops at
 * the first occupied cell, or at the last cell before the board edge. onReceiveEvent plays a
 * spin-and-grow wind-up, starts one shotByDirection coroutine per direction without waiting on
 * them, then polls allDirectionOK every frame. Each shot reports completion through the shared
 * directionOK flags, so the event ends only after every shot and its damage are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//百花百草
//召喚戦闘開始時、斜め四方向に手裏剣を投げ、最初に当たった相手ユニットにそれぞれパワー分のダメージを与える
public class Hyakka : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Damage per shuriken, set by the "power" parameter. It replaces the power in each hit's
	/// default damage data.
	/// </summary>
	private float power = 3.0f;
	private Vector3[] directions = new Vector3[]{new Vector3(-1, -1), new Vector3(1, -1), new Vector3(1, 1), new Vector3(-1, 1)};
	/// <summary>
	/// One flag per entry of directions, at the same index.
	/// </summary>
	private bool[] directionOK = new bool[4];

	protected override void initParam(Dictionary<string, string> param)
	{
		if(param != null && param.ContainsKey("power"))
		{
			power = float.Parse(param["power"]);
		}
	}

	public override string getBattleTitle()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_hyakka_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_hyakka_desc").Replace("{num}", power.ToString());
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
		Vector3 fromPoint = _componentContainer.point;

		WaitForSeconds wait = new WaitForSeconds(0.5f);
		_chessman.attackingDepth();
		Hashtable rotateParam = new Hashtable();
		rotateParam["z"] = 1.0f;
		rotateParam["time"] = 1.0f;
		rotateParam["easetype"] = iTween.EaseType.easeInOutSine;
		rotateParam["ignoretimescale"] = false;
		iTween.RotateBy(_chessman.spriteFolder, rotateParam);
		TweenScale tweenScale = DCTweenScale.Begin(_chessman.spriteFolder, 1.0f, Vector3.one * 1.2f);
		tweenScale.animationCurve = buttonScaleCurve;
		yield return wait;

		for(int i = 0; i < directions.Length; i++)
		{
			// The flag is cleared before the coroutine starts. StartCoroutine runs it up to its
			// first yield at once, so a blocked direction sets its flag true immediately, and
			// clearing it afterwards would leave the polling loop waiting forever.
			directionOK[i] = false;
			StartCoroutine(shotByDirection(gm, fromPoint, i));
		}

		yield return wait;
		_chessman.resetDepth();
		do
		{
			yield return null;
		} while(!allDirectionOK());
	}

	private IEnumerator shotByDirection(GamePlayManager gm, Vector3 fromPoint, int directIndex)
	{
		Vector3 direction = directions[directIndex];
		Chessman hitC = null;
		Vector3 targetPoint = findTargetPoint(gm, fromPoint, direction, out hitC);
		// A target equal to the start means the first diagonal cell is already off the board, so
		// nothing is thrown this way.
		if(targetPoint == fromPoint)
		{
			directionOK[directIndex] = true;
			yield break;
		}
		if(hitC != null)
		{
			// A unit found in the path still stops the shuriken, but it takes no damage if it
			// ignores leader skills (a mascot too), is on this unit's side or already has zero HP.
			if(hitC.cm.getCapabilityFilterLevel() >= (int)UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)
			{
				hitC = null;
			}
			else if(hitC.camp == _componentContainer.camp)
			{
				hitC = null;
			}
			else if(hitC.hp <= 0)
			{
				hitC = null;
			}
		}
		GameObject fx = gm.resourcePool.getNextObject("shuriken");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		UIWidget widget = fx.GetComponent<UIWidget>();
		widget.enabled = true;
		float speed = 450.0f;
		Vector3 targetPosition = gm.bf.pointToLocalPosition(targetPoint);
		// Flight time grows with distance at a fixed speed, e.g. 225 local units at 450 per second
		// takes 0.5 seconds.
		float duration = Vector3.Distance(targetPosition, _chessman.transform.localPosition) / speed;
		DCTweenPosition.Begin(fx, duration, targetPosition);
		yield return new WaitForSeconds(duration);
		widget.enabled = false;
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, targetPosition);
		// The hit effect plays even where no unit takes damage, such as an empty edge cell or a
		// unit cleared above.
		if(hitC != null)
		{
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, hitC);
			damageData["power"] = power;
			yield return StartCoroutine(hitC.takeDamage(_chessman, damageData));
		}
		directionOK[directIndex] = true;
	}

	private Vector3 findTargetPoint(GamePlayManager gm, Vector3 fromPoint, Vector3 direction, out Chessman hitC)
	{
		// Walks the diagonal one cell at a time and stops at the first cell holding any unit, of
		// either camp, reporting it through hitC. Example from (2,2) along (1,1): (3,3) is empty
		// and (4,4) is occupied, so (4,4) is returned. With no unit on the line, the last cell
		// inside the board is returned.
		hitC = null;
		Vector3 retPoint = fromPoint;
		Vector3 checkPoint = fromPoint + direction;
		while(!gm.bf.isOutside(checkPoint))
		{
			if(gm.bf.unitController.tryGetChessman(checkPoint, out hitC))
			{
				retPoint = checkPoint;
				break;
			}
			retPoint = checkPoint;
			checkPoint += direction;
		}
		return retPoint;
	}

	private bool allDirectionOK()
	{
		for(int i = 0; i < directionOK.Length; i++)
		{
			if(!directionOK[i])
			{
				return false;
			}
		}
		return true;
	}
}
