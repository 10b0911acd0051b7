/*
 * Enchantment component that, at each battle end, changes the SP of the hero's leaders when a
 * living unit of the configured camp stands on its square. A Hero camp adds sp to every non-null
 * hero leader behind a blue aura; a Dungeon camp subtracts the same amount from the hero's leaders
 * behind a red aura. Both the camp and the amount come from the parameters, and activation
 * registers the component for BattleEnd events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnchantmentSP : ChessmanComponent, IBattleEnd
{
    /// <summary>
    /// Without a "camp" parameter this keeps the enum's zero value.
    /// </summary>
    DCPlayer.Camp targetCamp;
    float sp;

    #region override
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param == null)
        {
            return;
        }

        if (param.ContainsKey("camp"))
        {
            // This parse is case-sensitive and throws on an unknown camp name.
            targetCamp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), param["camp"]);
        }

        if (param.ContainsKey("sp"))
        {
            sp = float.Parse(param["sp"]);
        }
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        if (targetCamp == DCPlayer.Camp.Hero)
        {
            return loc.Get("battleinfo_enchantment_sp_player").Replace("{num}", sp.ToString());
        }
        else if (targetCamp == DCPlayer.Camp.Dungeon)
        {
            return loc.Get("battleinfo_enchantment_sp_dungeon").Replace("{num}", sp.ToString());
        }
        // Any other camp, such as Neutral, gets no description.
        return null;
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = null;
        if (gm.bf.unitController.tryGetChessman(_componentContainer.point, out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
        {
            // The occupant's camp must equal targetCamp; a Neutral target camp passes only for a
            // Neutral occupant and then matches neither flow.
            if (c.hp > 0 && targetCamp == c.camp)
            {
                Vector3 position = gm.bf.pointToLocalPosition(_componentContainer.point);
                if (targetCamp == DCPlayer.Camp.Hero)
                {
                    yield return StartCoroutine(playerFlow(gm, position));
                }
                else if (targetCamp == DCPlayer.Camp.Dungeon)
                {
                    yield return StartCoroutine(dungeonFlow(gm, position));
                }
            }
        }

        yield return null;
    }

    IEnumerator playerFlow(GamePlayManager gm, Vector3 position)
    {
        GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
        fx.placeIn(gm.bf.effectFolder, position);
        yield return new WaitForSeconds(1.0f);

        // Every non-null hero leader gains sp, with a floating number shown at that leader's stack
        // position; e.g. sp 2 shows "2" and adds 2.
        for (int i = 0; i < gm.hero.leader.Count; i++)
        {
            if (gm.hero.leader[i] != null)
            {
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
                number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
                number.label.text = string.Format("{0}", sp);
                number.jump();
                gm.hero.leader[i].sp += sp;
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator dungeonFlow(GamePlayManager gm, Vector3 position)
    {
        GameObject fx = gm.resourcePool.getNextObject("magic aura c red");
        fx.placeIn(gm.bf.effectFolder, position);
        yield return new WaitForSeconds(1.0f);

        // The dungeon flow also walks the hero's leaders, subtracting sp and showing it with a
        // minus sign, e.g. "-2".
        for (int i = 0; i < gm.hero.leader.Count; i++)
        {
            if (gm.hero.leader[i] != null)
            {
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
                number.transform.localPosition = gm.bf.getLocalPositionByChessman(gm.hero.leader[i]);
                number.label.text = string.Format("-{0}", sp);
                number.jump();
                gm.hero.leader[i].sp -= sp;
            }
        }

        yield return new WaitForSeconds(0.5f);
    }
    #endregion override
}
