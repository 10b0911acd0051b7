/*
 * When its own living chessman enters the battlefield, picks a random living enemy near it, swaps
 * places with it in a short animation and then stuns it. swapWithTarget shakes both units and
 * tweens each to the other's spot. It then fires a volley of light balls at the target and adds a
 * Stunned condition. Board points are updated in the unit controller only at the very end, so
 * every pointToLocalPosition call before that still uses the pre-swap points.
 */
using System.Collections;
using System.Collections.Generic;

public class NetherSwap : ChessmanComponent, IDidEnterBattlefield
{
    public NetherSwap()
    {

    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_nether_swap_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_nether_swap_desc");
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    public override bool shouldExecuteEvent(GPEvent e)
    {
        var chessman = e.sender as Chessman;
        return chessman == _chessman && _chessman.hp > 0;
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        var gm = GamePlayManager.instance;
        Chessman target = getTarget(gm);
        // With no eligible enemy, nothing happens beyond a single frame's yield.
        if (target != null)
        {
            yield return StartCoroutine(swapWithTarget(gm, target));
        }
        else
        {
            yield return null;
        }
    }

    private Chessman getTarget(GamePlayManager gm)
    {
        List<Chessman> enemies = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        // Iterates backwards so that removing dead enemies does not skip entries.
        for (int i = enemies.Count - 1; i >= 0; --i)
        {
            if (enemies[i].hp <= 0)
            {
                enemies.RemoveAt(i);
            }
        }

        if (enemies.Count == 0)
        {
            return null;
        }

        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count -
        // 1 can be picked.
        return enemies[UnityEngine.Random.Range(0, enemies.Count)];
    }

    IEnumerator swapWithTarget(GamePlayManager gm, Chessman target)
    {
        // The depth changes keep the two units drawn in a set order while they cross; both are
        // reset once the move ends.
        _chessman.attackingDepth();
        target.movingDepth();

        float shakeDuration = 0.5f;
        // Both shakes run together with the same duration, and only the target's is waited on.
        StartCoroutine(gm.uiController.shakePosition(_chessman.gameObject, shakeDuration));
        yield return StartCoroutine(gm.uiController.shakePosition(target.gameObject, shakeDuration));

        float duration = 0.5f;
        // Both positions come from the unchanged board points, so each unit moves to the other's
        // current spot.
        moveChessman(_chessman, gm.bf.pointToLocalPosition(target.point), duration);
        moveChessman(target, gm.bf.pointToLocalPosition(_chessman.point), duration);

        yield return new UnityEngine.WaitForSeconds(duration);

        _chessman.resetDepth();
        target.resetDepth();

        yield return StartCoroutine(performStunnedEffect(gm, target));

        ConditionData stunnedData = new ConditionData();
        stunnedData.name = "Stunned";
        target.cm.addCondition(stunnedData, _chessman);

        // Only the caster is moved in the unit controller here, and the position change is posted
        // right after.
        gm.bf.unitController.moveChessman(_chessman, target.point);
        gm.bf.unitController.postUnitPositionChange();
    }

    void moveChessman(Chessman c, UnityEngine.Vector3 toPosition, float duration)
    {
        Hashtable param = new Hashtable();
        param["position"] = toPosition;
        param["time"] = duration;
        param["ignoretimescale"] = false;
        param["islocal"] = true;
        // easeInOutBack overshoots slightly before settling on toPosition.
        param["easetype"] = iTween.EaseType.easeInOutBack;
        iTween.MoveTo(c.gameObject, param);
    }

    private IEnumerator performStunnedEffect(GamePlayManager gm, Chessman target)
    {
        // Because the board points are not yet updated, fromPosition is where the caster now
        // stands and toPosition is where the target now stands.
        UnityEngine.Vector3 fromPosition = gm.bf.pointToLocalPosition(target.point);
        UnityEngine.Vector3 toPosition = gm.bf.pointToLocalPosition(_chessman.point);

        UnityEngine.WaitForSeconds delay = new UnityEngine.WaitForSeconds(0.3f);
        int bulletNum = 6;
        // Flight time scales with distance at 720 local units per second, so a distance of 360
        // gives 0.5 seconds.
        float duration = UnityEngine.Vector3.Distance(fromPosition, toPosition) / 720f;

        // Five shots aim at random spots within 64 units of the target, 0.3 seconds apart, and are
        // not waited on; the sixth aims exactly at the target and is waited on.
        for (int i = 0; i < bulletNum - 1; i++)
        {
            gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition + UnityEngine.Random.insideUnitSphere * 64f, duration));
            yield return delay;
        }
        yield return gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition, duration));
    }

    private IEnumerator shotOne(GamePlayManager gm, Chessman target, UnityEngine.Vector3 fromPosition, UnityEngine.Vector3 toPosition, float duration)
    {
        UnityEngine.Vector3[] path = { fromPosition, toPosition };
        UnityEngine.GameObject fx = gm.resourcePool.getNextObject("light ball");
        fx.placeIn(gm.bf.effectFolder, fromPosition);

        Hashtable param = new Hashtable();
        param["position"] = toPosition;
        param["path"] = path;
        param["time"] = duration;
        param["easetype"] = iTween.EaseType.easeInSine;
        param["islocal"] = true;
        param["movetopath"] = false;

        iTween.MoveTo(fx, param);

        yield return new UnityEngine.WaitForSeconds(duration);

        fx.GetComponent<UnityEngine.ParticleSystem>().Stop();

        UnityEngine.GameObject hitFx = gm.resourcePool.getNextObject("hit light");
        hitFx.placeIn(gm.bf.effectFolder, toPosition);

        float punchDuration = 0.5f;
        // The punch pushes the target's sprite a small step along the shot's direction, with the
        // unit direction vector scaled by 0.08.
        UnityEngine.Vector3 offset = (toPosition - fromPosition).normalized * 0.08f;
        iTween.PunchPosition(target.spriteFolder, offset, punchDuration);

        yield return new UnityEngine.WaitForSeconds(punchDuration);
    }
}
