/*
 * When its own chessman enters the battlefield, finds the board points that line up from it,
 * lights them with stars and gives sp to hero leaders. checkLines serves both the live effect and
 * getTipPoints, so tips show the same query the effect uses. supplyFlow starts the star effect
 * without waiting, then plays the caster's attack animation and aura. It adds amount sp to one
 * random leader, and to a second leader when line points were found and there are at least two
 * leaders.
 */
using System.Collections;
using System.Collections.Generic;

public class SPSupply : ChessmanComponent, ISpecialTipAddon, IDidEnterBattlefield
{
    private float amount = 1f;

    public SPSupply()
    {

    }

    public override string getBattleTitle()
    {
        DCLocalization l = DCLocalization.instance;
        return l.Get("battleinfo_sp_supply_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization l = DCLocalization.instance;
        return l.Get("battleinfo_sp_supply_desc").Replace("{num}", amount.ToString());
    }

    public override void onAddToChessman(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAddToChessman(chessman, data, sender);
        // amount stays at 1 when the parameter is missing; float.Parse throws on text that is not
        // a number.
        if (_componentData.param != null && _componentData.param.ContainsKey("amount"))
        {
            amount = float.Parse(_componentData.param["amount"]);
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        // Only the sender is compared; neither the event type nor hp is checked here.
        if (e.sender as Chessman == _chessman)
        {
            GamePlayManager gm = GamePlayManager.instance;

            List<UnityEngine.Vector3> points = checkLines(gm, _chessman.point, null);

            yield return StartCoroutine(supplyFlow(gm, points));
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

    public List<UnityEngine.Vector3> getTipPoints(UnityEngine.Vector3 fromPoint, List<UnityEngine.Vector3> masks)
    {
        return checkLines(GamePlayManager.instance, fromPoint, masks);
    }

    IEnumerator supplyFlow(GamePlayManager gm, List<UnityEngine.Vector3> matchPoints)
    {
        if (matchPoints != null)
        {
            // The caster's own point is removed so that no star is placed under it.
            matchPoints.Remove(_chessman.point);
            gm.StartCoroutine(matchConditionEffect(gm, matchPoints));
        }

        yield return new UnityEngine.WaitForSeconds(0.3f);

        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(UnityEngine.Vector3.zero)));

        UnityEngine.GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new UnityEngine.WaitForSeconds(0.75f);


        // Only the hero camp gives sp; others play the animation with no gain.
        if (_chessman.camp == DCPlayer.Camp.Hero && gm.hero.leader != null && gm.hero.leader.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, gm.hero.leader.Count);
            Chessman target = gm.hero.leader[randomIndex];
            target.sp += amount;

            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
            number.transform.localPosition = gm.bf.getLocalPositionByChessman(target);
            number.label.text = string.Format("{0}", amount);
            number.jump();

            if (matchPoints != null && gm.hero.leader.Count > 1)
            {
                // With two leaders, randomIndex 1 gives otherIndex 0 and randomIndex 0 gives 1;
                // with three leaders and randomIndex 2, otherIndex is 0, so the leader at index 2
                // is never the second pick.
                int otherIndex = (randomIndex == 0) ? 1 : 0;
                Chessman other = gm.hero.leader[otherIndex];
                other.sp += amount;

                GamePlayNumber number2 = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
                number2.transform.localPosition = gm.bf.getLocalPositionByChessman(other);
                number2.label.text = string.Format("{0}", amount);
                number2.jump();
            }
        }

        fx.GetComponent<UnityEngine.ParticleSystem>().Stop();

        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
        yield return new UnityEngine.WaitForSeconds(0.21f);
    }

    IEnumerator matchConditionEffect(GamePlayManager gm, List<UnityEngine.Vector3> points)
    {
        float delay = 0.2f;

        // Points are sorted nearest first, so the stars spread outward from the caster.
        points.Sort((UnityEngine.Vector3 x, UnityEngine.Vector3 y) =>
        {
            return UnityEngine.Vector3.Distance(_chessman.point, x).CompareTo(UnityEngine.Vector3.Distance(_chessman.point, y));
        });

        float minDistance = 0f;
        for (int i = 0; i < points.Count; i++)
        {
            float d = UnityEngine.Vector3.Distance(_chessman.point, points[i]);
            // A 0.2 second wait comes only when the distance grows, so points at equal distance
            // light together; distances 1, 1 and 2 give a wait, two stars, a wait and one star.
            if (d > minDistance)
            {
                minDistance = d;
                yield return new UnityEngine.WaitForSeconds(delay);
            }
            UnityEngine.GameObject fx = gm.resourcePool.getNextObject("soft star");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(points[i]));
        }

        yield return null;
    }

    private List<UnityEngine.Vector3> checkLines(GamePlayManager gm, UnityEngine.Vector3 fromPoint, List<UnityEngine.Vector3> masks)
    {
        // Line length is fixed at 3; masks is passed through as the query's mask and is null for
        // the live effect.
        int length = 3;
        Hashtable param = new Hashtable();
        param.Add("length", length);
        param.Add("mask", masks);
        return PointMakeLine.getAllMatchPoints(gm, fromPoint, param);
    }
}
