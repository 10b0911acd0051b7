/*
 * Gives friendly chessmen that carry a configurable tag a WaterCannon component. checkTarget
 * accepts living, non-enemy targets at filter level 1 or lower that have the tag. perform plays
 * the caster's animation and two effects at the target before attaching the component. The eternal
 * flag blocks dispelling and appends the no-dispel line to the description.
 */
using System.Collections;
using System.Collections.Generic;

public class SeaSavior : UnitEnterListener
{
    private bool eternal;
    private int amount = 3;
    private string tagName = "tag_sea";

    public SeaSavior()
    {

    }

    public override bool canBeDispelled()
    {
        return !eternal;
    }

    /// <summary>
    /// The defaults are not eternal, amount 3 and tag_sea; bool.Parse and int.Parse throw on
    /// malformed text.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("eternal"))
            {
                eternal = bool.Parse(param["eternal"]);
            }
            if (param.ContainsKey("amount"))
            {
                amount = int.Parse(param["amount"]);
            }
            if (param.ContainsKey("tag"))
            {
                tagName = param["tag"];
            }
        }
    }

    public override string getBattleTitle()
    {
        if (eternal)
        {
            return DCLocalization.instance.Get("battleinfo_sea_savior_eternal_title").Replace("{num}", amount.ToString());
        }
        return DCLocalization.instance.Get("battleinfo_sea_savior_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization l = DCLocalization.instance;
        string _tag_sea = string.Format(l.Get("tag_format"), l.Get(tagName));
        // The description embeds the WaterCannon title, with its own {num} filled by amount, next
        // to the formatted tag name.
        string _battle_info_water_cannon = l.Get("battleinfo_water_cannon_title");
        _battle_info_water_cannon = _battle_info_water_cannon.Replace("{num}", amount.ToString());
        string desc = l.Get("battleinfo_sea_savior_desc").Replace("{tag_sea}", _tag_sea).Replace("{water_cannon}", _battle_info_water_cannon);
        if (eternal)
        {
            return desc + l.Get("battleinfo_no_dispel");
        }
        return desc;
    }

    protected override bool checkTarget(Chessman target)
    {
        if (target.hp <= 0)
        {
            return false;
        }
        if (_chessman.isEnemy(target))
        {
            return false;
        }
        if (target.cm.getCapabilityFilterLevel() > 1)
        {
            return false;
        }
        // tagName is the configured tag, so the same checks serve any tag set through the "tag"
        // parameter.
        if (!target.hasTag(tagName))
        {
            return false;
        }

        return true;
    }

    protected override IEnumerator perform(GamePlayManager gm, Chessman target)
    {
        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(UnityEngine.Vector3.zero)));

        UnityEngine.GameObject fx = gm.resourcePool.getNextObject("power aura");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new UnityEngine.WaitForSeconds(0.5f);

        ChessmanComponentData data = new ChessmanComponentData();
        // The granted component is declared with type BattleStart and name WaterCannon, and amount
        // is passed as a string; with the default, param "amount" is "3".
        data.type = ChessmanComponent.Type.BattleStart;
        data.name = "WaterCannon";
        data.param = new Dictionary<string, string>();
        data.param["amount"] = amount.ToString();

        UnityEngine.GameObject targetFx = gm.resourcePool.getNextObject("ground impact");
        targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new UnityEngine.WaitForSeconds(0.5f);

        UnityEngine.GameObject fx2 = gm.resourcePool.getNextObject("firework blue");
        fx2.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new UnityEngine.WaitForSeconds(0.5f);

        // The component is attached after both target effects, 1 second after the first one
        // appears, with the caster passed as the second argument.
        target.addComponent(data, _chessman);

        fx.GetComponent<UnityEngine.ParticleSystem>().Stop();

        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new UnityEngine.WaitForSeconds(0.21f);
    }
}
