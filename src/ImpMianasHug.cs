/*
 * Implements a targeted action that fires a projectile effect from the caster to a chosen unit and
 * gives that unit a MianasBless condition carrying additionPower. When the unit is an enemy of the
 * caster, it also deals damage of the configured power. A Dungeon caster is limited to units
 * passing the ImmuneLeaderSkill filter when checking availability, listing targets and resolving
 * the target. init overrides SP cost, damage and power from parameters, and both the title and the
 * description display damage and power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpMianasHug : ComponentImplement
{
    /// <summary>
    /// Defaults used unless init receives actionSP, damage or additionPower. damage becomes the
    /// power entry of the damage data, and additionPower becomes the parameter of the condition.
    /// </summary>
    private int costSP = 3;
    private float damage = 1f;
    private float additionPower = 2;

    override public string getIconSpriteName()
    {
        return "action mianas hug";
    }

    override public SkillIcon.SkillType getActionType()
    {
        return SkillIcon.SkillType.Proactive;
    }

    override public string getBattleTitle()
    {
        DCLocalization localization = DCLocalization.instance;
        // Both title and description substitute {damage} and {power}, so a title key may show the
        // numbers too.
        string text = localization.Get("battleinfo_mianas_hug_title")
            .Replace("{damage}", damage.ToString())
            .Replace("{power}", additionPower.ToString());
        return text;
    }

    override public string getBattleDescription()
    {
        DCLocalization localization = DCLocalization.instance;
        string text = localization.Get("battleinfo_mianas_hug_desc")
                    .Replace("{damage}", damage.ToString())
                    .Replace("{power}", additionPower.ToString());
        return text;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    override public int getActionSP()
    {
        return costSP;
    }

    override public void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        // A null parameter dictionary keeps all defaults.
        if (param != null)
        {
            if (param.ContainsKey("actionSP")) { costSP = int.Parse(param["actionSP"]); }
            if (param.ContainsKey("damage")) { damage = float.Parse(param["damage"]); }
            if (param.ContainsKey("additionPower")) { additionPower = float.Parse(param["additionPower"]); }
        }
    }

    override public List<Vector3> getValidPoints()
    {
        GamePlayManager gm = GamePlayManager.instance;
        // Dungeon casters can target units immune to leader skills, and the other camp cannot;
        // this filter must match canDoAction and onConfirmPoint.
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return gm.bf.unitController.getChessmanPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            return gm.bf.unitController.getChessmanPoints();
        }
    }

    override public List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> points = new List<Vector3>();
        points.Add(fromPoint);
        return points;
    }

    override public bool canDoAction()
    {
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count > 0;
        }
        else
        {
            return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
        }
    }

    override public IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;

        int cost = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        Vector3 toPos = gm.bf.pointToLocalPosition(placeOn, 0);

        // Travel time scales with distance. For a distance of 256 local units, 256 / 128 / 8 =
        // 0.25 seconds.
        float speed = 8f;
        float dist = Vector3.Distance(fromPos, toPos);
        float duration = dist / 128f / speed;


        yield return new WaitForSeconds(0.25f);

        GameObject fx = gm.resourcePool.getNextObject("dark ball");
        fx.placeIn(gm.bf.effectFolder, fromPos);
        DCTweenPosition.Begin(fx, duration, toPos);
        ParticleSystem particle = fx.GetComponent<ParticleSystem>();
        particle.Play(true);
        // Once the projectile arrives, it is stopped, cleared and deactivated, and a poison burst
        // then plays at the target.
        yield return new WaitForSeconds(duration);
        particle.Stop(true);
        particle.Clear(true);
        NGUITools.SetActiveSelf(fx, false);

        var exEffect = gm.resourcePool.getNextObject("poison ball");
        DCExtension.placeIn(exEffect,gm.bf.effectFolder, toPos);

        Chessman target = null;
        bool isChessmanGot = false;
        // The target is looked up only after the animation, using the camp-based filter. If no
        // unit qualifies, nothing is applied.
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }
        else
        {
            isChessmanGot = gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular);
        }

        if (isChessmanGot)
        {
            ConditionData conditionData = new ConditionData();
            conditionData.name = "MianasBless";
            conditionData.param = new Dictionary<string, string>();
            conditionData.param["additionPower"] = additionPower.ToString();
            // The bless is applied to any found unit, ally or enemy; only enemies additionally
            // take damage.
            target.cm.addCondition(conditionData, _chessman);

            if (_chessman.isEnemy(target))
            {
               Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, target);
               damageData["power"] = damage;

               yield return gm.StartCoroutine(target.takeDamage(_chessman, damageData));
               // startEvent runs after takeDamage, so events raised by the hit are processed
               // before the action ends.
               yield return gm.StartCoroutine(gm.eventCenter.startEvent());
            }
        }
    }
}
