/*
 * At battle start, a living holder spreads an enchantment, "tide" by default, over valid points
 * around itself and under units carrying a tag, "tag_sea" by default. The points are handled
 * nearest first. Each point gets a hit effect and a new enchantment owned by the holder's camp.
 * The "tag" and "enchantment" params override the defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterFlooding : ChessmanComponent, IBattleStart
{
    private string targetTag = "tag_sea";
    private string targetEnchantment = "tide";

	protected override void initParam(Dictionary<string, string> param)
	{
		if (null == param)
		{	return;	}

		if (param.ContainsKey("tag"))
		{	    targetTag = param["tag"];	}
		if (param.ContainsKey("enchantment"))
		{	    targetEnchantment = param["enchantment"];	}
	}

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_water_flooding_title");
    }

    public override string getBattleDescription()
    {
        var localization = DCLocalization.instance;
        // The tag's localized name is wrapped in the "tag_format" template with string.Format, so
        // that template takes the name as {0}.
        var tag = string.Format(localization.Get("tag_format"), localization.Get(targetTag));
        
        var enchantmentData = ResourceLoader.instance.getEnchantmentData(targetEnchantment);
        var enchantmentName = localization.Get(enchantmentData.name);

		return localization.Get("battleinfo_water_flooding_desc").Replace("{tag}", tag).Replace("{enchantment}", enchantmentName);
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
		return (_chessman.hp > 0);
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		var gm = GamePlayManager.instance;
		var rl = ResourceLoader.instance;
		var data = rl.getEnchantmentData(targetEnchantment);
		
		var chessman = _chessman;
		var validPoints = gm.bf.enchantmentController.getValidPointAround(chessman.point, data, false);
		if (null == validPoints)
		{	validPoints = new List<Vector3>();	}

		var units = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        var tagPoints = new List<Vector3>();
        if (null != units)
        {
            for (var i = units.Count - 1; i >= 0; --i)
            {
                // A tagged unit's point counts only where the enchantment controller allows
                // placing this enchantment.
                if (units[i].hasTag(targetTag) && gm.bf.enchantmentController.canPlaceOn(data, units[i].point))
                {   tagPoints.Add(units[i].point);   }
            }
            validPoints.AddRange(tagPoints);
        }

		if (validPoints.Count == 0)
		{	yield break;	}

        // Sorting by distance from the holder makes the placement spread outward.
        validPoints.Sort(delegate(Vector3 x, Vector3 y)
        {
            return Vector3.Distance(chessman.point, x).CompareTo(Vector3.Distance(chessman.point, y));
        });

		var delay = new WaitForSeconds(0.2f);
        // A delay is yielded each time the distance grows, so points at equal distance appear
        // together; for distances 1, 1 and 1.41 there is a pause before the first point, none
        // before the second and one before the third. Starting at -1 ensures the first point
        // pauses.
        var minDistance = -1f;

		for (var i = 0; i < validPoints.Count; ++i)
		{
            var d = Vector3.Distance(chessman.point, validPoints[i]);
            if (d > minDistance)
            {
                minDistance = d;
                yield return delay;
            }

			var localPosition = gm.bf.pointToLocalPosition(validPoints[i], 0);
			var fx = gm.resourcePool.getNextObject("hit misc c");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(validPoints[i], 0));
			var enchantment = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, localPosition, chessman.camp);
			gm.bf.enchantmentController.placeOn(enchantment, validPoints[i]);
			// show runs on gm without being awaited, so placements animate in parallel; the final
			// 0.7s wait is the only pause after the last placement.
			gm.StartCoroutine(enchantment.show());
		}
		yield return new WaitForSeconds(0.7f);
	}
}
