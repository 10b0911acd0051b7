/*
 * When its own chessman enters the battlefield with hp above zero, this component finds the
 * enemies inside the action area of the chessman's first IUnitCombat component. It plays a flash
 * on each of them and then strips their components and conditions. _activate registers it with the
 * event center and _deactivate unregisters it, so events reach it only between those two calls.
 * onReceiveEvent waits on cleanUpTarget, so the event handling lasts through both half-second
 * pauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CleanUp : ChessmanComponent, IDidEnterBattlefield {
    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_clean_up_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_clean_up_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        // Events sent by other chessmen, and arrival with hp at or below zero, fall through to the
        // final single-frame yield with no effect.
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == this._chessman && this._chessman.hp > 0)
        {
            yield return base.StartCoroutine(this.cleanUpTarget());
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

    private IEnumerator cleanUpTarget()
    {
        var gm = GamePlayManager.instance;

        // Only the first combat component's area is used. With no combat component or an empty
        // area, the coroutine ends with no visual effect.
        var combatList = this._chessman.getComponents<IUnitCombat>();
        if (combatList == null || combatList.Count == 0)
        {
            yield break;
        }
        var combatArea = combatList[0].getActionArea(this._chessman.point);
        if (combatArea == null || combatArea.Count == 0)
        {
            yield break;
        }

        var enemies = new List<Chessman>();
        Chessman target = null;
        for (int i = 0; i < combatArea.Count; ++i)
        {
            // Points where the filtered lookup fails are skipped, and chessmen that are not
            // enemies are ignored, so allies are never cleared.
            if (gm.bf.unitController.tryGetChessman(combatArea[i], out target,
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
            {
                if (this._chessman.isEnemy(target))
                {
                    enemies.Add(target);
                }
            }
        }
        if (enemies.Count == 0)
        {
            yield break;
        }

        // All flashes are requested in one call and indexed in step with the enemies list, one per
        // enemy.
        var fxList = gm.resourcePool.getNextObject("flash", enemies.Count);
        for (int i = 0; i < enemies.Count; ++i)
        {
            fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemies[i].point));
        }
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < enemies.Count; ++i)
        {
            // Clearing waits 0.5 s after the flashes are placed, so the effect is visible before
            // the enemies lose their addons.
            enemies[i].clearComponents();
            enemies[i].cm.clearConditions();
        }
        yield return new WaitForSeconds(0.5f);
    }
}
