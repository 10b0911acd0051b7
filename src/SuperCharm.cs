/*
 * At battle start, a living holder charms one random living, non-elite enemy that remains in the
 * ImmuneLeaderSkill-filtered list. A heart effect and a resonance effect play before a "Charmed"
 * component is added to that enemy. The component registers for BattleStart on activation and
 * unregisters on deactivation. The "eternal" param makes it undispellable and switches its title
 * and description text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuperCharm : ChessmanComponent, IBattleStart
{
    /// <summary>
    /// False unless the "eternal" param sets it.
    /// </summary>
    private bool eternal = false;

    public override bool canBeDispelled()
    {   return !eternal;     }

    public override string getAddonIconName()
    {   return null;    }

    public override Type getComponentType()
    {
        return Type.BattleStart;
    }

    public override string getBattleTitle()
    {
        if (eternal)
        {   return DCLocalization.instance.Get("battleinfo_super_charm_eternal_title");    }
        else
        {   return DCLocalization.instance.Get("battleinfo_super_charm_title");    }
    }

    public override string getBattleDescription()
    {
        var localization = DCLocalization.instance;
        if (eternal)
        {
            return localization.Get("battleinfo_super_charm_desc") + localization.Get("battleinfo_no_dispel");
        }
        else
        {
            return localization.Get("battleinfo_super_charm_desc");
        }
    }

    protected override void initParam(Dictionary<string, string> param)
    {
        if (null == param)
        {   return;     }

        if (param.ContainsKey("eternal"))
        {   eternal = bool.Parse(param["eternal"]);     }
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        // A dead holder skips the charm but still yields once.
        if (_chessman.hp > 0)
        {
            var target = getTarget();
            if (null != target)
            {
                var gm = GamePlayManager.instance;
                // The heart appears on the holder, the resonance appears on the target 0.75s
                // later, and the component is added after another 0.5s.
                var heart = gm.resourcePool.getNextObject("pickup heart");
                heart.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, 0));
                yield return new WaitForSeconds(0.75f);

                var fx = gm.resourcePool.getNextObject("skull resonance");
                fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0));
                yield return new WaitForSeconds(0.5f);

                // The added component has type BattleEnd and this chessman as its source.
                var data = new ChessmanComponentData();
                data.type = Type.BattleEnd;
                data.name = "Charmed";
                target.addComponent(data, _chessman);
                gm.bf.unitController.postUnitPositionChange();
            }
        }
        yield return null;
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

    private Chessman getTarget()
    {
        var gm = GamePlayManager.instance;
        var unitController = gm.bf.unitController;
        // Candidates come from the camp opposing this chessman's player.
        var list = unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (null == list)
        {   return null;    }
        // The loop runs backwards so RemoveAt does not skip elements; the integer Random.Range
        // excludes its maximum, so with 3 candidates left the index is 0 to 2.
        for (var i = list.Count - 1; i >= 0; --i)
        {
            var target = list[i];
            if (target.hp <= 0 || target.cm.isElite())
            {   list.RemoveAt(i);   }
        }
        if (list.Count > 0)
        {   return list[Random.Range(0, list.Count)];   }
        return null;
    }
}
