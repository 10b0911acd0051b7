/*
 * Disables multi-touch and requests a 60 fps target when this object awakes.
 */
using UnityEngine;

public class InitEnvironment : MonoBehaviour
{
	void Awake()
	{
		Input.multiTouchEnabled = false;
		Application.targetFrameRate = 60;
	}
}
