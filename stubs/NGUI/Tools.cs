// Stand-in for NGUI's helpers: EventDelegate (callbacks kept in lists and run in order, one-shot ones
// dropped after they run), NGUITools and BetterList.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// A callback on a behaviour is kept as target and method name, so Instantiate points it at the copy.
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		if (call == null) return;
		MonoBehaviour target = call.Target as MonoBehaviour;
		if (target != null && !call.Method.Name.Contains("<"))
		{
			mTarget = target;
			mMethodName = call.Method.Name;
		}
	}

	Callback callback
	{
		get
		{
			if (mCallback == null && mTarget != null)
			{
				MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
			}
			return mCallback;
		}
	}

	public bool Execute()
	{
		Callback c = callback;
		if (c == null) return false;
		c();
		return true;
	}

	public override bool Equals(object obj)
	{
		Callback other = obj as Callback;
		if (other != null) return callback == other;
		EventDelegate del = obj as EventDelegate;
		return del != null && callback == del.callback;
	}
	public override int GetHashCode() { return callback != null ? callback.GetHashCode() : 0; }

	// Runs the callbacks that the list holds when the call comes: one that a callback sets or adds waits for the next call.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) { list.Remove(null); continue; }
			if (!list.Contains(del)) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
	public static void SetActiveSelf(GameObject go, bool state) { if (go.activeSelf != state) go.SetActive(state); }

	/// <summary>Activates the object and every child below it, or deactivates the object.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (!go) return;
		if (state)
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
		else go.SetActive(false);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}

	/// <summary>The stand-in device has no speaker.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return null; }

	/// <summary>Colliders have no size on the stand-in device.</summary>
	public static void UpdateWidgetCollider(GameObject go) { }
}

public class BetterList<T>
{
	readonly List<T> items = new List<T>();
	public int size { get { return items.Count; } }
	public T this[int i] { get { return items[i]; } set { items[i] = value; } }
	public void Add(T item) { items.Add(item); }
	public void Clear() { items.Clear(); }
	public void Sort(Comparison<T> comparer) { items.Sort(comparer); }
}
