/*
 * Throws a fireball from the caster at one chosen chessman and deals a fixed power of damage to
 * it. The caster's camp picks the capability filter, ImmuneLeaderSkill for Dungeon and Regular for
 * any other camp. canDoAction, getValidPoints and the hit test all make that same choice, so they
 * agree. onConfirmPoint charges SP, then the ball tweens to the target and an explosion is placed
 * there. Damage and the event center's events run only if a living chessman is still found at that
 * point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpFireball : ComponentImplement
{
    /// <summary>
    /// The -1 default means no SP cost until init sets a positive actionSP. power is written as the
    /// damage data's power value.
    /// </summary>
    private int costSP = -1;
    private float power = 3;

    public ImpFireball()
    {
    }

    #region implements

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("power"))
            {
                power = float.Parse(param["power"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_fireball_title");
    }

    public override string getBattleDescription()
    {
        string desc = DCLocalization.instance.Get("battleinfo_fireball_desc");
        desc = desc.Replace("{num}", System.Convert.ToString(power));

        return desc;
    }

    public override string getIconSpriteName()
    {
        return "action fireball";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    /// <summary>
    /// The action is playable only when the filter for the caster's camp yields at least one
    /// chessman. The overload used here takes no camp argument.
    /// </summary>
    public override bool canDoAction()
    {
        GamePlayManager gm = GamePlayManager.instance;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanList(
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
            ).Count > 0;
        }
        else
        {
            return gm.bf.unitController.getChessmanList(
                UnitController.CapabilityFilterLevel.Regular
            ).Count > 0;
        }
    }

    public override List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanPoints(
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill
            );
        }
        else
        {
            return gm.bf.unitController.getChessmanPoints(
                UnitController.CapabilityFilterLevel.Regular
            );
        }
    }

    /// <summary>
    /// The area is the chosen cell alone, so the fireball affects a single point.
    /// </summary>
    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> list = new List<Vector3>();
        list.Add(fromPoint);
        return list;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }


    public override IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int sp = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(fireballMovingAnimation(gm, placeOn));
    }

    private IEnumerator fireballMovingAnimation(GamePlayManager gm, Vector3 placeOn)
    {
        Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);
        Vector3 senderPosition = gm.bf.getLocalPositionByChessman(_chessman);

        yield return gm.StartCoroutine(movingAnimation(gm, senderPosition, targetPosition));

        // The target is looked up again after the flight. A chessman that is no longer found
        // there, or that has no hp left, receives no damage, and only the explosion is shown.
        bool isChessmanGot = false;
        Chessman targetChessman;
        if(_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, 
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, 
                UnitController.CapabilityFilterLevel.Regular);
        }

        if (isChessmanGot && targetChessman.hp > 0)
        {
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
            damageData["power"] = power;
            explosionAnimation(gm, targetPosition);
            // The caster is passed as the attacker, and the event center's events run only after
            // the damage coroutine completes.
            yield return gm.StartCoroutine(targetChessman.takeDamage(_chessman, damageData));
            yield return gm.StartCoroutine(gm.eventCenter.startEvent());
        }
        else
        {
            explosionAnimation(gm, targetPosition);
        }

        yield return null;
    }

    private IEnumerator movingAnimation(GamePlayManager gm, Vector3 senderPosition, Vector3 targetPosition)
    {
        float speed = 960;
        // Flight time grows with distance at 960 local units per second. For example, a 480-unit
        // path takes 0.5 seconds.
        float duration = Vector3.Distance(senderPosition, targetPosition) / speed;
        bool movingDone = false;

        GameObject ball = gm.resourcePool.getNextObject("fireball");
        ball.placeIn(gm.bf.effectFolder, senderPosition);
        // Turns the ball along the line between sender and target, using Vector3.back as the up
        // direction.
        ball.transform.localRotation = Quaternion.LookRotation(senderPosition - targetPosition, Vector3.back);
        TweenPosition tweenPos = TweenPosition.Begin(ball, duration, targetPosition);

        TweenSet tweenSet = TweenSet.create();
        tweenSet.addTween(tweenPos);
        // When the tween finishes, the particles are cleared and the pooled ball is deactivated.
        // The flag it sets lets the wait loop below end.
        tweenSet.onFinished += delegate()
        {
            movingDone = true;
            ball.GetComponent<ParticleSystem>().Clear(true);
            NGUITools.SetActiveSelf(ball, false);
        };

        // The do-while yields at least one frame even for a zero-length flight, then checks the
        // flag every frame. One more frame passes before the coroutine returns.
        do 
        {
            yield return null;
        }while (!movingDone);
        yield return null;
    }

    private void explosionAnimation(GamePlayManager gm, Vector3 targetPosition)
    {
        GameObject effect = gm.resourcePool.getNextObject("small explosion");
        effect.placeIn(gm.bf.effectFolder, targetPosition);
    }

    #endregion
}
