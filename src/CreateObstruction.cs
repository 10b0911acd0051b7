/*
 * When its own chessman enters the battlefield with hp above zero, this component places
 * "obstruction" enchantments of its camp on every valid point that the enchantment controller
 * returns for the configured row or column range. The points are filled in order of distance from
 * the chessman, nearest first. The sender and hp check lives in shouldExecuteEvent; onReceiveEvent
 * itself does not repeat it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CreateObstruction : ChessmanComponent, IDidEnterBattlefield {
    /// <summary>
    /// Set only from the "range" parameter; otherwise it keeps the enum's default value. Only Row
    /// and Column have descriptions.
    /// </summary>
    private Battlefield.SpecialAddonRange range;

    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null && param.ContainsKey("range"))
        {
            // Parsing ignores case and throws on a name that is not in SpecialAddonRange.
            this.range = (Battlefield.SpecialAddonRange)System.Enum.Parse(typeof(Battlefield.SpecialAddonRange), param["range"], true);
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_create_obstruction_title");
    }

    public override string getBattleDescription()
    {
        var l = DCLocalization.instance;
        var name = l.Get("enchantment_name_obstruction");
        switch (this.range)
        {
            case Battlefield.SpecialAddonRange.Row:
                return l.Get("battleinfo_create_obstruction_row_desc").Replace("{obstruction}", name);
            case Battlefield.SpecialAddonRange.Column:
                return l.Get("battleinfo_create_obstruction_column_desc").Replace("{obstruction}", name);
        }
        // Any range other than Row or Column logs a warning and yields a null description.
        Debug.LogWarning("CreateObstruction doesn't support range : " + this.range);
        return null;
    }

    protected override void _activate()
    {
        var api = GamePlayManager.instance;
        api.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        var api = GamePlayManager.instance;
        api.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        return c == this._chessman && this._chessman.hp > 0;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var gm = GamePlayManager.instance;
        var rl = ResourceLoader.instance;

        var chessman = this._chessman;
        var data = rl.getEnchantmentData("obstruction");
        var validPoints = gm.bf.enchantmentController.getValidPointBySpecialRange(chessman.point, data, this.range);
        if (validPoints == null || validPoints.Count == 0)
        {
            yield break;
        }

	    // Sorts ascending by distance from the chessman, which the staggered placement below
	    // depends on.
	    validPoints.Sort((Vector3 x, Vector3 y) => {
		    return Vector3.Distance(chessman.point, x).CompareTo(Vector3.Distance(chessman.point, y));
	    });

        var delay = new WaitForSeconds(0.3f);
        // minDistance starts at -1, so the first point always gets a 0.3 s pause. After that, each
        // strictly larger distance adds another pause, so points at equal distance appear
        // together. For distances 1, 1, 2 the sequence is: pause, place two, pause, place one.
        var minDistance = -1f;
        for (int i = 0; i < validPoints.Count; ++i) {
	        var d = Vector3.Distance(chessman.point, validPoints[i]);
	        if (d > minDistance) {
		        minDistance = d;
		        yield return delay;
	        }
            var localPosition = gm.bf.pointToLocalPosition(validPoints[i]);
            var fx = gm.resourcePool.getNextObject("hit misc c");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(validPoints[i]));
            var enchantment = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, localPosition, chessman.camp);
            gm.bf.enchantmentController.placeOn(enchantment, validPoints[i]);
            // show runs on the GamePlayManager and is not awaited, so the enchantments animate
            // while later points are still being placed.
            gm.StartCoroutine(enchantment.show());
        }
        // A final 0.7 s wait lets the last shows play before the event handling returns.
        yield return new WaitForSeconds(0.7f);
    }
}
