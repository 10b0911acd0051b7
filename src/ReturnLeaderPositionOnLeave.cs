/*
 * Sends a chessman back to the leader that gave it this component when it leaves the battlefield.
 * The sender stored on add becomes _leader, and a LeaveBattlefield event from this chessman runs
 * moveToLeaderPosition. That coroutine shows the chessman again at the event's point and tweens it
 * to the leader's position while scaling it to 1.5. When both tweens finish, it restores the
 * leader to battle, hides the chessman and destroys it after a second.
 */
using UnityEngine;
using System.Collections;
using System;

public class ReturnLeaderPositionOnLeave : ChessmanComponent, ILeaveBattlefield {
	
	// 添加此组件的队长
	Chessman _leader;

	#region base
	public ReturnLeaderPositionOnLeave():base() {}

    public override bool canBeDispelled() {
        return false;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender) {
        base.onAddToChessman(chessman, data, sender);
        _leader = sender as Chessman;
    }

	public override IEnumerator onReceiveEvent(GPEvent e) {
		if ((e.sender as Chessman) != this._chessman) {
			yield break;
		}

		// The event must carry a boxed Vector3 under "point"; otherwise the cast throws.
		Vector3 point = (Vector3)e.data["point"];

		GamePlayManager gm = GamePlayManager.instance;
		yield return gm.StartCoroutine(moveToLeaderPosition(gm, point));
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.LeaveBattlefield, this);
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.LeaveBattlefield, this);
	}
	#endregion

	IEnumerator moveToLeaderPosition(GamePlayManager gm, Vector3 point) {
		// 恢复显示
		NGUITools.SetActiveSelf(_chessman.gameObject, true);
		
		// 等同投入供ui显示
		_chessman.battlefieldLayout(false);
		_chessman.movingDepth();
		_chessman.transform.parent = gm.bf.unitFolder;

		// 位置回复
		_chessman.transform.localPosition = gm.bf.pointToLocalPosition(point, 0f);

		// 队长的位置
		Vector4 targetPosition = gm.bf.getLocalPositionByChessman(_leader);
		
		// 出击时间计算
		float duration = gm.uiController.handChessmanPlayDuration(
			Vector3.Distance(_chessman.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);

		// The duration comes from the UI's hand-play timing for the distance to travel, always for
		// the Hero camp. Position and scale share it, so they end together.
		TweenPosition tweenPos = TweenPosition.Begin(_chessman.gameObject, duration, targetPosition);
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		TweenScale tweenSca = TweenScale.Begin(_chessman.gameObject, duration, Vector3.one * 1.5f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

		// 集
		bool isDone = false;
		TweenSet tSet = TweenSet.create();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		tSet.onFinished += delegate() {
			recoverLeader();
			
			_chessman.hiddenLayout();
			_chessman.inBattle = false;
			
			// 播完之后销毁自身
			GameObject.Destroy(_chessman.gameObject, 1f);
			isDone = true;
		};

		// Polls once per frame until the tween set's finish callback sets isDone.
		do {
			yield return null;
		} while (!isDone);
	}

	// 恢复队长
	void recoverLeader() {
		_leader.disabledLayout();
		_leader.inBattle = true;
	}

    void OnDestroy() {
        _leader = null;
    }
}
