/*
 * Shields one allied chessman and surrounds it with obstruction enchantments owned by the caster's
 * camp. onConfirmPoint charges SP, awaits performAnimation, then runs the event center's events.
 * performAnimation plays a hemisphere effect and waits, adds a Shield condition whose time comes
 * from the shield param, places an enchantment on each valid point around the target, and waits
 * one second more.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ImpLightMagicMirrorWall : ComponentImplement
{
    private int costSP = -1;
    /// <summary>
    /// This value is read from the param key shield and stored as the condition's time string.
    /// </summary>
    private int shieldTime = 1;

    public ImpLightMagicMirrorWall()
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
            if (param.ContainsKey("shield"))
            {
                shieldTime = int.Parse(param["shield"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_light_magic_mirror_wall_title");
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        string desc = DCLocalization.instance.Get("battleinfo_light_magic_mirror_wall_desc");
        // The shield title is filled with the time first and then inserted into the description.
        // With shieldTime 2, the shield title's {num} becomes 2.
        desc = desc.Replace("{shield}", loc.Get("battleinfo_shield_title").Replace("{num}",shieldTime.ToString()));
        desc = desc.Replace("{obstruction}", loc.Get("enchantment_name_obstruction"));
        return desc;
    }

    public override string getIconSpriteName()
    {
        return "action light magic mirror wall";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        return GamePlayManager.instance.bf.unitController.canDoOneAllySkill(_chessman.camp);
    }

    public override List<Vector3> getValidPoints()
    {
        return GamePlayManager.instance.bf.unitController.getValidPointsForOneAllySkill(_chessman.camp);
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

        GameObject hemiSphere = gm.resourcePool.getNextObject("hemi sphere 3");
        hemiSphere.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(targetPoint));

        // 1.75 seconds pass before the shield is applied.
        yield return new WaitForSeconds(3.5f / 2);

        // be added after animation is finished.
        ConditionData shieldData = new ConditionData();
        shieldData.name = "Shield";
        shieldData.param = new Dictionary<string, string>();
        shieldData.param["time"] = shieldTime.ToString();
        targetChessman.cm.addCondition(shieldData, _chessman);

        ResourceLoader rl = ResourceLoader.instance;
        EnchantmentData data = rl.getEnchantmentData("obstruction");
        // The final false argument is passed through to getValidPointAround unchanged. Only the
        // points it returns receive an enchantment.
        List<Vector3> validEnchantmentPoints = gm.bf.enchantmentController.getValidPointAround(targetPoint, data, false);
        for (int i = 0; i < validEnchantmentPoints.Count; ++i)
        {
            Vector3 localPosition = gm.bf.pointToLocalPosition(validEnchantmentPoints[i]);
            // Each enchantment is created in the enchantment folder at the point's local position,
            // owned by the caster's camp. It is then registered with the controller at its board
            // point.
            Enchantment e = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, localPosition, _chessman.camp);
            gm.bf.enchantmentController.placeOn(e, validEnchantmentPoints[i]);
            // show runs without being awaited, so all enchantments appear together and the
            // one-second wait covers them.
            gm.StartCoroutine(e.show());
        }

        yield return new WaitForSeconds(1.0f); 
    }

    #endregion
}
