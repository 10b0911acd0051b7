/*
 * One boolean query reporting whether combat is disabled for the implementer.
 */
using UnityEngine;

public interface IDisableCombat {
	bool combatDisabled();
}
