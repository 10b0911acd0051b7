// Stand-in for NGUI's controls: buttons, toggles, inputs, bars, tables, grids and scroll views. They
// answer the event messages (OnClick, OnDrag) that UICamera sends, as NGUI's do.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Enabled with its collider on; setting it turns the collider on or off.</summary>
	public virtual bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			// Here a button with no collider counts as enabled. NGUI's getter returns false unless
			// an enabled collider or 2D collider is present.
			return enabled && (col == null || col.enabled);
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIButtonScale : MonoBehaviour { }

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
}

public class UIToggle : UIWidgetContainer
{
	static readonly List<UIToggle> all = new List<UIToggle>();
	public static UIToggle current;
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in all) if (t != null && t.group == group && t.mValue) return t;
		return null;
	}

	void Awake() { all.Add(this); }
	void OnDestroy() { all.Remove(this); }

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			if (value && group != 0)
				foreach (UIToggle t in all.ToArray()) if (t != this && t != null && t.group == group) t.value = false;
			mValue = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	void OnClick()
	{
		if (enabled) value = group == 0 ? !value : true;
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value ?? "";
			UIInput previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar { }

public class UITable : UIWidgetContainer
{
	public bool repositionNow;

	/// <summary>Lays the children out top-down by name order, as a one-column table.</summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> children = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) children.Add(t);
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		float y = 0f;
		foreach (Transform t in children)
		{
			t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
			UIWidget w = t.GetComponent<UIWidget>();
			y -= w != null ? w.height : 0f;
		}
	}

	void LateUpdate()
	{
		if (repositionNow) Reposition();
	}
}

public class UIGrid : UIWidgetContainer
{
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
}

public class UIScrollView : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public UIScrollBar verticalScrollBar;

	/// <summary>Moves the content: the panel's transform one way and its clip offset the other.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
		if (panel.onClipMove != null) panel.onClipMove(panel);
	}

	/// <summary>
	/// Drag here moves only by delta.y, with no momentum, spring or bounds, and ignores dragEffect.
	/// NGUI's scroll view applies its movement limits and momentum.
	/// </summary>
	public void Drag(Vector2 delta) { MoveRelative(new Vector3(0f, delta.y, 0f)); }

	public void Scroll(float delta) { MoveRelative(new Vector3(0f, delta, 0f)); }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(delta);
	}
}

public class UIAnchor : MonoBehaviour { }
