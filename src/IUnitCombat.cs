/*
 * Combat contract for a unit: range and action area, target lists drawn from combat data or an
 * attacker, damage data per combat target, action animation start, pause, resume and stop, and a
 * coroutine continuing the action with attack data.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 戰鬥中 unit 的行動，抵擋敵人進攻, 計算傷害, 反擊
/// </summary>
public interface IUnitCombat
{
	int getRange();
	List<Vector3> getActionArea(Vector3 fromPoint);
	
	List<Chessman> getTargetList(Hashtable combatData);
	List<Chessman> getCombatTargetList(List<Chessman> targetList);
	List<Chessman> getCounterTargetList(Chessman attacker);
	List<Hashtable> getDamageData(List<Chessman> combatTargetList);
	
	float willActionDelay();
	void startActionAnimation(List<Chessman> combatTargetList);
	void pauseActionAnimation();
	void resumeActionAnimation();
	void stopActionAnimation();
	
	IEnumerator continueAction(List<Chessman> combatTargetList, List<Hashtable> attackData);
	
	bool isCounterCombat();
    bool isAttackCombat();
}
