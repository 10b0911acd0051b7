/*
 * Holds an inspector reference to a dialog controller prefab.
 */
using UnityEngine;

#region TestingPrefabs
public class TestingPrefabs : DCBase
{
	#region Reference
	public	GameObject		dialogControllerPrefab;
	#endregion

	#region Method
	#endregion
}
#endregion
