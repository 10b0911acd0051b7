/*
 * When its own chessman enters the battlefield, this component picks a random other chessman with
 * hp above zero, of any camp. It orbits a fireball around itself, throws it at that target and
 * deals "power" damage, which defaults to 1. If no other living chessman exists and its own hp is
 * above zero, the same orbit ends in an explosion on itself and it damages itself instead.
 * rotateFlame drives the orbit in both paths, and explosionAnimation only places the blast effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DanceFlame : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Damage dealt by the fireball. It can be overridden by the "power" parameter and is also
    /// shown as {num} in the title and description.
    /// </summary>
    private float power = 1f;

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
        if (this._componentData.param != null && this._componentData.param.ContainsKey("power"))
        {
            this.power = float.Parse(this._componentData.param["power"]);
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dance_flame_title")
            .Replace("{num}", this.power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_dance_flame_desc")
            .Replace("{num}", this.power.ToString());
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = e.sender as Chessman;
        // This branch does not check this chessman's hp; only the self-damage fallback checks it.
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == this._chessman)
        {
            List<Chessman> cList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            // c is kept even when its hp is zero or less, so a Count above 1 means at least one
            // other living chessman is listed. For example, [c (hp 0), a (hp 3), b (hp 0)] becomes
            // [c, a], and the loop below keeps rerolling until it lands on a.
            cList = cList.FindAll(x => x == c || x.hp > 0f);
            if (cList.Count > 1)
            {
                int selectedIndex = 0;
                // Rerolls until the index does not point at c. The Count > 1 check above is what
                // lets this loop find another entry.
                do {
                    selectedIndex = Random.Range(0, cList.Count);
                }while(cList[selectedIndex] == c);

                yield return base.StartCoroutine(this.flameTarget(gm, cList[selectedIndex]));
            }
            else if (c.hp > 0f)
            {
                yield return base.StartCoroutine(this.flameSelf(gm));
            }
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

    private IEnumerator flameTarget(GamePlayManager gm, Chessman target)
    {
        Vector3 fromPosition = gm.bf.pointToLocalPosition(this._chessman.point);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
        var ball = gm.resourcePool.getNextObject("fireball");
        // The ball starts 40 units above the chessman and circles it at 800 degrees per second for
        // about 1 s.
        float rotatingDuration = 1f;
        float rotatingSpeed = 800f;
        float deltaYOfPosition = 40f;
        // The orbit centre is the chessman's world position, while the ball itself is placed with
        // local positions under effectFolder.
        var centerPoint = this._chessman.transform.position;
        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ball.placeIn(gm.bf.effectFolder, new Vector3(fromPosition.x, fromPosition.y + deltaYOfPosition, 0));
        yield return base.StartCoroutine(this.rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));
        
        ball.placeIn(gm.bf.effectFolder, fromPosition);
        this._chessman.attackingDepth();
        var offset = this._chessman.offsetPointToOffsetVector(fromPosition, toPosition);
        this._chessman.playSpriteFolderAnimation(this._chessman.attackAnimationName(offset), null, true);
        // A fixed pause after the attack animation starts, before the ball is launched.
        yield return new WaitForSeconds(0.4667f);
        float speed = 960f;
        // Flight time is distance divided by 960 units per second. A 480-unit gap, for example,
        // gives a 0.5 s tween.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;
        // Orients the ball along the line between the two points, with Vector3.back as the up
        // axis.
        ball.transform.localRotation = Quaternion.LookRotation(fromPosition - toPosition, Vector3.back);
        DCTweenPosition.Begin(ball, duration, toPosition);
        yield return new WaitForSeconds(duration);
        // Particles are cleared and the ball is hidden before the damage is applied, so no trail
        // remains at the target.
        ball.GetComponent<ParticleSystem>().Clear(true);
        NGUITools.SetActiveSelf(ball, false);

        var damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, target);
        damageData["power"] = this.power;
        // The explosion is not awaited, so it plays alongside takeDamage.
        this.explosionAnimation(gm, toPosition);

        yield return base.StartCoroutine(target.takeDamage(this._chessman, damageData));
    }

    private IEnumerator flameSelf(GamePlayManager gm)
    {
        Vector3 selfPosition = gm.bf.pointToLocalPosition(this._chessman.point);
        var ball = gm.resourcePool.getNextObject("fireball");
        float rotatingDuration = 1f;
        float rotatingSpeed = 800f;
        float deltaYOfPosition = 40f;
        var centerPoint = this._chessman.transform.position;
        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ball.placeIn(gm.bf.effectFolder, new Vector3(selfPosition.x, selfPosition.y + deltaYOfPosition, 0));
        yield return base.StartCoroutine(this.rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));
        
        ball.placeIn(gm.bf.effectFolder, selfPosition);
        ball.GetComponent<ParticleSystem>().Clear(true);
        NGUITools.SetActiveSelf(ball, false);

        var damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this, this._chessman);
        damageData["power"] = this.power;
        this.explosionAnimation(gm, selfPosition);

        // This chessman is both the attacker and the target.
        yield return base.StartCoroutine(this._chessman.takeDamage(this._chessman, damageData));
    }

    /// <summary>
    /// Adds deltaTime each frame and rotates the object about centerPoint on the Vector3.back axis
    /// by deltaTime × speed degrees. It stops on the frame the total reaches duration, before
    /// rotating in that frame.
    /// </summary>
    private IEnumerator rotateFlame(GameObject flameObject, Vector3 centerPoint, float speed, float duration)
    {
        float currentSecond = 0f;
        while (true)
        {
            currentSecond += Time.deltaTime;
            if (currentSecond >= duration)
            {
                yield break;
            }
            flameObject.transform.RotateAround(centerPoint, Vector3.back, Time.deltaTime * speed);
            yield return null;
        }
    }

    /// <summary>
    /// Only places the pooled effect; nothing waits on it.
    /// </summary>
    private void explosionAnimation(GamePlayManager gm, Vector3 targetPosition)
    {
        var go = gm.resourcePool.getNextObject("small explosion");
        go.placeIn(gm.bf.effectFolder, targetPosition);
    }
}
