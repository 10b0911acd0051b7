/*
 * Chains lightning from the caster through adjacent enemies, damaging each with power and hopping
 * up to bounce times. getActionArea previews the whole connected group of living enemies that
 * repeated neighbour lookups can reach from the clicked piece. performAnimation moves one pooled
 * particle effect from piece to piece, and each next hop is picked at random among the current
 * piece's living neighbours. Damage coroutines start without being waited on, and the event center
 * runs once after the chain ends.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ImpChainLightning : ComponentImplement {
    private int costSP = -1;
    private float power = 1f;
    private int bounce = 4;
    /// <summary>
    /// performAnimation and placeExplosionEffect reuse this one WaitForSeconds instance, and both
    /// pause 0.3 seconds with it.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(0.3f);
    /// <summary>
    /// The "battleTitleKey" parameter can override this key, so the same implementation can show a
    /// different title.
    /// </summary>
    private string battleTitleKey = "battleinfo_chain_lightning_title";

    public ImpChainLightning() : base() {
    }

    #region implements
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("battleTitleKey"))
                battleTitleKey = param["battleTitleKey"];
            if (param.ContainsKey("actionSP"))
                costSP = int.Parse(param["actionSP"]);
            if (param.ContainsKey("power"))
                power = float.Parse(param["power"]);
            if (param.ContainsKey("bounce"))
                bounce = int.Parse(param["bounce"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get(battleTitleKey);
    }

    public override string getBattleDescription() {
        string s = DCLocalization.instance.Get("battleinfo_chain_lightning_desc");
        // {num-1} is filled with bounce minus one, the hops after the first hit, so the default
        // bounce of 4 shows 3.
        return s.Replace("{power}", power.ToString()).Replace("{num-1}", (bounce - 1).ToString());
    }

    public override string getIconSpriteName() {
        return "action chain lightning";
    }

    public override int getActionSP() {
        return costSP;
    }

    public override bool canDoAction() {
        return GamePlayManager.instance.bf.unitController.canDoOneEnemySkill(_chessman.camp);
    }

    public override List<Vector3> getValidPoints() {
        return GamePlayManager.instance.bf.unitController.getValidPointsForOneEnemySkill(_chessman.camp);
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        GamePlayManager gm = GamePlayManager.instance;

        return this.getAllTargets(gm, fromPoint);
    }

    public override string descriptionForCannotPlayDialog() {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        int sp = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(performAnimation(gm, placeOn));
    }

    /// <summary>
    /// This is a depth-first flood fill: the stack holds pending points and result holds visited
    /// ones. Each popped point is added, and its living near enemies are pushed unless they are
    /// already in result or on the stack, so no point is listed twice. It returns null, not an
    /// empty list, when fromPoint holds no piece under the camp's filter.
    /// </summary>
    private List<Vector3> getAllTargets(GamePlayManager gm, Vector3 fromPoint) {
        List<Vector3> result = new List<Vector3>();

        Chessman chessman = null;
        bool isChessmanGot = false;
        if (_chessman.camp == DCPlayer.Camp.Dungeon)
            isChessmanGot = gm.bf.unitController.tryGetChessman(fromPoint, out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        else
            isChessmanGot = gm.bf.unitController.tryGetChessman(fromPoint, out chessman, UnitController.CapabilityFilterLevel.Regular);
        if (isChessmanGot == false)
            return null;

        Stack<Vector3> used = new Stack<Vector3>();
        used.Push(chessman.point);
        while (used.Count > 0) {
            Vector3 point = used.Pop();
            result.Add(point);
            // Neighbours are looked up around the popped point.
            List<Chessman> cs = getNearTargetsByPoint(gm, point);
            for (int i = 0; i < cs.Count; i++) {
                if (result.Contains(cs[i].point) == false && used.Contains(cs[i].point) == false) {
                    used.Push(cs[i].point);
                }
            }
            cs.Clear();
        }

        used.Clear();
        return result;
    }

    private List<Chessman> getNearTargetsByPoint(GamePlayManager gm, Vector3 fromPoint) {
        // Neighbours are taken with the ImmuneLeaderSkill filter whatever the caster's camp,
        // unlike the first lookup in getAllTargets.
        List<Chessman> result = gm.bf.unitController.getNearEnemies(_chessman.camp, fromPoint, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        // remove deading enemies
        for (int i = result.Count - 1; i >= 0; i--) {
            if (result[i].hp <= 0)
                result.RemoveAt(i);
        }
        return result;
    }

    private IEnumerator performAnimation(GamePlayManager gm, Vector3 targetPoint) {
        // The first leg moves at 960 units per second and every later hop at 480. A 480-unit first
        // leg therefore takes 0.5 s, and the same distance later takes 1 s.
        float speed = 960f;

        Chessman fromChessman = _chessman;
        Chessman targetChessman = gm.bf.unitController.getChessman(targetPoint);

        Vector3 fromPosition = gm.bf.getLocalPositionByChessman(_chessman);

        GameObject lightning = gm.resourcePool.getNextObject("pl eletric 02");
        ParticleSystem particleSystem = lightning.GetComponent<ParticleSystem>();
        // Emission is switched off and old particles are cleared before the pooled effect is
        // moved, then emission is switched back on a frame later. The effect therefore restarts at
        // the caster's position with none of its earlier particles.
        particleSystem.enableEmission = false;
        particleSystem.Clear(true);
        lightning.placeIn(gm.bf.effectFolder, fromPosition);
        yield return new WaitForEndOfFrame();
        particleSystem.enableEmission = true;
        // This runs alongside the chain: the explosion appears at the caster 0.3 s later, while
        // the bolt is already moving.
        gm.StartCoroutine(this.placeExplosionEffect(gm, fromPosition));

        int bounceTimes = 0;
        while (true) {
            Vector3 toPosition = gm.bf.pointToLocalPosition(targetChessman.point);
            float duration = Vector3.Distance(fromPosition, toPosition) / speed;
            speed = 480f;

            DCTweenPosition.Begin(lightning, duration, toPosition);
            yield return new WaitForSeconds(duration);

            // A target that is already dead ends the chain without taking damage.
            if (targetChessman.hp <= 0)
                break;

            Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, targetChessman);
            damageData["power"] = power;
            // The damage coroutine is started but not waited on, so the bolt moves on while the
            // hit resolves.
            gm.StartCoroutine(targetChessman.takeDamage(fromChessman, damageData));

            bounceTimes++;
            // bounce counts hits. With the default of 4 the chain stops after the fourth damaged
            // piece, and a bounce of 1 or less still allows one hit.
            if (bounceTimes >= bounce)
                break;

            List<Chessman> Targets = getNearTargetsByPoint(gm, targetChessman.point);
            if (Targets.Count == 0)
                break;
            else {
                fromChessman = targetChessman;
                fromPosition = gm.bf.pointToLocalPosition(fromChessman.point);
                // Random.Range with ints excludes the upper bound, so every neighbour index can be
                // chosen. A piece hit earlier can be picked again if it is still alive and
                // adjacent.
                targetChessman = Targets[Random.Range(0, Targets.Count)];
            }
        }

        yield return wait;

        lightning.GetComponent<ParticleSystem>().Stop();
        // Event processing starts only after the whole chain has run and the particles have
        // stopped, and the caster waits for it to finish.
        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

    private IEnumerator placeExplosionEffect(GamePlayManager gm, Vector3 position) {
        yield return wait;

        GameObject hitEffect = gm.resourcePool.getNextObject("pl eletric explosion 02");
        hitEffect.placeIn(gm.bf.effectFolder, position);
    }
    #endregion
}
