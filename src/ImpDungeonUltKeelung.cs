/*
 * Gives each living piece of the caster's camp an AbsoluteProtection condition after the pooled
 * ult animation plays. onConfirmPoint takes a snapshot of the living allies before the animation
 * and waits on it. It then adds the protection with the configured damage and a marker flag,
 * pauses 0.5 s, and runs the event center. canDoAction is always true and the whole map is the
 * target area, so the clicked point is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpDungeonUltKeelung : ComponentImplement {
    /// <summary>
    /// This value is passed to the condition as text under "damage", and init overrides it from the
    /// "damage" parameter.
    /// </summary>
    private float damage = 1f;

    public ImpDungeonUltKeelung() : base() {
    }

    #region implements
    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param) {
        base.init(chessman, action, param);
        if (param != null) {
            if (param.ContainsKey("damage"))
                damage = float.Parse(param["damage"]);
        }
    }

    public override bool canDoAction() {
        return true;
    }

    public override List<Vector3> getValidPoints() {
        return GamePlayManager.instance.bf.unitController.getFullMapPoints();
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint) {
        return this.getValidPoints();
    }

    public override IEnumerator onConfirmPoint(Vector3 placeOn) {
        GamePlayManager gm = GamePlayManager.instance;

        // This class has no getActionSP override, so the inherited cost applies; only leaders pay,
        // and only when the cost is positive.
        int sp = getActionSP();
        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
            _chessman.sp -= sp;
        }

        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allies != null) {
            // Removing from the end keeps the remaining indices valid, and allies at 0 hp or below
            // are not protected.
            for (int i = allies.Count - 1; i >= 0; i--) {
                if (allies[i].hp <= 0)
                    allies.RemoveAt(i);
            }
        }

        yield return gm.StartCoroutine(performAnimation(gm));
        addConditions(allies);
        yield return new WaitForSeconds(0.5f);
        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

    private IEnumerator performAnimation(GamePlayManager gm) {
        GameObject o = gm.resourcePool.getNextObject("dungeon utl keelung");
        o.transform.parent = gm.bf.effectFolder;
        o.transform.localScale = Vector3.one;
        // The world position is set to zero after parenting, so the animation sits at the world
        // origin rather than at a board cell.
        o.transform.position = Vector3.zero;

        DungeonUltKeelung ult = o.GetComponent<DungeonUltKeelung>();
        yield return ult.performAnimation(false);
    }

    private void addConditions(List<Chessman> allies) {
        if (allies != null) {
            if (allies.Count > 0) {
                // Every ally passed to addCondition shares this one ConditionData instance.
                ConditionData protectData = new ConditionData();
                protectData.name = "AbsoluteProtection";
                protectData.param = new Dictionary<string, string>();
                protectData.param["damage"] = this.damage.ToString();
                protectData.param["isForRainyKeelung"] = "true";
                for (int i = 0; i < allies.Count; i++) {
                    // A second cast merges into the protection an earlier one gave.
                    List<ILateModifyDamage> protections = allies[i].cm.getConditions<ILateModifyDamage>();
                    // In the code, an ally that already holds an AbsoluteProtection marked
                    // isForRainyKeelung is skipped, so a repeat cast adds no second one.
                    if (protections != null && protections.Exists(p => p is AbsoluteProtection && ((AbsoluteProtection)p).isForRainyKeelung))
                        continue;
                    allies[i].cm.addCondition(protectData, this._chessman);
                }
            }
        }
    }
    #endregion
}
