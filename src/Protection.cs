/*
 * At battle start this unit picks one random adjacent ally and flies a defense icon from itself to
 * that ally. It then gives the ally a DefenseOneTurn condition with reduceAmount. getTarget and
 * actionFlow are protected and keep target choice apart from the animation and condition step.
 * onReceiveEvent runs them in that order and does nothing when getTarget returns null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 味方守護
// 召喚戦闘開始時、隣接する味方ユニットをランダムで一体選択し、このターンの間受けるダメージを軽減する

public class Protection : ChessmanComponent, IBattleStart
{
	/// <summary>
	/// Amount passed to DefenseOneTurn. It is read from the "reduceAmount" parameter in
	/// onAddToChessman after the base call.
	/// </summary>
	protected float reduceAmount = 1.0f;

	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_protection_title").Replace("{num}", reduceAmount.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_protection_desc").Replace("{num}", reduceAmount.ToString());
	}

	public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAddToChessman(chessman, data, sender);
		if(_componentData.param != null && _componentData.param.ContainsKey("reduceAmount"))
		{
			reduceAmount = float.Parse(_componentData.param["reduceAmount"]);
		}
	}

	public override bool shouldExecuteEvent(GPEvent e)
	{
		return _chessman.hp > 0;
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman target = getTarget();
		if(target != null)
		{
			yield return StartCoroutine(actionFlow(target));
		}
		yield return null;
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

	protected Chessman getTarget()
	{
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// A null or empty list of adjacent allies yields null, and the event ends without
		// animation.
		if(nearAllyList == null || nearAllyList.Count == 0)
		{
			return null;
		}
		return nearAllyList[Random.Range(0, nearAllyList.Count)];
	}

	protected IEnumerator actionFlow(Chessman target)
	{
		GamePlayManager gm = GamePlayManager.instance;
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.2f);
		// A temporary object carrying the icon sprite flies to the target and is destroyed once
		// the flight ends.
		GameObject flying = new GameObject();
		Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
		// The destination is the target's cell position shifted by 32 local units on each axis.
		Vector3 toPos = gm.bf.pointToLocalPosition(target.point) + new Vector3(32f, 32f);
		// Flight time comes from the hand-play duration for this distance, always computed with
		// the Hero camp, then cut to 70 percent.
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
		flying.transform.parent = gm.bf.effectFolder;
		flying.transform.localScale = Vector3.one;
		flying.transform.localPosition = fromPos;
		UISprite tauntSprite = flying.AddComponent<UISprite>();
		tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
		tauntSprite.spriteName = "state defense one turn";
		tauntSprite.depth = 54;
		tauntSprite.MakePixelPerfect();
		DCTweenPosition.Begin(flying, duration, toPos);
		TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		yield return new WaitForSeconds(duration);
		Destroy(flying);

		ConditionData defenseData = new ConditionData();
		defenseData.name = "DefenseOneTurn";
		defenseData.param = new Dictionary<string, string>();
		defenseData.param["reduceAmount"] = reduceAmount.ToString();
		target.cm.addCondition(defenseData, _chessman);
		fx.GetComponent<UnityEngine.ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
		// Slightly longer than the 0.2-second revert, so the sprite is restored before the event
		// ends.
		yield return new WaitForSeconds(0.21f);
	}
}
