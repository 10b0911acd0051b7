/*
 * Enchantment component that, at each battle end, checks the unit standing on its square and, if
 * that unit is alive and of a matching camp, summons retinue units for it. Parameters give a JSON
 * array of candidate id groups, a Near or All placement range and an optional summon count. Each
 * group yields at most one randomly chosen unit placed on a random valid point. When the count is
 * used up the enchantment is destroyed; a negative count means no limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;

public class EnchantmentReinforcement : ChessmanComponent, IBattleEnd
{
    public enum Range : int
    {
        Near,
        All,
    }

    // Member
    private string[][] summonData = null;
    /// <summary>
    /// Near limits placement to points around the enchantment's square; All accepts any valid
    /// summon point for the holder's camp.
    /// </summary>
    private Range range = Range.Near;
    /// <summary>
    /// Remaining summoning passes; -1, the default, means no limit, and the count is then never
    /// decremented.
    /// </summary>
    private int summonTime = -1;

    #region override
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param == null)
        {
            return;
        }

        // Get summonData
        if (param.ContainsKey("summonData") && !String.IsNullOrEmpty(param["summonData"]))
        {
            try
            {
                // Expected shape is an array of arrays of chessman ids, e.g. [["a","b"],["c"]]
                // summons one of a or b, then c; on a parse failure the errors are logged and
                // summonData stays null, so no units are summoned.
                summonData = JsonReader.Deserialize<string[][]>(param["summonData"]);
            }
            catch (Exception ex)
            {
                Debug.LogError("[EnchantmentReinforcement][initParam] Parsing summonData failed. " + ex.Message);
                Debug.LogError(param["summonData"]);
                summonData = null;
            }
        }

        // Get range
        if (param.ContainsKey("range"))
        {
            // This Enum.Parse is case-sensitive and throws on an unknown range name.
            range = (Range)Enum.Parse(typeof(Range), param["range"]);
        }

        // Get time
        if (param.ContainsKey("time"))
        {
            summonTime = int.Parse(param["time"]);
            // A count of 0 would already satisfy the destroy check at the first battle end, even
            // with no summon, so it is turned into the unlimited value.
            if (summonTime == 0)
            {
                Debug.LogWarning("[EnchantmentReinforcement] summon time should not be 0, change to -1");
                summonTime = -1;
            }
        }
    }

    public override string getBattleDescription()
    {
        if (summonTime < 0)
        {
            if (_componentContainer.camp == DCPlayer.Camp.Hero)
            {
                return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement_player");
            }
            else if (_componentContainer.camp == DCPlayer.Camp.Dungeon)
            {
                return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement_enemy");
            }
             return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement");
        }
        else
        {
            if (_componentContainer.camp == DCPlayer.Camp.Hero)
            {
                return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement_player_num").Replace("{num}", summonTime.ToString());
            }
            else if (_componentContainer.camp == DCPlayer.Camp.Dungeon)
            {
                return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement_enemy_num").Replace("{num}", summonTime.ToString());
            }
            return DCLocalization.instance.Get("battleinfo_enchantment_reinforcement_num").Replace("{num}", summonTime.ToString());
        }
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

        // The aura plays whether or not a summon follows; its particles are stopped at the end of
        // the handler.
        GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_componentContainer.point));
        yield return new WaitForSeconds(0.5f);

        // A Neutral enchantment serves an occupant of any camp; otherwise the occupant must share
        // the enchantment's camp and be alive.
        if (gm.bf.unitController.tryGetChessman(_componentContainer.point, out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill))
        {
            if (c.hp > 0 && (_componentContainer.camp == DCPlayer.Camp.Neutral || _componentContainer.camp == c.camp))
            {
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(perform(gm, c));
                // Only a qualifying battle end uses up a pass, counted even when no group found
                // room; e.g. time 2 destroys the enchantment after the second such pass.
                if (summonTime > 0)
                {
                    summonTime--;
                }
            }
        }

        ParticleSystem p = fx.GetComponent<ParticleSystem>();
        if (p != null)
        {
            p.Stop();
        }

        // Zero is reached only by counting down from a positive time, since a zero parameter was
        // turned into -1.
        if (summonTime == 0)
        {
            Enchantment enchantment = _componentContainer as Enchantment;
            gm.bf.enchantmentController.destroyEnchantmentWithAnimation(enchantment);
        }
    }

    IEnumerator perform(GamePlayManager gm, Chessman holder)
    {
        List<Vector3> emptyPoints = null;
        ChessmanData unitData = null;

        if (summonData == null)
        {
            yield break;
        }

        for (int i = 0; i < summonData.Length; ++i)
        {
            if (summonData[i] == null)
            {
                continue;
            }

            // One id is picked uniformly from each group; the integer form of Random.Range
            // excludes the upper bound.
            int randomIdIndex = UnityEngine.Random.Range(0, summonData[i].Length);
            string id = summonData[i][randomIdIndex];
            if (id == null)
            {
                continue;
            }
            unitData = ResourceLoader.instance.getChessmanData(id);

            // Valid points are fetched anew for each group; a group with no valid point is skipped
            // and the remaining groups still run.
            emptyPoints = getValidPoints(gm, unitData, holder);
            if (emptyPoints == null || emptyPoints.Count == 0)
            {
                continue;
            }
            int randomIndex = UnityEngine.Random.Range(0, emptyPoints.Count);
            Vector3 summonPoint = emptyPoints[randomIndex];

            // Summons run one after another, each as retinue of the holder and owned by the player
            // of the holder's camp.
            yield return StartCoroutine(gm.summonFlow.startSummonRetinueFlow(gm.getPlayer(holder.camp), holder, unitData, summonPoint));
        }

        yield return null;
    }

    List<Vector3> getValidPoints(GamePlayManager gm, ChessmanData data, Chessman holder)
    {
        if (range == Range.All)
        {
            return gm.bf.unitController.getValidSummonPoints(data, holder.camp);
        }

        return gm.bf.unitController.getValidSummonPointsNear(data, holder.camp, _componentContainer.point);
    }
    #endregion override
}
