/*
 * When its own chessman enters the battlefield with hp above zero, this component collects every
 * other chessman with hp above zero, regardless of camp. It shakes the screen, drops a meteor
 * effect, shakes the screen again, and then deals "power" damage, which defaults to 2, to each
 * collected chessman. All but the last damage coroutine run unawaited, so the hits overlap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlameHell : ChessmanComponent, IDidEnterBattlefield
{
    private float power = 2f;
    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_flame_hell_title")
            .Replace("{num}", this.power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_flame_hell_desc")
            .Replace("{num}", this.power.ToString());
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
        if (this._componentData.param != null && this._componentData.param.ContainsKey("power"))
        {
            this.power = float.Parse(this._componentData.param["power"]);
        }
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

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        // No event-type check is made here; registration is limited to DidEnterBattlefield.
        if (c == this._chessman && this._chessman.hp > 0)
        {
            GamePlayManager gm = GamePlayManager.instance;
            yield return base.StartCoroutine(this.performDamage(gm));
        }
        yield return null;
    }

    private IEnumerator performDamage(GamePlayManager gm)
    {
        // The target list is taken before the 0.7 s and 4 s shakes, so it reflects the board at
        // the moment of entry.
        var targets = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        targets.Remove(this._chessman);
        // Iterating backwards keeps RemoveAt from skipping the entry that shifts into the removed
        // slot.
        for (int i = targets.Count - 1; i >= 0; --i)
        {
            if (targets[i].hp <= 0f)
            {
                targets.RemoveAt(i);
            }
        }
        yield return base.StartCoroutine(gm.uiController.shakeScreen(0.7f));
        var meteor = gm.resourcePool.getNextObject("meteor02");
        meteor.transform.parent = gm.bf.effectFolder;
        meteor.transform.localScale = Vector3.one;
        // The meteor is positioned at the world origin directly rather than through placeIn.
        meteor.transform.position = Vector3.zero;

        yield return base.StartCoroutine(gm.uiController.shakeScreen(4f));

        if (targets.Count > 0)
        {
            int lastIndex = targets.Count - 1;
            Hashtable damageData = null;

            // With three targets, indices 0 and 1 are started without waiting and only index 2 is
            // awaited. The method can therefore finish while the earlier hits are still resolving.
            for (int i = 0; i < targets.Count - 1; ++i)
            {
                damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, targets[i]);
                damageData["power"] = this.power;
                // The attacker argument is null; this chessman appears only as the source in the
                // damage data.
                base.StartCoroutine(targets[i].takeDamage(null, damageData));
            }
            damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, targets[lastIndex]);
            damageData["power"] = this.power;
            yield return base.StartCoroutine(targets[lastIndex].takeDamage(null, damageData));
        }
        yield return null;
    }
}
