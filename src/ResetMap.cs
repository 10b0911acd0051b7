/*
 * Battle-end component that rebuilds the board around one tagged unit. When the unit on its square
 * is alive and carries the configured tag, it shows an optional message, removes every other unit,
 * all castles and all enchantments, moves the tagged unit to a configured point, then places the
 * enchantments and units listed in its parameters. List entries are semicolon-separated records of
 * camp,id,x,y, and moveTo is x,y. The steps run in a fixed order as coroutines on the
 * GamePlayManager, so the board is cleared before new pieces arrive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResetMap : ChessmanComponent, IBattleEnd
{
    string[] unitsInfo;
    string[] enchantmentInfo;

    /// <summary>
    /// Without a moveTo parameter this stays Vector3.zero, the point (0,0).
    /// </summary>
    Vector3 moveTo;
    string message;
    string targetTag = null;

    #region override
    protected override void initParam(Dictionary<string, string> param)
    {
        if (param == null)
        {
            return;
        }
    
        if (param.ContainsKey("tag"))
        {
            targetTag = param["tag"];
        }

        // Get moveTo
        if (param.ContainsKey("moveTo"))
        {
            string[] point = param["moveTo"].Split(',');
            // Only the first two comma-separated parts are read, as integer column and row; e.g.
            // "2,3" gives the point (2,3).
            moveTo = new Vector3(int.Parse(point[0]), int.Parse(point[1]));
        }

        // Get unitsInfo
        if (param.ContainsKey("units") && !string.IsNullOrEmpty(param["units"]))
        {
            // Each semicolon-separated entry is parsed later as camp,id,x,y.
            unitsInfo = param["units"].Split(';');
        }

        // Get enchantmentInfo
        if (param.ContainsKey("enchantments") && !string.IsNullOrEmpty(param["enchantments"]))
        {
            enchantmentInfo = param["enchantments"].Split(';');
        }

        // Get message
        if (param.ContainsKey("message") && !string.IsNullOrEmpty(param["message"]))
        {
            message = param["message"];
        }
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        string format = loc.Get("tag_format");
        // The tag name is localized and wrapped by the tag_format string before it replaces {tag}
        // in the description.
        string target = string.Format(format, loc.Get(targetTag));
        string key = loc.Get("dungeon_reset_map");
        key = key.Replace("{tag}", target);
        return key;
    }

    protected override void _activate()
    {
        GamePlayManager gp = GamePlayManager.instance;
        gp.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gp = GamePlayManager.instance;
        gp.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        GamePlayManager gp = GamePlayManager.instance;
        Chessman c = null;
        // Only a living occupant carrying targetTag triggers the reset; an empty square or a dead
        // unit leaves the map untouched.
        if (gp.bf.unitController.tryGetChessman(_componentContainer.point, out c))
        {
            if (c.hp > 0)
            {
                if (c.hasTag(targetTag))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman target = gm.bf.unitController.getChessman(_componentContainer.point);

        // Coroutines started on the GamePlayManager belong to its object, not to this component's.
        yield return gm.StartCoroutine(flow(gm, target));
    }
    #endregion override

    IEnumerator flow(GamePlayManager gm, Chessman target)
    {
        // Order matters: message, then removal of other units and castles, then enchantments, then
        // the move, so moveTo and the listed pieces land on an emptied board.
        yield return gm.StartCoroutine(showDialog(gm));

        GameObject fx = gm.resourcePool.getNextObject("magic aura c blue");
        fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(target));
        yield return new WaitForSeconds(1.5f);

        yield return gm.StartCoroutine(removeOtherUnits(gm, target));

        gm.bf.enchantmentController.clearEnchantments();

        yield return gm.StartCoroutine(moveTargetUnit(gm, target));

        initEnchantments(gm);
        yield return gm.StartCoroutine(initUnits(gm));
    }


    IEnumerator removeOtherUnits(GamePlayManager gm, Chessman target)
    {
        // The list is walked backward so RemoveAt keeps unvisited indices valid. The target, and
        // any unit holding ReturnLeaderPositionOnBattleEnd, are taken out of the list: the target
        // stays on the board and the latter is sent back to its leader position rather than made
        // to leave.
        List<Chessman> units = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
        for (int i = units.Count-1; i >= 0; i--)
        {
            if (units[i] == target)
            {
                units.RemoveAt(i);
                continue;
            }

            // Every other unit drops to 0 hp and starts its disappear animation without waiting,
            // so all vanish together.
            units[i].hp = 0;
            gm.StartCoroutine(units[i].playSpriteFolderAnimation("chessman disappear", true));
            gm.resourcePool.getNextObject("drop").placeIn(gm.bf.effectFolder, units[i].transform.localPosition);
            ReturnLeaderPositionOnBattleEnd returnComponent = null;
            if (tryGetLeaderComponent(units[i],out returnComponent))
            {
                gm.StartCoroutine(returnComponent.moveToLeaderPosition(gm, units[i].point));
                units.RemoveAt(i);
            }
        }
        // After one shared 1.5 s wait the remaining units run forceLeaveFlow in parallel, then
        // unit order and positions are refreshed and, half a second later, castles are cleared.
        yield return new WaitForSeconds(1.5f);
        for (int i = 0; i < units.Count; i++)
        {
            gm.StartCoroutine(units[i].forceLeaveFlow());
        }
        gm.bf.unitController.sortByOrder();
        gm.bf.unitController.postUnitPositionChange();
        yield return new WaitForSeconds(0.5f);
        gm.bf.castleController.clearCastles();
    }

    /// <summary>
    /// move target unit to certain location
    /// </summary>
    /// <param name="gm"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    IEnumerator moveTargetUnit(GamePlayManager gm, Chessman target)
    {
        // The unit disappears, is placed at moveTo's local position and reappears; only afterwards
        // is its board point updated in the unit controller and the position change posted.
        target.attackingDepth();
        yield return gm.StartCoroutine(target.playSpriteFolderAnimation("chessman disappear", false));
        var targetPosition = gm.bf.pointToLocalPosition(moveTo);
        GameObject fx = gm.resourcePool.getNextObject("drop");
        fx.placeIn(gm.bf.effectFolder, targetPosition);
        target.transform.localPosition = targetPosition;
        yield return gm.StartCoroutine(target.playSpriteFolderAnimation("chessman appear", true));

        gm.bf.unitController.moveChessman(target, moveTo);
        gm.bf.unitController.postUnitPositionChange();
    }

    void initEnchantments(GamePlayManager gm)
    {
        if (enchantmentInfo == null || enchantmentInfo.Length == 0)
        {
            return;
        }

        ResourceLoader rl = ResourceLoader.instance;
        for (int i = 0; i < enchantmentInfo.Length; ++i)
        {
            // Entry format camp,id,x,y, e.g. "Dungeon,e1,1,2" places enchantment e1 for the
            // Dungeon at (1,2); entries that fail canPlaceOn are skipped.
            string[] info = enchantmentInfo[i].Split(',');
            DCPlayer.Camp camp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), info[0]);
            string id = info[1];
            Vector3 p = new Vector3(int.Parse(info[2]), int.Parse(info[3]));
            EnchantmentData data = rl.getEnchantmentData(id);

            if (gm.bf.enchantmentController.canPlaceOn(data, p))
            {
                Enchantment e = Enchantment.createEnchantment(data, gm.bf.enchantmentFolder, gm.bf.pointToLocalPosition(p), camp);
                gm.bf.enchantmentController.placeOn(e, p);
                // show is started without being awaited, so the listed enchantments are all placed
                // in this pass and animate together.
                gm.StartCoroutine(e.show());
            }
        }
    }

    IEnumerator initUnits(GamePlayManager gm)
    {
        if (unitsInfo == null || unitsInfo.Length == 0)
        {
            yield break;
        }

        ResourceLoader rl = ResourceLoader.instance;
        for (int i = 0; i < unitsInfo.Length; ++i)
        {
            string[] info = unitsInfo[i].Split(',');
            DCPlayer.Camp camp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), info[0]);
            string id = info[1];
            Vector3 point = new Vector3(int.Parse(info[2]), int.Parse(info[3]));
            ChessmanData data = rl.getChessmanData(id);

            // Units are placed one at a time; an entry whose point the enchantments reject for
            // this data and camp is skipped.
            if (gm.bf.enchantmentController.validateSummonWithEnchantment(point, data, camp))
            {
                Chessman c = ChessmanFactory.instance.createChessman(data, gm.bf.unitFolder, camp);
                NGUITools.SetActiveSelf(c.gameObject, true);
                c.handLayout();
                float duration = 0.6f;
                // point is set before the falling tween toward that square; the summon effect
                // plays when the tween finishes.
                c.point = point;

                TweenSet tSet = gm.uiController.fallingChessman(c, point);
                tSet.onFinished += delegate
                {
                    GameObject fx = gm.resourcePool.getNextObject(c.summonEffect);
                    fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point));
                };
                // A fixed 0.6 s wait covers the fall before the unit is added to the board.
                yield return new WaitForSeconds(duration);

                // On success the unit enters the battlefield, chests react and a
                // DidEnterBattlefield event carrying the unit is pushed; on failure it shakes, a
                // dead effect plays and its object is destroyed.
                if (gm.bf.unitController.tryAddUnit(c, point))
                {
                    c.didEnterBattlefield();
                    yield return gm.bf.chestController.onChessmanEnterBattlefield(c);
                    var didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
                    didEnterData["chessman"] = c;
                    gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, c, didEnterData);
                }
                else
                {
                    // FailSummon
                    c.attackingDepth();
                    yield return gm.StartCoroutine(gm.uiController.shakePosition(c.gameObject, 0.5f));
                    GameObject fx = gm.resourcePool.getNextObject("dead");
                    fx.placeIn(gm.bf.effectFolder, c.transform.localPosition);
                    GameObject.Destroy(c.gameObject);
                    yield return new WaitForSeconds(1.0f);
                }
            }
        }
    }


    IEnumerator showDialog(GamePlayManager gm)
    {
        if (string.IsNullOrEmpty(message))
        {
            yield break;
        }

        gm.uiController.dialogController.showSmallDialog(DCLocalization.instance.Get(message), null, true);
        // WaitForSeconds runs on scaled time, so multiplying by timeScale keeps the dialog up
        // about 1.5 real seconds, e.g. timeScale 2 waits 3 scaled seconds.
        yield return new WaitForSeconds(1.5f * Time.timeScale);
        gm.uiController.dialogController.hideTopDialog();
        yield return new WaitForSeconds(1.0f * Time.timeScale);
    }

    /// <summary>
    /// Returns the first IBattleEnd component of the unit that is a
    /// ReturnLeaderPositionOnBattleEnd; a null or empty component list gives false.
    /// </summary>
    bool tryGetLeaderComponent(Chessman c, out ReturnLeaderPositionOnBattleEnd keyAddon)
    {
        var addonComponents = c.getComponents<IBattleEnd>();
        if (addonComponents == null || addonComponents.Count == 0)
        {
            keyAddon = null;
            return false;
        }

        for (int i=0;i< addonComponents.Count; ++i)
        {
            if (addonComponents[i] is ReturnLeaderPositionOnBattleEnd)
            {
                keyAddon = addonComponents[i] as ReturnLeaderPositionOnBattleEnd;
                return true;
            }
        }

        keyAddon = null;
        return false;
    }
}
