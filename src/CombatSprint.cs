/*
 * At battle start, while its unit is alive, slides the unit in a straight line until the next cell
 * is occupied or off the board, then stuns and damages a living enemy it stopped against.
 * onReceiveEvent picks the direction from the turn counter's parity. performByDirection finds the
 * end cell with findSprintTargetPoint, plays readyPosition and then sprint, and commits the move
 * to the unit controller. It then applies the hit. power and path come from the addon parameters
 * and also fill the localized title and description.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
战斗开始时往指定方向冲刺，造成伤害与牵制
**/
public class CombatSprint : ChessmanComponent, IBattleStart
{
    public enum Path
    {
        Horizontal, Vertical
    }

    private Path path = Path.Horizontal;
    private float power = 2;

	protected override void initParam(Dictionary<string, string> param)
    {
        if (param != null)
        {
            if (param.ContainsKey("power")) power = float.Parse(param["power"]);
            // Enum.Parse is called with ignoreCase true, so "vertical" and "Vertical" both select
            // Path.Vertical; an unknown name throws.
            if (param.ContainsKey("path")) path = (Path)System.Enum.Parse(typeof(Path), param["path"], true);
        }
    }

    public override string getBattleTitle()
    {
        if (path == Path.Horizontal)
            return DCLocalization.instance.Get("battleinfo_combat_sprint_title").Replace("{num}", power.ToString());
        else
            return DCLocalization.instance.Get("battleinfo_combat_sprint_vertical_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization loc = DCLocalization.instance;
        if (path == Path.Horizontal)
            return loc.Get("battleinfo_combat_sprint_desc").Replace("{num}", power.ToString());
        else
            return loc.Get("battleinfo_combat_sprint_vertical_desc").Replace("{num}", power.ToString());
    }

	protected override void _activate()
	{
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
	}

	protected override void _deactivate()
	{
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
	}

    public override bool shouldExecuteEvent(GPEvent e)
    {
        return _chessman.hp > 0;
    }

    // IBattleStart impl
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = _chessman;

        // The turn number is parsed from the on-screen label. Even turns sprint toward +x (or -y
        // when vertical) and odd turns the opposite way, so turn 4 in horizontal mode gives (1,
        // 0).
        if (path == Path.Horizontal)
        {
            if (int.Parse(gm.turnNumberText.text) % 2 == 0) // 玩家回合
            {
                yield return StartCoroutine(performByDirection(gm, c, new Vector3(1, 0)));
            }
            else // 敌人回合
            {
                yield return StartCoroutine(performByDirection(gm, c, new Vector3(-1, 0)));
            }
        }
        else  // Vertical
        {
            if (int.Parse(gm.turnNumberText.text) % 2 == 0) // 玩家回合
            {
                yield return StartCoroutine(performByDirection(gm, c, new Vector3(0, -1)));
            }
            else // 敌人回合
            {
                yield return StartCoroutine(performByDirection(gm, c, new Vector3(0, 1)));
            }
        }
    }

    private IEnumerator performByDirection(GamePlayManager gm, Chessman c, Vector3 direction)
    {
        Chessman hitC = null;
        Vector3 endPoint = findSprintTargetPoint(gm, c.point, direction, out hitC);
		// A unit whose capability filter level equals All counts as no collision: it gets neither
		// stun nor damage, though the sprint still stops before its cell.
		if (hitC != null && hitC.cm.getCapabilityFilterLevel() == (int)UnitController.CapabilityFilterLevel.All)
			hitC = null;
        c.attackingDepth();

        // action 1: 预备动作
        yield return StartCoroutine(readyPosition(gm, c, direction));
        // action 2: 冲刺实现
        yield return StartCoroutine(sprint(gm, c, endPoint));

        // update unitController
        if (endPoint != c.point)
        {
            // The move is committed only after both animations finish, and only if the unit
            // advanced; when the first cell ahead is blocked, endPoint equals the start point and
            // the board is unchanged.
            gm.bf.unitController.moveChessman(c, endPoint);
            gm.bf.unitController.postUnitPositionChange();
        }

        // action 3:  碰撞
        if (hitC != null && c.isEnemy(hitC) && hitC.hp > 0)
        {
            // An ally or a zero-hp unit in the way only stops the sprint. The stun is added before
            // damage starts, with power overriding the default damage data.
            ConditionData stunnedData = new ConditionData();
            stunnedData.name = "Stunned";
            hitC.cm.addCondition(stunnedData, c);
            Hashtable damageData = gm.eventCenter.getDefaultDamageData(c, this, hitC);
            damageData["power"] = power;
            GameObject hitFx = gm.resourcePool.getNextObject("hit");
            hitFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(c.point));
            // takeDamage is started without yielding, so it runs alongside the screen punch and
            // rotation reset below.
            StartCoroutine(hitC.takeDamage(c, damageData));
        }
        
        // action 4: 碰撞后缓冲
        StartCoroutine(gm.uiController.punchScreen(direction.x * 0.1f, direction.y*0.1f)); // 震屏

        // about bug: 因为冲刺的tween控制的是Chessman的位置，而非SpriteFolder的相对位置
        // 故播放动画的时候，要先恢复旋转再播放“搓手掌”的动画
        TweenRotation tweenRotation = TweenRotation.Begin(c.spriteFolder, 0.3f, Quaternion.identity);
        // The sprint spun the sprite folder, so it is eased back to identity over 0.3 seconds, and
        // the 0.5-second wait covers that before depth is reset.
        tweenRotation.ignoreTimeScale = false;
        tweenRotation.method = UITweener.Method.EaseInOut;
        yield return new WaitForSeconds(0.5f);

        c.resetDepth();

    }
    private IEnumerator readyPosition(GamePlayManager gm, Chessman c, Vector3 direction)
    {
        float duration = 0.7f;
        // The wind-up point sits 45 local units behind the unit, opposite the sprint direction. It
        // is reached over 0.7 seconds while the sprite grows to 1.3 times its size.
        Vector3 readyPos = gm.bf.pointToLocalPosition(c.point) - direction * 45;

        TweenScale tweenScale = DCTweenScale.Begin(c.spriteFolder, duration, Vector3.one * 1.3f);
        tweenScale.method = UITweener.Method.EaseOut;

        TweenPosition tween = DCTweenPosition.Begin(c.gameObject, duration, readyPos);
        tween.method = UITweener.Method.EaseOut;

        yield return new WaitForSeconds(duration);
    }

    private IEnumerator sprint(GamePlayManager gm, Chessman c, Vector3 endPoint)
    {
        // 播放烟雾
        GameObject smoke = gm.resourcePool.getNextObject("smoke bulk");
        c.addLoopingFx(smoke);

        Vector3 endPosition = gm.bf.pointToLocalPosition(endPoint);
        float rotateForce;
        // Moving right or downward (lower y) spins at -700; anything else spins at +700.
        if (endPosition.x > c.transform.localPosition.x || endPosition.y < c.transform.localPosition.y)
        {
            // to right
            rotateForce = -700;
        }
        else
        {
            // to left
            rotateForce = 700;
        }

        RotateForever rotateComponent = c.spriteFolder.AddComponent<RotateForever>();
        rotateComponent.force = rotateForce;

        float speed = 300;// pixels per second
        // Duration scales with distance at 300 units per second, so a dash 150 units long takes
        // 0.5 seconds. The sprite scale returns from 1.3 to 1 over the same time.
        float duration = Vector3.Distance(c.transform.localPosition, endPosition) / speed;

        TweenPosition tween = DCTweenPosition.Begin(c.gameObject, duration, endPosition);
        tween.method = UITweener.Method.EaseIn;

        DCTweenScale.Begin(c.spriteFolder, duration, Vector3.one);
        yield return new WaitForSeconds(duration);

        rotateComponent.stop();
        c.removeLoopingFx(smoke);
        smoke.GetComponent<ParticleSystem>().Stop();
    }

    private Vector3 findSprintTargetPoint(GamePlayManager gm, Vector3 fromPoint, Vector3 direction, out Chessman hitC)
    {
        // Steps one cell at a time and returns the last free cell. Example: from (2, 3) moving (1,
        // 0) with (3, 3) empty and (4, 3) occupied, it returns (3, 3) and hitC is the unit at (4,
        // 3); if (3, 3) is occupied, it returns (2, 3).
        hitC = null;
        Vector3 nextPoint= fromPoint;
        for (Vector3 p = nextPoint + direction; !gm.bf.isOutside(p); p += direction) 
        {
            if (!gm.bf.unitController.tryGetChessman(p, out hitC))
            {
                // pass
                nextPoint = p;
            }
            else
            {
                // hit
                return nextPoint;
            }
        }
        return nextPoint;
    }
}
