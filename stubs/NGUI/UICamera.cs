// Stand-in for NGUI's UICamera: the touch of the stand-in device. A touch lands on the named object
// when it is active with an enabled collider, else on fallThrough, and is sent as NGUI sends it:
// OnSelect on press, OnPress down and up (onPress first), OnDrag while moving, OnClick on a release
// that did not drag.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos, delta, totalDelta;
		public GameObject current, pressed, dragged;
	}

	public delegate void BoolDelegate(GameObject go, bool state);

	public static BoolDelegate onPress;
	public static GameObject fallThrough;
	public static MouseOrTouch currentTouch;
	static GameObject mSelected;

	public static Camera currentCamera
	{
		get
		{
			UICamera cam = FindObjectOfType<UICamera>();
			return cam != null ? cam.GetComponent<Camera>() : null;
		}
	}

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject previous = mSelected;
			mSelected = value;
			notify(previous, "OnSelect", false);
			notify(value, "OnSelect", true);
		}
	}

	public static bool IsPressed(GameObject go)
	{
		return currentTouch != null && currentTouch.pressed == go && go != null;
	}

	static void notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>What a touch on this object hits: the object if it can take touches, else fallThrough.</summary>
	public static GameObject Hit(GameObject go)
	{
		if (go != null && go.activeInHierarchy)
		{
			Collider col = go.GetComponent<Collider>();
			if (col != null && col.enabled) return go;
		}
		return fallThrough;
	}

	/// <summary>A finger goes down on the object.</summary>
	public static void TouchDown(GameObject go)
	{
		currentTouch = new MouseOrTouch();
		currentTouch.current = Hit(go);
		currentTouch.pressed = currentTouch.current;
		selectedObject = currentTouch.pressed;
		if (onPress != null) onPress(currentTouch.pressed, true);
		notify(currentTouch.pressed, "OnPress", true);
	}

	/// <summary>The finger moves by delta while down.</summary>
	public static void TouchMove(Vector2 delta)
	{
		if (currentTouch == null) return;
		currentTouch.delta = delta;
		currentTouch.totalDelta += delta;
		currentTouch.dragged = currentTouch.pressed;
		notify(currentTouch.dragged, "OnDrag", delta);
	}

	/// <summary>The finger comes up; a touch that did not drag is a click.</summary>
	public static void TouchUp()
	{
		if (currentTouch == null) return;
		GameObject pressed = currentTouch.pressed;
		if (onPress != null) onPress(pressed, false);
		notify(pressed, "OnPress", false);
		if (currentTouch.dragged == null) notify(pressed, "OnClick", null);
		currentTouch.pressed = null;
		currentTouch.dragged = null;
	}
}
