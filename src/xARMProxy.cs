/*
 * Empty MonoBehaviour that also runs in edit mode through ExecuteInEditMode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class xARMProxy : MonoBehaviour {
	public xARMProxy(){}
}
