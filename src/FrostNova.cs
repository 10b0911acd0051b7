/*
 * When its own chessman enters the battlefield with hp above zero, this component gives every
 * chessman of the opposing camp a LastAttack condition. An enemy that already carries an addon
 * whose type name is exactly "LastAttack" gets a Stunned condition instead. Before applying these,
 * it hides a batch of crystal effects, shakes a crystal on itself, shuffles the enemies and drops
 * a crystal on each with a random 0 to 0.3 s stagger. makeEnemiesTardy and performWhenAlreadyTardy
 * are virtual, so subclasses can replace the whole effect or just the repeat case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrostNova : ChessmanComponent, IDidEnterBattlefield {
    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_frost_nova_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_frost_nova_desc");
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == this._chessman && this._chessman.hp > 0)
        {
            yield return base.StartCoroutine(this.makeEnemiesTardy());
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

    protected virtual IEnumerator makeEnemiesTardy()
    {
        var gm = GamePlayManager.instance;
        // Enemies are everyone in the camp that this chessman's player lists as againstCamp.
        var enemyList = gm.bf.unitController.getChessmanList(gm.getPlayer(this._chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (enemyList != null && enemyList.Count > 0)
        {
            // A single ConditionData instance is passed to every enemy that receives LastAttack.
            var lastAttack = new ConditionData();
            lastAttack.name = "LastAttack";

            // Requests enemyList.Count crystal objects in one call and hides them before the
            // animation begins.
            this.prepareFxObjects(gm, enemyList.Count);
            yield return base.StartCoroutine(this.preAnimation(gm));

            Chessman tmp = null;
            // Each index swaps with a random index anywhere in the list. This only changes the
            // order in which crystals land; the same set of enemies is affected.
            for (int i = 0; i < enemyList.Count; ++i)
            {
                tmp = enemyList[i];
                int r = Random.Range(0, enemyList.Count);
                enemyList[i] = enemyList[r];
                enemyList[r] = tmp;
            }

            yield return new WaitForSeconds(0.3f);
            GameObject fx = null;
            for (int i = 0; i < enemyList.Count; ++i)
            {
                fx = gm.resourcePool.getNextObject("crystal01");
                fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(enemyList[i].point));
                yield return new WaitForSeconds(Random.Range(0, 0.3f));
            }
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < enemyList.Count; ++i)
            {
                // The check runs after the animation, so it sees each enemy's addons as they are
                // at that point. The Stunned coroutines are awaited one by one.
                if (this.hasTardy(enemyList[i]))
                {
                    yield return base.StartCoroutine(this.performWhenAlreadyTardy(enemyList[i]));
                }
                else
                {
                    enemyList[i].cm.addCondition(lastAttack, this._chessman);
                }
            }
        }
        yield return null;
    }

    protected virtual IEnumerator performWhenAlreadyTardy(Chessman c)
    {
        var stunned = new ConditionData();
        stunned.name = "Stunned";
        c.cm.addCondition(stunned, this._chessman);
        yield return null;
    }


    /// <summary>
    /// Plays a crystal on this chessman and waits for its 0.5 s shake to finish.
    /// </summary>
    protected IEnumerator preAnimation(GamePlayManager gm)
    {
        GameObject fx = gm.resourcePool.getNextObject("crystal01");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
        yield return base.StartCoroutine(gm.uiController.shakePosition(fx, 0.5f));
    }


    protected void prepareFxObjects(GamePlayManager gm, int count)
    {
        var list = gm.resourcePool.getNextObject("crystal01", count);
        for (int i = 0; i < list.Count; ++i)
        {
            NGUITools.SetActiveSelf(list[i], false);
        }
    }

    /// <summary>
    /// Compares the runtime type name as a string. A subclass of LastAttack, or a LastAttack type
    /// declared inside a namespace, would not match. A null addon list counts as not tardy.
    /// </summary>
    private bool hasTardy(Chessman c)
    {
        var addonList = c.getAllAddons();
        if (addonList == null)
        {
            return false;
        }
        for (int i = 0; i < addonList.Count; ++i)
        {
            var type = addonList[i].GetType().ToString();
            if (type == "LastAttack")
            {
                return true;
            }
        }
        return false;
    }
}
