/*
 * Coroutines that bring a chessman onto the battlefield in several styles: played from hand,
 * falling, rushing, sent as a retinue from a board unit, or dropped as a descendant; one more
 * coroutine plays an item. Most flows get their piece through getTargetChessman and animate it to
 * the board point. Every entering flow then calls tryAddUnit, didEnterBattlefield, the chest
 * controller and a DidEnterBattlefield event, in that order. The gm field supplies the
 * battlefield, event center, UI controller and effect pool, so it must be set before any flow
 * runs.
 */
using UnityEngine;
using System.Collections; 
using JsonFx.Json;

public class SummonFlow : DCBase {

	public GamePlayManager gm;

	/// <summary>
	/// Plays a card from hand. The piece flies to the point and grows to 1.5x, and a
	/// WillEnterBattlefield event runs partway through so its handlers can veto the summon through
	/// the canSummonUnit flag.
	/// </summary>
	public IEnumerator startSummonFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		// Passing true sends the summoner to its camp's graveyard when a new piece is built from
		// chessmanData.
		var targetChessman = getTargetChessman(summoner, chessmanData, true);

		yield return new WaitForSeconds(0.3f);

		targetChessman.transform.parent = gm.bf.unitFolder;
		targetChessman.handLayout();
		targetChessman.movingDepth();

		var targetPosition = gm.bf.pointToLocalPosition( point );
		// The UI controller sets the flight time from the distance and the camp, and this one
		// duration drives both tweens and the waits below.
		var duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(targetChessman.gameObject.transform.localPosition, targetPosition), player.camp);
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, targetPosition );
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		var tweenSca = TweenScale.Begin(targetChessman.gameObject, duration, Vector3.one * 1.5f );
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		var tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		tSet.onFinished += () => {
			var fx = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			fx.placeIn(gm.bf.effectFolder, targetPosition);
		};

		// The event fires after 30% of the flight, and the later wait of duration minus waitTime
		// makes the total equal the flight; for example, a duration of 1.0 gives waits of 0.3 and
		// 0.7 seconds.
		var waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);

		var willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		willEnterData["tweenSet"] = tSet;

		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		// The cast needs canSummonUnit to be present as a bool once the event finishes; when it is
		// false, the piece is neither registered nor announced.
		if( (bool)willEnterData["canSummonUnit"] ) {

			yield return new WaitForSeconds(duration - waitTime);

			gm.bf.unitController.tryAddUnit(targetChessman, point);

			targetChessman.didEnterBattlefield();

			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);

			var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;


			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
		}

		yield return null;
	}

	/// <summary>
	/// Drops the piece onto the point with the UI controller's falling animation. If tryAddUnit
	/// refuses the point, the piece shakes, leaves a "dead" effect and is destroyed.
	/// </summary>
	public IEnumerator startFallingFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.3f);

		var targetChessman = getTargetChessman(summoner, chessmanData, false);
		targetChessman.transform.parent = gm.bf.unitFolder;

		float duration = 0.6f;

		targetChessman.point = point;
		var tSet = gm.uiController.fallingChessman(targetChessman, point);
		tSet.onFinished += () => {
			var fx = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point));
		};
		yield return new WaitForSeconds(duration);

		if( gm.bf.unitController.tryAddUnit(targetChessman, point) ) {
			targetChessman.didEnterBattlefield();

			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);

			var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;

			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
		} else {
			targetChessman.attackingDepth();

			yield return StartCoroutine(gm.uiController.shakePosition(targetChessman.gameObject, 0.5f));

			var fx = gm.resourcePool.getNextObject("dead");
			fx.placeIn(gm.bf.effectFolder, targetChessman.transform.localPosition);
			Object.Destroy(targetChessman.gameObject);

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Moves a piece from the summoner's spot to the point, using hand-play timing for the Hero
	/// camp. The summoner is hidden and taken out of battle meanwhile, and it is restored only if
	/// the placement fails.
	/// </summary>
	public IEnumerator startRushFlow(Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.5f);

		var targetChessman = getTargetChessman(summoner, chessmanData, false);

		summoner.hiddenLayout();
		summoner.inBattle = false;

		targetChessman.transform.parent = gm.bf.unitFolder;
		targetChessman.handLayout();
		targetChessman.movingDepth();

		// This is read after reparenting, so it is in unitFolder space, the same space the tween
		// back uses on failure.
		var oldPosition = targetChessman.transform.localPosition;
		var targetPosition = gm.bf.pointToLocalPosition( point );

		var duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(targetChessman.gameObject.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, targetPosition );
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		var tweenSca = TweenScale.Begin(targetChessman.gameObject, duration, Vector3.one * 1.5f );
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		var tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		tSet.onFinished += () => {
			var fx = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			fx.placeIn(gm.bf.effectFolder, targetPosition);
		};
		yield return new WaitForSeconds(duration);

		if( gm.bf.unitController.tryAddUnit(targetChessman, point) ) {
			targetChessman.didEnterBattlefield();

			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);

			var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;

			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
		} else {

			yield return StartCoroutine(gm.uiController.shakePosition(targetChessman.gameObject, 0.5f));

			// On failure the return trip takes half the flight time, plus 0.05 seconds before
			// cleanup; for example, 0.8 seconds out gives 0.4 seconds back.
			duration *= 0.5f;

			DCTweenPosition.Begin( targetChessman.gameObject, duration, oldPosition);
			DCTweenScale.Begin( targetChessman.gameObject, duration, Vector3.one);

			yield return new WaitForSeconds(duration + 0.05f);

			summoner.inBattle = true;
			summoner.disabledLayout();

			Object.Destroy(targetChessman.gameObject);
		}
	}

	/// <summary>
	/// Sends a new piece from a unit already on the board. The piece starts at the summoner's board
	/// position and slides to the point at a fixed speed, while the summoner is drawn at attacking
	/// depth until the slide ends or the summon is vetoed.
	/// </summary>
	public IEnumerator startSummonRetinueFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.3f);

		var targetChessman = getTargetChessman(summoner, chessmanData, false);

		summoner.attackingDepth();
		targetChessman.movingDepth();

		targetChessman.transform.parent = gm.bf.unitFolder;
		yield return new WaitForSeconds(0.3f);

		var fromPosition = gm.bf.pointToLocalPosition(summoner.point);
		var toPosition = gm.bf.pointToLocalPosition(point);

		var speed = 720f;
		// Duration is distance over 720 units per second; for example, a 360-unit gap takes 0.5
		// seconds.
		var duration = Vector3.Distance(fromPosition, toPosition) / speed;

		targetChessman.transform.localPosition = fromPosition;
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, toPosition);
		var tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		tSet.onFinished += () => {
			tweenPos.onFinished.Clear();
			summoner.resetDepth();
		};

		var waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);

		var willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		willEnterData["tweenSet"] = tSet;

		// Uses startImmediateEvent where the hand summon uses startEvent; the veto and the 30/70
		// timing match startSummonFlow.
		yield return StartCoroutine(gm.eventCenter.startImmediateEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		if( (bool)willEnterData["canSummonUnit"] ) {

			yield return new WaitForSeconds(duration - waitTime);

			gm.bf.unitController.tryAddUnit(targetChessman, point);

			targetChessman.didEnterBattlefield();

			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);

			var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;

			gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData);
		} else {
			summoner.resetDepth();
		}

		yield return null;
	}

	/// <summary>
	/// Creates a piece for the player's camp directly, with no summoner. It registers and announces
	/// the piece, then shows it at the point with an effect (default "drop") and the "chessman
	/// appear" animation.
	/// </summary>
	public IEnumerator startSummonDescendantFlow(DCPlayer player, ChessmanData chessmanData, Vector3 point, string effect = "drop") {
		yield return new WaitForSeconds(0.5f);

		var targetPosition = gm.bf.pointToLocalPosition( point );

		Chessman targetChessman = ChessmanFactory.instance.createChessman(chessmanData, gm.bf.unitFolder, new Vector3(10000, 10000), player.camp);
		NGUITools.SetActiveSelf(targetChessman.gameObject, true);
		targetChessman.handLayout();
		targetChessman.attackingDepth();

		gm.bf.unitController.tryAddUnit(targetChessman, point);

		targetChessman.didEnterBattlefield();

		yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);

		var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
		didEnterData["chessman"] = targetChessman;
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData);

		targetChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);

		var fx = gm.resourcePool.getNextObject(effect);
		fx.placeIn(gm.bf.effectFolder, targetPosition);

		yield return StartCoroutine(targetChessman.playSpriteFolderAnimation("chessman appear", true));
	}

	/// <summary>
	/// Returns the piece to animate. That is the summoner itself when chessmanData is null;
	/// otherwise it is a new chessman built in the summoner's parent and local position, with the
	/// summoner's camp and the summoner passed to the factory.
	/// </summary>
	Chessman getTargetChessman(Chessman summoner, ChessmanData chessmanData, bool removeSummonerIfNew) {
		if( chessmanData == null ) {
			return summoner;
		}
		var newChessman = ChessmanFactory.instance.createChessman(chessmanData, summoner.gameObject.transform.parent, summoner.gameObject.transform.localPosition, summoner.camp, summoner);
		NGUITools.SetActiveSelf(newChessman.gameObject, true);
		newChessman.handLayout();

		// Only the hand summon asks for this. The summoner then goes under its camp's graveyard
		// stack, at unit scale and zero offset, and is hidden.
		if( removeSummonerIfNew) {
			Transform t;
			if(summoner.camp == DCPlayer.Camp.Hero) {
				t = gm.heroGraveyardStack.transform;
			} else {
				t = gm.dungeonGraveyardStack.transform;
			}
			summoner.transform.parent = t;
			summoner.transform.localScale = Vector3.one;
			summoner.transform.localPosition = Vector3.zero;
			summoner.hiddenLayout();
		}
		return newChessman;
	}

	/// <summary>
	/// Plays an item. It reports the item to the player, moves it under its camp's graveyard stack,
	/// waits for the DidActivateItem event coroutine, then releases the UI and hides the item.
	/// </summary>
	public IEnumerator startItemFlow(DCPlayer player, Chessman item) {
		player.didPlayChessman(item);

		Transform targetTransform;
		if(player.camp == DCPlayer.Camp.Dungeon) {
			targetTransform = gm.dungeonGraveyardStack.transform;
		} else {
			targetTransform = gm.heroGraveyardStack.transform;
		}

		item.transform.parent = targetTransform;
		item.transform.localPosition = Vector3.one;

		var eventData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidActivateItem);
		eventData["item"] = item;
		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidActivateItem, item, eventData));

		gm.releaseUI();

		NGUITools.SetActiveSelf(item.gameObject, false);
	}
}
