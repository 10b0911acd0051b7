/*
 * At battle start, a living holder standing on a "tide" enchantment stuns nearby living enemies,
 * up to amount of them, chosen at random when more are near. shouldExecuteEvent checks the
 * holder's hp and the enchantment; onReceiveEvent filters the targets, plays the attack animation
 * and fires one ice ball per target in turn through shotOne.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterCannon : ChessmanComponent, IBattleStart
{
    /// <summary>
    /// The target cap, 2 unless overridden by param; it also fills {num} in the title and
    /// description.
    /// </summary>
    private int amount = 2;

	protected override void initParam(Dictionary<string, string> param)
	{
		if (null == param)
		{	return;   }

		if (param.ContainsKey("amount"))
		{	    amount = int.Parse(param["amount"]);    }
	}

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_water_cannon_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        var localization = DCLocalization.instance;
        var tideName = localization.Get("enchantment_name_tide");
		return localization.Get("battleinfo_water_cannon_desc").Replace("{num}", amount.ToString()).Replace("{tide}", tideName);
    }

	protected override void _activate()
	{
		var gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.BattleStart, this);
	}
	
	protected override void _deactivate()
    {   
		var gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.BattleStart, this);
	}

	public override bool shouldExecuteEvent(GPEvent e)
	{
		if (_chessman.hp <= 0)
		{	return false;		}
		var gm = GamePlayManager.instance;
		Enchantment holdEnchantment = gm.bf.enchantmentController.getEnchantment(_chessman.point);
		if (null == holdEnchantment)
		{	return false;		}
		return (holdEnchantment.getData().id == "tide");
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		var gm = GamePlayManager.instance;
		var chessman = _chessman;
		var targets = gm.bf.unitController.getNearEnemies(chessman.camp, chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (null == targets)
		{	yield break;	}
		// Dead units are dropped first so random trimming picks only among living ones; for
		// example, 5 living enemies with amount 2 means three are removed at random.
		for (var i = targets.Count - 1; i >= 0; --i)
		{
			if (targets[i].hp <= 0)
			{	targets.RemoveAt(i);	}
		}
		while (targets.Count > amount)
		{	targets.RemoveAt(Random.Range(0, targets.Count));	}

		// No animation plays when no target remains.
		if (targets.Count == 0)
		{   yield break;    }

        chessman.attackingDepth();
        yield return StartCoroutine(chessman.playSpriteFolderAnimation(chessman.attackAnimationName(Vector3.zero), false));
		var fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, chessman.transform.localPosition);
		yield return new WaitForSeconds(0.2f);

		for (var i = 0; i < targets.Count; ++i)
		{	yield return StartCoroutine(shotOne(gm, chessman, targets[i]));		}

		// The light effect lasts through all the shots and is stopped afterwards; the 0.21s wait
		// outlasts the 0.2s sprite revert.
		fx.GetComponent<ParticleSystem>().Stop();
        chessman.revertSpriteFolder(0.2f, chessman.resetDepth);
		yield return new WaitForSeconds(0.21f);
	}

	private IEnumerator shotOne(GamePlayManager gm, Chessman chessman, Chessman target)
	{
		var fromPosition = gm.bf.pointToLocalPosition(chessman.point, 0);
		var toPosition = gm.bf.pointToLocalPosition(target.point, 0);
		// Travel time scales with distance at 960 local units per second, so 480 units takes 0.5s.
		var speed = 960f;
		var duration = Vector3.Distance(fromPosition, toPosition) / speed;
		var bullet = gm.resourcePool.getNextObject("ice ball");
		bullet.placeIn(gm.bf.effectFolder, fromPosition);
		DCTweenPosition.Begin(bullet, duration, toPosition);
		yield return new WaitForSeconds(duration);
		bullet.GetComponent<ParticleSystem>().Stop();

        var fx = gm.resourcePool.getNextObject("hit ice");
        fx.placeIn(gm.bf.effectFolder, toPosition);
		
        // The stun is applied on arrival with the caster as source, followed by 0.3s before the
        // next shot.
        var stunnedData = new ConditionData();
        stunnedData.name = "Stunned";
        target.cm.addCondition(stunnedData, chessman);
		yield return new WaitForSeconds(0.3f);
	}
}
