/*
 * When its own chessman enters the battlefield alive, it hits that chessman with a fireball. The
 * ball appears 40 units above the chessman's square and circles the chessman's world position for
 * about a second. It is then moved onto the square, its particles are cleared and it is hidden, a
 * small explosion plays there, and the chessman takes damage. That damage is this component's
 * damage value, defaulting to 1 or read from the parameters in onAddToChessman, and it is awaited
 * before the event handling ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Wounded : ChessmanComponent , IDidEnterBattlefield
{
    // how many damage
    private float damage = 1;
    
    public Wounded()
    {
    }
    
    // AddonBase
    public override void onAddToChessman ( Chessman chessman , object data , IAddonSender sender )
    {
        // A missing "damage" key keeps the default of 1; text that float.Parse cannot read throws.
        base.onAddToChessman(chessman , data , sender);
        
        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("damage")) damage = float.Parse(_componentData.param["damage"]);
        }
    }

    public override string getBattleTitle ()
    {
        return DCLocalization.instance.Get("battleinfo_wounded_title").Replace("{num}" , damage.ToString());
    }
    
    public override string getBattleDescription ()
    {
        return DCLocalization.instance.Get("battleinfo_wounded_desc").Replace("{num}" , damage.ToString());
    }
    
    public override string getAddonIconName ()
    {
        return null;
    }

    // ChessmanAddon
    public override IEnumerator onReceiveEvent ( GPEvent e )
    {
        GamePlayManager gm = GamePlayManager.instance;

        Chessman from = e.sender as Chessman;
        
        // Only this chessman's own entry, while it has hp above zero, triggers the fireball.
        if (e.type == Type.DidEnterBattlefield && from == _chessman && _chessman.hp > 0)
        {
            // 上場後，自身受到 X1 火球攻擊。
            yield return StartCoroutine(woundTarget(gm, _chessman));
        }
        
        yield return null;
    }
    
    // ChessmanComponent
    protected override void _activate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.register(Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate ()
    {
        GamePlayManager component = GamePlayManager.instance;
        component.eventCenter.unregister(Type.DidEnterBattlefield, this);
    }
    
    // handler
    private IEnumerator woundTarget ( GamePlayManager gm , Chessman target )
    {
        Vector3 targetPosition = gm.bf.pointToLocalPosition(target.point, 0f);
        GameObject ball = gm.resourcePool.getNextObject("fireball");

        float rotatingDuration = 1f;
        float rotatingSpeed = 800;
        float deltaYOfPosition = 40.0f;
        // The ball orbits around the chessman's world position, while placeIn takes the
        // board-local positions computed from the point.
        Vector3 centerPoint = target.transform.position;

        // Resets rotation before placing, so every throw starts at the same orientation.
        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);


        ball.placeIn(gm.bf.effectFolder, new Vector3(targetPosition.x, targetPosition.y + deltaYOfPosition, 0));

        yield return StartCoroutine(rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));

        ball.placeIn(gm.bf.effectFolder, targetPosition);

        // Clear(true) drops remaining particles, including those of child systems, before the ball
        // is hidden.
        ball.GetComponent<ParticleSystem>().Clear(true);
        NGUITools.SetActiveSelf(ball, false);

        // The damage data names this chessman as attacker and this component as the source, so the
        // chessman damages itself.
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = damage;

        // The explosion effect is not awaited; it plays while the damage runs.
        explosionAnimation(gm, targetPosition);

        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }

    private IEnumerator rotateFlame(GameObject flameObject, Vector3 centerPoint, float speed, float duration)
    {
        float currentSecond = 0;
        while (true)
        {
            currentSecond += Time.deltaTime;
            // The frame that reaches the duration stops without rotating. At 800 degrees per
            // second over 1 s, the ball turns about 800 degrees, a little over two circles.
            if (currentSecond >= duration)
            {
                break;
            }
            flameObject.transform.RotateAround(centerPoint, Vector3.back, Time.deltaTime * speed);
            yield return null;
        }
    }

    private void explosionAnimation(GamePlayManager gm, Vector3 targetPosition)
    {
        GameObject fx = gm.resourcePool.getNextObject("small explosion");
        fx.placeIn(gm.bf.effectFolder, targetPosition);
    }
}
