/*
 * Each time another chessman of the same camp enters the battlefield, and both it and this
 * chessman have nonzero hp, this chessman first damages itself and then gives the newcomer an
 * ExtraHp condition. The two amounts come from the "damage" and "additionMaxHp" entries of the
 * component data, with defaults of 1 and 2. takeDamage runs to completion before addHp starts, so
 * the self-damage resolves first and the hp gift follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Consecration : ChessmanComponent, IDidEnterBattlefield {
    /// <summary>
    /// Raise to the newcomer's max hp. It is forwarded to the ExtraHp condition as a string.
    /// </summary>
    private float additionMaxHp = 2f;
    private float damage = 1f;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
        // Each key is optional. A value that float.Parse cannot read throws here, while the
        // component is being added.
        if (this._componentData.param != null) {
            if (this._componentData.param.ContainsKey("damage")) {
                this.damage = float.Parse(this._componentData.param["damage"]);
            }
            if (this._componentData.param.ContainsKey("additionMaxHp")) {
                this.additionMaxHp = float.Parse(this._componentData.param["additionMaxHp"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_consecration_title")
            .Replace("{num}", this.additionMaxHp.ToString());
    }

    public override string getBattleDescription()
    {
        // With the defaults, {num} becomes "2" (the hp bonus) and {self} becomes "1" (the
        // self-damage).
        return DCLocalization.instance.Get("battleinfo_consecration_desc")
            .Replace("{num}", this.additionMaxHp.ToString())
            .Replace("{self}", this.damage.ToString());
    }

    public override string getAddonIconName()
    {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        Chessman c = e.sender as Chessman;
        // c is dereferenced without a null check, so the sender must be a Chessman. Excluding c ==
        // _chessman stops this chessman's own entry from triggering the effect.
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield &&
            c.camp == this._chessman.camp &&
            c != this._chessman &&
            this._chessman.hp != 0 &&
            c.hp != 0)
        {
            yield return base.StartCoroutine(this.takeDamage());
            yield return base.StartCoroutine(this.addHp(c));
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

    private IEnumerator takeDamage()
    {
        var gm = GamePlayManager.instance;
        // This chessman is both the source and the target of the damage data. Only "power" is
        // overridden, to the configured self-damage.
        var damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, this._chessman);
        damageData["power"] = this.damage;

        var fx = gm.resourcePool.getNextObject("broken heart");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(this._chessman.point));
        yield return new WaitForSeconds(0.5f);
        // The self-damage starts only after the broken-heart effect has shown for 0.5 s.
        yield return base.StartCoroutine(this._chessman.takeDamage(this._chessman, damageData));
    }

    private IEnumerator addHp(Chessman target)
    {
        var gm = GamePlayManager.instance;
        var fx = gm.resourcePool.getNextObject("pickup heart");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new WaitForSeconds(0.75f);

        // A new ConditionData is built on every trigger, and this chessman is passed as the
        // condition's source.
        var extraHpData = new ConditionData();
        extraHpData.name = "ExtraHp";
        extraHpData.param = new Dictionary<string, string>();
        extraHpData.param.Add("additionMaxHp", this.additionMaxHp.ToString());
        target.cm.addCondition(extraHpData, this._chessman);
    }
}
