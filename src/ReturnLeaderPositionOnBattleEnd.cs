/*
 * At battle end, a living owner tweens onto its leader's position while scaling up, then is
 * removed from the battlefield and destroyed. The leader is put back in battle and gains sp from
 * the owner's remaining hp, capped at `maxRecoverSP`. The leader is the sender passed to
 * `onAddToChessman`, and the component cannot be dispelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReturnLeaderPositionOnBattleEnd : ChessmanComponent, IBattleEnd
{
	private Chessman _leader;

	/// <summary>
	/// Defaults to 0, so without the parameter the leader recovers no sp.
	/// </summary>
	private float maxRecoverSP;

	public override bool canBeDispelled()
	{
		return false;
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		// Null when the sender is not a `Chessman`.
		_leader = sender as Chessman;
		ChessmanComponentData chessmanComponentData = data as ChessmanComponentData;
		Dictionary<string, string> param = chessmanComponentData.param;
		if (param != null && param.ContainsKey("maxRecoverSP"))
		{
			maxRecoverSP = float.Parse(param["maxRecoverSP"]);
		}
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		if (_chessman.hp <= 0f)
		{
			yield break;
		}
		GamePlayManager gm = GamePlayManager.instance;
		// The owner's current point is passed in; it is the cell whose castle is released and
		// whose unit entry is removed later.
		yield return gm.StartCoroutine(moveToLeaderPosition(gm, _chessman.point));
	}

	protected override void _activate()
	{
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	public IEnumerator moveToLeaderPosition(GamePlayManager gm, Vector3 point)
	{
		_chessman.battlefieldLayout(false);
		_chessman.movingDepth();
		GamePlayCastle castle = null;
		if (gm.bf.castleController.tryGetCastle(point, out castle))
		{
			castle.release();
		}
		Vector4 targetPosition = gm.bf.getLocalPositionByChessman(_leader);
		// Duration comes from the hand-play timing for this distance, always using the Hero camp.
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(_chessman.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);
		TweenPosition tweenPos = TweenPosition.Begin(_chessman.gameObject, duration, targetPosition);
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		TweenScale tweenSca = TweenScale.Begin(_chessman.gameObject, duration, Vector3.one * 1.5f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		TweenSet tSet = TweenSet.create();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		// Set only by the finish callback. The loop below polls it each frame, so the coroutine
		// does not return before cleanup.
		bool isDone = false;
		tSet.onFinished += delegate
		{
			// The leader is recovered with the owner's hp before the owner's unit entry is removed
			// and its object destroyed.
			recoverLeader(_chessman.hp);
			gm.bf.unitController.removeUnit(point);
			gm.bf.unitController.postUnitPositionChange();
			_chessman.hiddenLayout();
			_chessman.inBattle = false;
			gm.bf.unitController.sortByOrder();
			UnityEngine.Object.Destroy(_chessman.gameObject);
			isDone = true;
		};
		do
		{
			yield return null;
		}
		while (!isDone);
	}

	private void recoverLeader(float remainHP)
	{
		_leader.disabledLayout();
		_leader.inBattle = true;
		// Caps the gain; for example, with cap 5, hp 7 adds 5, hp 3 adds 3, and zero or negative
		// hp adds nothing.
		if (remainHP > maxRecoverSP)
		{
			remainHP = maxRecoverSP;
		}
		if (remainHP > 0f)
		{
			_leader.sp += remainHP;
		}
	}

	private void OnDestroy()
	{
		// Drops the leader reference when this object is destroyed.
		_leader = null;
	}
}
