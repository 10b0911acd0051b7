/*
 * On its own chessman's entry to the battlefield, splits every other chessman returned under the
 * ImmuneLeaderSkill filter into those at full hp and those below it. The full-hp group gets a
 * "charge end" effect and then takes damage of power damage. The hurt group gets a "circular
 * light" effect and then gains heal hp with a jumping number. Both amounts come from optional
 * component parameters, and event registration follows activation and deactivation.
 */
using System.Collections;
using System.Collections.Generic;

public class Modulate : ChessmanComponent, IDidEnterBattlefield
{
    private float damage = 1f;
    private float heal = 1f;

    public Modulate()
    {
    }

    /// <summary>
    /// Either key may be absent and then keeps its default of 1; float.Parse throws on text that is
    /// not a number.
    /// </summary>
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("damage"))
            {
                damage = float.Parse(param["damage"]);
            }
            if (param.ContainsKey("heal"))
            {
                heal = float.Parse(param["heal"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_modulate_title");
    }

    public override string getBattleDescription()
    {
        // With the defaults, both {damage} and {heal} are filled with the text 1.
        return DCLocalization.instance.Get("battleinfo_modulate_desc").Replace("{damage}", damage.ToString()).Replace("{heal}", heal.ToString());
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        var chessman = e.sender as Chessman;
        // Fires only for the event sent by the chessman that owns this component, and only while
        // it is alive.
        if (chessman != null && chessman == _chessman && chessman.hp > 0)
        {
            return true;
        }
        return false;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var gm = GamePlayManager.instance;
        List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        List<Chessman> healthList = new List<Chessman>();
        List<Chessman> hurtList = new List<Chessman>();

        if (chessmanList != null && chessmanList.Count > 0)
        {
            // The owner is taken out of the list, so its own entry neither damages nor heals it.
            chessmanList.Remove(_chessman);

            for (int i = 0; i < chessmanList.Count; i++)
            {
                // Exact equality decides the group: a chessman at 9 of 10 hp counts as hurt and is
                // healed, while one at 10 of 10 is damaged.
                if (chessmanList[i].hp == chessmanList[i].maxHp)
                {
                    healthList.Add(chessmanList[i]);
                }
                else
                {
                    hurtList.Add(chessmanList[i]);
                }
            }

            if (healthList != null && healthList.Count > 0)
            {
                // One pooled effect is placed per target; the indexing below relies on the pool
                // returning at least healthList.Count objects.
                List<UnityEngine.GameObject> fxList = gm.resourcePool.getNextObject("charge end", healthList.Count);
                for (int i = 0; i < healthList.Count; i++)
                {
                    fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(healthList[i].point));
                }

                yield return new UnityEngine.WaitForSeconds(0.7f);

                for (int i = 0; i < healthList.Count; i++)
                {
                    Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, healthList[i]);
                    // damageData starts from the event center's defaults, and only power is
                    // overridden with the configured damage.
                    damageData["power"] = damage;

                    // Every damage coroutine is started, but only the last is waited on; with
                    // three full-hp targets, the first two run alongside the third while this
                    // method waits for the third.
                    if (i == healthList.Count - 1)
                    {
                        yield return gm.StartCoroutine(healthList[i].takeDamage(_chessman, damageData));
                    }
                    else
                    {
                        gm.StartCoroutine(healthList[i].takeDamage(_chessman, damageData));
                    }
                }
            }

            if (hurtList != null && hurtList.Count > 0)
            {
                List<UnityEngine.GameObject> fxList = gm.resourcePool.getNextObject("circular light", hurtList.Count);
                for (int i = 0; i < hurtList.Count; i++)
                {
                    fxList[i].placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(hurtList[i].point));
                }

                yield return new UnityEngine.WaitForSeconds(0.7f);

                // The lights are stopped once the 0.7 second wait ends, before any hp is added.
                for (int i = 0; i < fxList.Count; i++)
                {
                    fxList[i].GetComponent<UnityEngine.ParticleSystem>().Stop();
                }

                for (int i = 0; i < hurtList.Count; i++)
                {
                    // heal is added to hp and shown as a Heal-style number at the chessman's board
                    // position.
                    hurtList[i].hp += heal;

                    GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
                    number.transform.localPosition = gm.bf.pointToLocalPosition(hurtList[i].point);
                    number.label.text = string.Format("{0}", heal);
                    number.jump();
                }
            }
        }

        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }
}
