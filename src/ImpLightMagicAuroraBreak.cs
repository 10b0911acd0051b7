/*
 * Hits one enemy with a light ball from the caster, then lets each nearby ally of the caster add a
 * follow-up hit until the enemy's hp reaches zero. The allyEx list carries the ally balls between
 * two steps: createAlliesPower sends them from the target to each ally, and finishAlliesPower
 * flies them back one at a time. onConfirmPoint charges SP, awaits performAnimation, then runs the
 * event center's events once all hits are in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/**
 * 极光炸裂
 * 光魔導師主動技能，攻擊單個敵人，讓周圍的友方對這個敵人補上一次額外攻擊。
 **/
public class ImpLightMagicAuroraBreak : ComponentImplement
{
    /// <summary>
    /// Filled by createAlliesPower and emptied by finishAlliesPower. When no allies are found, it
    /// is left as it was, which after an earlier cast is an empty list.
    /// </summary>
    private List<GameObject> allyEx;
    private int costSP = -1;
    private float power = 1;
    private float extraPower = 1;

    public ImpLightMagicAuroraBreak()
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
            if (param.ContainsKey("extraPower"))
            {
                extraPower = float.Parse(param["extraPower"]);
            }
        }

    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_light_magic_aurora_break_title");
    }

    public override string getBattleDescription()
    {
        string desc = DCLocalization.instance.Get("battleinfo_light_magic_aurora_break_desc");
        return desc.Replace("{power}", power.ToString()).Replace("{extraPower}", extraPower.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action light magic aurora break";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        // Whether a target exists, and which points are valid, are both delegated to the unit
        // controller's one-enemy helpers for the caster's camp.
        return GamePlayManager.instance.bf.unitController.canDoOneEnemySkill(_chessman.camp);
    }

    public override List<Vector3> getValidPoints()
    {
        return GamePlayManager.instance.bf.unitController.getValidPointsForOneEnemySkill(_chessman.camp);
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> points = new List<Vector3>();
        points.Add(fromPoint);
        return points;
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

        yield return gm.StartCoroutine(performAnimation(gm, placeOn));

        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

    private IEnumerator performAnimation(GamePlayManager gm, Vector3 targetPoint)
    {
        Chessman targetChessman = gm.bf.unitController.getChessman(targetPoint);

        Vector3 fromPosition = gm.bf.getLocalPositionByChessman(_chessman);
        Vector3 toPosition = gm.bf.getLocalPositionByChessman(targetChessman);

        float speed = 500;
        // The big ball moves at 500 local units per second. A 250-unit gap takes 0.5 seconds, and
        // the wait below matches that duration.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;

        // Called before the big ball launches, so the ally balls fly outward from the target
        // during its flight. Their 0.5-second tweens run on their own and are not awaited.
        createAlliesPower(gm, targetChessman);

        GameObject bigBall = gm.resourcePool.getNextObject("light ball big");
        bigBall.placeIn(gm.bf.effectFolder, fromPosition);
        TweenPosition tweenPos = DCTweenPosition.Begin(bigBall, duration, toPosition);
        tweenPos.method = UITweener.Method.EaseIn;
        
        yield return new WaitForSeconds(duration);
        // Stop halts emission of new particles once the ball reaches the target.
        bigBall.GetComponent<ParticleSystem>().Stop();

        GameObject explosion = gm.resourcePool.getNextObject("beam yellow");
        explosion.placeIn(gm.bf.effectFolder, toPosition);

        // The main hit uses power, is skipped for a target already at zero hp, and passes the
        // caster as the attacker.
        if (targetChessman.hp > 0)
        {
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
            damageData["power"] = power;
            yield return gm.StartCoroutine(targetChessman.takeDamage(_chessman, damageData));
        }

        // When ally balls are present, a half-second pause comes before the follow-ups. Otherwise
        // a one-second pause ends the animation.
        if (allyEx != null && allyEx.Count > 0)
        {
            yield return new WaitForSeconds(0.5f);
            yield return gm.StartCoroutine(finishAlliesPower(gm, targetChessman));
        }
        else
        {
            yield return new WaitForSeconds(1.0f);
        }
        
    }

    private void createAlliesPower(GamePlayManager gm, Chessman target)
    {
        List<Chessman> allies = gm.bf.unitController.getNearAllies(_chessman.camp, target.point, 
            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allies == null || allies.Count == 0)
        {
            return;
        }

        allyEx = gm.resourcePool.getNextObject("light ball", allies.Count);
        Vector3 fromPosition = gm.bf.getLocalPositionByChessman(target);
        for (int i = 0; i < allies.Count; ++i)
        {
            allyEx[i].placeIn(gm.bf.effectFolder, fromPosition);
            TweenPosition tweenPos = DCTweenPosition.Begin(allyEx[i], 0.5f, gm.bf.getLocalPositionByChessman(allies[i]));
            tweenPos.method = UITweener.Method.EaseOut;
        }
    }

    private IEnumerator finishAlliesPower(GamePlayManager gm, Chessman target)
    {
        Vector3 endPosition = gm.bf.pointToLocalPosition(target.point);
        float duration = 0.1f;
        WaitForSeconds wait = new WaitForSeconds(duration);
        // Each pass takes the first ball, flies it to the target in 0.1 seconds, and deals
        // extraPower from the ball's starting position. With three balls, a target at 2 hp and
        // extraPower 1, two hits land and the third ball is only stopped.
        while (target.hp > 0 && allyEx.Count > 0)
        {
            Vector3 attackerPosition = allyEx[0].transform.localPosition;
            DCTweenPosition.Begin(allyEx[0], duration, endPosition);
            yield return wait;

            allyEx[0].GetComponent<ParticleSystem>().Stop();
            allyEx.RemoveAt(0);
            
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, target);
            damageData["power"] = extraPower;
            yield return gm.StartCoroutine(target.takeDamage(attackerPosition, damageData));
        }

        // Balls left over after the target falls are only stopped. The list is then cleared so the
        // next cast starts empty.
        for (int i = 0; i < allyEx.Count; ++i)
        {
            allyEx[i].GetComponent<ParticleSystem>().Stop();
        }

        allyEx.Clear();
    }

    #endregion
}
