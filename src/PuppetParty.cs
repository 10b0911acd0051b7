/*
 * Strengthens friendly chessmen that carry the puppet tag. checkTarget decides which units
 * qualify, and perform plays the caster's attack animation and effects and then adds ExtraPower
 * and ExtraHp conditions to the target. The added values come from component parameters. An
 * eternal flag makes the effect impossible to dispel and appends a no-dispel line to the
 * description.
 */
using System.Collections;
using System.Collections.Generic;

public class PuppetParty : UnitEnterListener
{
    private bool eternal;
    private float additionPower = 1f;
    private float additionMaxHp = 1f;

    public PuppetParty()
    {
    }

    /// <summary>
    /// Returns false only when eternal is set, and eternal comes from the "eternal" parameter.
    /// </summary>
    public override bool canBeDispelled()
    {
        return !eternal;
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
        // Parameters are read after base.onAddToChessman, from _componentData as it stands after
        // that call; missing keys keep the defaults of false, 1 and 1.
        if (_componentData.param != null)
        {
            if (_componentData.param.ContainsKey("eternal"))
            {
                eternal = bool.Parse(_componentData.param["eternal"]);
            }
            if (_componentData.param.ContainsKey("additionPower"))
            {
                additionPower = float.Parse(_componentData.param["additionPower"]);
            }
            if (_componentData.param.ContainsKey("additionMaxHp"))
            {
                additionMaxHp = float.Parse(_componentData.param["additionMaxHp"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        if (eternal)
        {
            return DCLocalization.instance.Get("battleinfo_puppet_party_eternal_title").Replace("{power}", additionPower.ToString());
        }
        return DCLocalization.instance.Get("battleinfo_puppet_party_title").Replace("{power}", additionPower.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization l = DCLocalization.instance;
        // The localized tag name is wrapped by the tag_format string before it replaces
        // {tag_puppet}.
        string _tag_puppet = string.Format(l.Get("tag_format"), l.Get("tag_puppet"));
        string desc = l.Get("battleinfo_puppet_party_desc").Replace("{power}", additionPower.ToString()).Replace("{hp}", additionMaxHp.ToString()).Replace("{tag_puppet}", _tag_puppet);
        if (eternal)
        {
            return desc + l.Get("battleinfo_no_dispel");
        }
        return desc;
    }

    protected override bool checkTarget(Chessman target)
    {
        // The checks run in order, and the first that fails refuses the target; a qualifying unit
        // is alive, not an enemy of the caster, at filter level 1 or lower, and tagged tag_puppet.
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
        if (!target.hasTag("tag_puppet"))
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

        ConditionData extraPower = new ConditionData();
        extraPower.name = "ExtraPower";
        extraPower.param = new Dictionary<string, string>();
        // Condition parameters are passed as strings, so the float values are written with
        // ToString and 1 becomes "1".
        extraPower.param["additionPower"] = additionPower.ToString();

        ConditionData extraHp = new ConditionData();
        extraHp.name = "ExtraHp";
        extraHp.param = new Dictionary<string, string>();
        extraHp.param["additionMaxHp"] = additionMaxHp.ToString();

        UnityEngine.GameObject targetFx = gm.resourcePool.getNextObject("donut teleporter");
        targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new UnityEngine.WaitForSeconds(0.7f);

        // Both conditions are added only after the target effect's 0.7 second wait, with the
        // caster passed as the second argument.
        target.cm.addCondition(extraPower, _chessman);
        target.cm.addCondition(extraHp, _chessman);

        fx.GetComponent<UnityEngine.ParticleSystem>().Stop();

        // revertSpriteFolder gets resetDepth as its callback over 0.2 seconds, and the 0.21 second
        // wait covers that duration before perform returns.
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new UnityEngine.WaitForSeconds(0.21f);
    }
}
