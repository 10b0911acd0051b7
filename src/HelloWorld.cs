/*
 * On each BattleStart while its unit is alive, performs one element's effect and then advances to
 * the next element in a configurable cycle. The current index selects from elementOrder.
 * onReceiveEvent dispatches to the matching perform method and calls nextState afterwards, and
 * _activate resets the index so each activation starts the cycle over. Wind grants
 * FirstAttackOnce, Fire adds PowerUpOneTurn, Water adds hp directly and Earth adds DefenseOneTurn
 * to living allies, while Ether stuns living enemies. The title shows the current element during
 * battle, and the description lists the whole cycle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Hello world 回合开始的时候效果发动一次，参数可以指定顺序（addon参数配置）
/// 风 所有友方从者先攻一回合 
/// 火 所有友方从者攻击技能攻击方增加（in battle） 
/// 水 所有友方从者回复固定的量（量由addon参数决定，多少都一次性回复，不分职业）
/// 土 所有友方从者受到的伤害减少固定值 
/// 以太 所有敌方单位眩晕1回合
/// </summary>
public class HelloWorld : ChessmanComponent, IBattleStart
{
    public enum Element
    {
        Wind,
        Fire,
        Water,
        Earth,
        Ether
    }

    /// <summary>
    /// Index into elementOrder naming the element the next BattleStart will perform.
    /// </summary>
    private int current = 0;

    /// <summary>
    /// Default cycle of all five elements in declaration order, replaced when an "order" parameter
    /// is given.
    /// </summary>
    private Element[] elementOrder = { Element.Wind, Element.Fire, Element.Water, Element.Earth, Element.Ether };

    /// <summary>
    /// Cached result of getBattleDescription, built on the first request and reused afterwards.
    /// </summary>
    private string description = null;

    //火例如:
    private float additionPower = 1;

    //水例如:
    private float heal = 1;

    //土例如:
    private float reduceAmount = 1;

    protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("order"))
            {
                // The order value is a comma-separated list of element names, parsed
                // case-sensitively by Enum.Parse. "Water,Ether" gives a two-step cycle that
                // alternates healing and stunning, names may repeat, and an unknown name throws.
                string[] elements = param["order"].Split(',');
                elementOrder = new Element[elements.Length];
                for (int i = 0; i < elements.Length; ++i)
                {
                    elementOrder[i] = (Element)System.Enum.Parse(typeof(Element), elements[i]);
                }
            }

            if (param.ContainsKey("additionPower"))
                additionPower = float.Parse(param["additionPower"]);

            if (param.ContainsKey("heal"))
                heal = float.Parse(param["heal"]);

            if (param.ContainsKey("reduceAmount"))
                reduceAmount = float.Parse(param["reduceAmount"]);
        }
    }

    public override string getBattleTitle()
    {
        DCLocalization loc = DCLocalization.instance;
        // Outside battle only the generic title is returned, so current is not read.
        if (false == _chessman.inBattle)
        {
            return loc.Get("battleinfo_hello_world_title");
        }
        switch (elementOrder[current])
        {
            case Element.Wind:
                return loc.Get("battleinfo_hello_world_title_wind");

            case Element.Fire:
                return loc.Get("battleinfo_hello_world_title_fire");

            case Element.Water:
                return loc.Get("battleinfo_hello_world_title_water");

            case Element.Earth:
                return loc.Get("battleinfo_hello_world_title_earth");

            // Ether shares the default branch, so any value outside the declared names also shows
            // the ether title.
            case Element.Ether:
            default:
                return loc.Get("battleinfo_hello_world_title_ether");
        }
    }

    public override string getBattleDescription() 
    {
        // The first call builds and stores the text and later calls return it unchanged, so the
        // parameter values in effect at that first call are the ones shown.
        if (string.IsNullOrEmpty(description))
        {
            DCLocalization loc = DCLocalization.instance;
            // Slot 0 holds the header and slot i + 1 the line for elementOrder[i]; with the
            // default five-element order the result is six lines joined by newlines.
            string[] descriptions = new string[elementOrder.Length + 1];
            descriptions[0] = loc.Get("battleinfo_hello_world_desc");
            for (int i = 0; i < elementOrder.Length; ++i)
            {
                switch (elementOrder[i])
                {
                    case Element.Wind:
                        string firstAttack = loc.Get("battleinfo_firstattack_once_title");
                        descriptions[i + 1] = loc.Get("battleinfo_hello_world_wind").Replace("{first_attack_once}", firstAttack);
                        break;

                    case Element.Fire:
                        descriptions[i + 1] = loc.Get("battleinfo_hello_world_fire").Replace("{power}", additionPower.ToString());
                        break;

                    case Element.Water:
                        descriptions[i + 1] = loc.Get("battleinfo_hello_world_water").Replace("{heal}", heal.ToString());
                        break;

                    case Element.Earth:
                        // The Earth line embeds the localized one-turn defense title, with
                        // reduceAmount substituted for its {num}.
                        string defense = loc.Get("battleinfo_defense_oneturn_title").Replace("{num}", reduceAmount.ToString());
                        descriptions[i + 1] = loc.Get("battleinfo_hello_world_earth").Replace("{defense_oneturn}", defense);
                        break;

                    case Element.Ether:
                    default:
                        descriptions[i + 1] = loc.Get("battleinfo_hello_world_ether");
                        break;
                }
            }

            description = string.Join("\n", descriptions);
        }

        return description;
    }

    protected override void _activate()
    {
        // Each activation restarts the cycle at its first entry.
        current = 0;
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        return _chessman.hp > 0;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;

        // Any element not matched falls through to Ether via the default branch.
        switch (elementOrder[current])
        {
            case Element.Wind:
                yield return StartCoroutine(performWind(gm));
                break;

            case Element.Fire:
                yield return StartCoroutine(performFire(gm));
                break;

            case Element.Water:
                yield return StartCoroutine(performWater(gm));
                break;

            case Element.Earth:
                yield return StartCoroutine(performEarth(gm));
                break;

            case Element.Ether:
            default:
                yield return StartCoroutine(performEther(gm));
                break;
        }

        // Advancing only after the effect finishes means getBattleTitle shows the running element
        // during the effect and the next one afterwards.
        nextState();
    }

    private IEnumerator performWind(GamePlayManager gm)
    {
        // The single 0.5-second wait is reused after the cast animation and after the revert.
        WaitForSeconds delay = new WaitForSeconds(0.5f);

        // action 1: 授予“先攻一次”能力
        _chessman.attackingDepth();

        // Each perform method raises the unit's drawing depth first and restores it through the
        // resetDepth callback of revertSpriteFolder at the end.
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
        yield return delay;

        GameObject fx = gm.resourcePool.getNextObject("storm aura");
        // The storm effect is placed at board cell (2, 2) rather than on the unit.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new Vector3(2, 2))); //offset增减保证这个效果的显示
        // Allies get FirstAttackOnce only after the 3.5-second storm wait has passed.
        yield return new WaitForSeconds(3.5f);

        // action 2: 添加到用户列表
        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        //移除击败的目标
        allies = gm.bf.unitController.filterZeroHp(allies);
        // filterZeroHp may return null; then no condition is added, but the sprite still reverts.
        if (null != allies)
        {
            for (int i = 0; i < allies.Count; ++i)
            {
                // 添加先制攻击condition
                ConditionData d = new ConditionData();
                d.name = "FirstAttackOnce";
                allies[i].cm.addCondition(d, _chessman);
            }
        }

        _chessman.revertSpriteFolder(0.5f, _chessman.resetDepth);
        yield return delay;
    }

    private IEnumerator performFire(GamePlayManager gm)
    {
        // action 1
        _chessman.attackingDepth();

		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));


        GameObject fx = gm.resourcePool.getNextObject("fire circle 01");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        // The fire ring is placed on the unit. After one second a ground impact effect lands on
        // each living ally, and the power-up follows half a second later.
        yield return new WaitForSeconds(1);

        // action 2: 添加到用户列表
        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        //移除击败的目标
        allies = gm.bf.unitController.filterZeroHp(allies);
        if (null != allies && allies.Count > 0)
        {
            List<GameObject> fxList = gm.resourcePool.getNextObject("ground impact", allies.Count);
            for (int i = 0; i < allies.Count; ++i)
            {
                fxList[i].placeIn(gm.bf.effectFolder, allies[i].transform.localPosition);
            }
            yield return new WaitForSeconds(0.5f);

            // action 3: featuring 汇集了自己火之力量帮助盟友发动强力攻击
            for (int i = 0; i < allies.Count; ++i)
            {
                // 添加攻击力上升
                ConditionData d = new ConditionData();
                // PowerUpOneTurn receives the bonus as a string parameter named additionPower;
                // with the default of 1, each living ally gets "1".
                d.name = "PowerUpOneTurn";
                d.param = new Dictionary<string, string>();
                d.param["additionPower"] = additionPower.ToString();
                allies[i].cm.addCondition(d, _chessman);
            }
        }
        // fx exists whether or not any ally was found, so it is stopped on both paths.
        fx.GetComponent<ParticleSystem>().Stop();
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new WaitForSeconds(0.21f);
    }

    private IEnumerator performWater(GamePlayManager gm)
    {
        // action 1
        _chessman.attackingDepth();

		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));


        GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        // Water and Earth share the same cast effect and 0.9-second pause; they differ in the
        // per-ally effect and in what they grant.
        yield return new WaitForSeconds(0.9f);

        // action 2: 添加到用户列表
        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        //移除击败的目标
        allies = gm.bf.unitController.filterZeroHp(allies);
        if (null != allies && allies.Count > 0)
        {
            List<GameObject> fxList = gm.resourcePool.getNextObject("splash big", allies.Count);
            for (int i = 0; i < allies.Count; ++i)
            {
                fxList[i].placeIn(gm.bf.effectFolder, allies[i].transform.localPosition);
            }
            yield return new WaitForSeconds(0.5f);

            // action 3: 这是从者的愤怒，愿正义的刃揭开虚伪杀死他们。
            for (int i = 0; i < allies.Count; ++i)
            {
                // 恢复指定生命值
                allies[i].hp += heal;

                // 显示回复值
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
                number.transform.localPosition = gm.bf.pointToLocalPosition(allies[i].point);
                number.label.text = String.Format("{0}", heal);
                number.jump();
            }
        }

        fx.GetComponent<ParticleSystem>().Stop();
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new WaitForSeconds(0.21f);
    }


    private IEnumerator performEarth(GamePlayManager gm)
    {
        // action 1
        _chessman.attackingDepth();

		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

        GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.9f);

        // action 2: 添加到用户列表
        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        
        //移除击败的目标
        allies = gm.bf.unitController.filterZeroHp(allies);
        if (null != allies && allies.Count > 0)
        {
            List<GameObject> fxList = gm.resourcePool.getNextObject("toon bonk", allies.Count);
            for (int i = 0; i < allies.Count; ++i)
            {
                fxList[i].placeIn(gm.bf.effectFolder, allies[i].transform.localPosition);
            }
            yield return new WaitForSeconds(0.5f);

            // action 3: 战士们，请按住你的盾牌！
            for (int i = 0; i < allies.Count; ++i)
            {
                ConditionData d = new ConditionData();
                d.name = "DefenseOneTurn";
                d.param = new Dictionary<string, string>();
                // DefenseOneTurn receives reduceAmount as a string parameter.
                d.param["reduceAmount"] = reduceAmount.ToString();
                allies[i].cm.addCondition(d, _chessman);
            }
        }

        fx.GetComponent<ParticleSystem>().Stop();
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new WaitForSeconds(0.21f);
    }

    private IEnumerator performEther(GamePlayManager gm)
    {   
        // action 1
        _chessman.attackingDepth();

		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));


        GameObject fx = gm.resourcePool.getNextObject("darkball01");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(1.5f);

        // action 2: 添加到用户列表
        DCPlayer.Camp enemyCamp = gm.getPlayer(_chessman.camp).againstCamp;
        List<Chessman> enemies = gm.bf.unitController.getChessmanList(enemyCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        //移除击败的目标
        enemies = gm.bf.unitController.filterZeroHp(enemies);
        if (null != enemies && enemies.Count > 0)
        {
            for (int i = 0; i < enemies.Count; ++i)
            {
                // 添加眩晕
                ConditionData d = new ConditionData();
                d.name = "Stunned";
                enemies[i].cm.addCondition(d, _chessman);
            }
        }

        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        // The 0.21-second wait lets the 0.2-second revert finish before the caller continues.
        yield return new WaitForSeconds(0.21f);
    }

    public Element getCurrentElement()
    {
        // Reports the element the next activation will perform.
        return elementOrder[current];
    }

    public void setCurrent(int index)
    {
        current = index;
        // An index at or past the end logs an error and falls back to 0, so with five elements
        // setCurrent(5) leaves current at 0.
        if (index >= elementOrder.Length)
        {
            Debug.LogError("[HelloWorld] set current index failed. " + index);
            current = 0;
        }
    }

    private void nextState()
    {
        // Wraps around the order: with five elements, current 4 becomes 0.
        current = (current + 1) % elementOrder.Length;
    }
}
