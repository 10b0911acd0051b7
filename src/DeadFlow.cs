using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Units whose hp reached 0 wait here until the flow runs. runDeadFlow takes them one by one:
/// WillDie, which a listener may cancel, then the unit's own death (Chessman.deadFlow: to the
/// graveyard, LeaveBattlefield, DidDie) between WillEnterGraveyard and DidEnterGraveyard, after
/// which it is out of the battle. The events may kill more units, which are resolved in the same
/// run.
/// </summary>
public class DeadFlow : DCBase {
	private List<Chessman> _deadChessmen = new List<Chessman>();
	private List<Hashtable> _damageData = new List<Hashtable>();

	/// <summary>
	/// A unit already waiting is not added again.
	/// </summary>
	public void addDeadChessman(Chessman chessman, Hashtable damageData) {
		if (!_deadChessmen.Contains(chessman)) {
			_deadChessmen.Add(chessman);
			_damageData.Add(damageData);
		}
	}

	public IEnumerator runDeadFlow() {
		GamePlayManager gm = GamePlayManager.instance;
		// Events already pushed, such as DidTakeDamage, run first.
		yield return gm.StartCoroutine(gm.eventCenter.startEvent());
		while (_deadChessmen.Count > 0) {
			Chessman chessman = _deadChessmen[0];
			Hashtable damageData = _damageData[0];
			_deadChessmen.RemoveAt(0);
			_damageData.RemoveAt(0);
			// A unit healed or gone since it was queued does not die.
			if (chessman == null || !chessman.inBattle || chessman.hp > 0) {
				continue;
			}

			Hashtable willDieData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillDie);
			willDieData["attacker"] = damageData["attacker"];
			gm.eventCenter.pushEvent(ChessmanComponent.Type.WillDie, chessman, willDieData);
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			if ((bool)willDieData["canceled"]) {
				continue;
			}

			gm.eventCenter.pushEvent(ChessmanComponent.Type.WillEnterGraveyard, chessman, gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterGraveyard));
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			yield return gm.StartCoroutine(chessman.deadFlow(damageData));
			gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterGraveyard, chessman, gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterGraveyard));
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			// Out of the battle once its death is told, as a sacrifice is: its components and
			// conditions stop, so its auras leave the units around it.
			if (chessman != null) {
				chessman.inBattle = false;
			}
		}
	}
}
