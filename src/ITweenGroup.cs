/*
 * Names a tween group's target object and receives notice of index changes.
 */
using UnityEngine;

public interface ITweenGroup
{
	GameObject targetGameObject();
	void onIndexChanged(int index);
}
