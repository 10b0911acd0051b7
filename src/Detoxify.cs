/*
 * When its own chessman enters the battlefield with hp above zero and has a combat component with
 * a non-empty action area, this component finds the units of its camp that the unit controller
 * reports in its combat area. It removes their ChronicPoison and AcutePoison conditions. A smiley
 * effect plays on itself first, then a flash on each ally, and the poisons are removed after both
 * have shown. shouldExecuteEvent and onReceiveEvent each check the sender and hp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Detoxify : ChessmanComponent, IDidEnterBattlefield {
    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_detoxify_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_detoxify_desc");
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        var c = (e.sender as Chessman);
        if (c != null && c == this._chessman && c.hp > 0)
        {
            return true;
        }
        return false;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == this._chessman && this._chessman.hp > 0)
        {
            yield return base.StartCoroutine(this.detoxifyTarget());
        }
        yield return null;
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
    
    private IEnumerator detoxifyTarget()
    {
        var gm = GamePlayManager.instance;
        
        var combatList = this._chessman.getComponents<IUnitCombat>();
        if (combatList == null || combatList.Count == 0) {
            yield break;
        }
        // This area serves only as a gate. The ally list comes from getUnitsInCombatArea, which
        // takes the chessman rather than this area.
        var combatArea = combatList[0].getActionArea(this._chessman.point);
        if (combatArea == null || combatArea.Count == 0) {
            yield break;
        }
        var allies = gm.bf.unitController.getUnitsInCombatArea(this._chessman, this._chessman.camp, 
            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allies == null || allies.Count == 0) {
            yield break;
        }

        var targetFx = gm.resourcePool.getNextObject("pickup smiley");
        targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
        yield return new WaitForSeconds(0.7f);
        
        // One flash per ally, requested in one call and indexed in step with the allies list.
        var fxList = gm.resourcePool.getNextObject("flash", allies.Count);
        for (int i = 0; i < allies.Count; ++i)
        {
            fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(allies[i].point));
        }
        yield return new WaitForSeconds(0.5f);
        
        for (int i = 0; i < allies.Count; ++i)
        {
            // Of the IPoison conditions, only those that are ChronicPoison or AcutePoison are
            // removed; any other IPoison implementation stays.
            var poisonList = allies[i].cm.getConditions<IPoison>();
            if (poisonList != null && poisonList.Count > 0)
            {
                for (int j = 0; j < poisonList.Count; ++j)
                {
                    var chronicPoison = poisonList[j] as ChronicPoison;
                    if (chronicPoison != null)
                    {
                        // Both poison kinds are removed under the Poison category, with the
                        // condition instance identifying which one.
                        allies[i].cm.removeCondition(Condition.Category.Poison, chronicPoison);
                    }
                    var acutePoison = poisonList[j] as AcutePoison;
                    if (acutePoison != null)
                    {
                        allies[i].cm.removeCondition(Condition.Category.Poison, acutePoison);
                    }
                }
            }
        }
        // A closing 0.5 s wait after the removals, before the event handling returns.
        yield return new WaitForSeconds(0.5f);
    }
}
