using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Part of the start: what the engine's scene files did, done in code. A scene's objects are made
/// here from the game's own classes; the interface pieces a script refers to (widgets, controls,
/// plain objects and transforms, sounds) are filled in as children named after the field, so a
/// script's field "passButton" is the object "passButton" under it. The game's own components
/// are put in by the scene builders themselves.
/// </summary>
public static class SceneKit
{
	public static GameObject child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	/// <summary>
	/// A child with the component, its interface pieces filled in; a control gets a collider so it
	/// takes touches.
	/// </summary>
	public static T add<T>(Transform parent, string name) where T : Component
	{
		return (T)add(typeof(T), parent, name);
	}

	public static Component add(Type type, Transform parent, string name)
	{
		return put(child(parent, name), type);
	}

	/// <summary>
	/// Puts the component on the object and fills in its interface pieces.
	/// </summary>
	public static T put<T>(GameObject go) where T : Component
	{
		return (T)put(go, typeof(T));
	}

	public static Component put(GameObject go, Type type)
	{
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (typeof(UIButton).IsAssignableFrom(type) || typeof(UIToggle).IsAssignableFrom(type) || type == typeof(DCUIEventHandler))
		{
			touchable(go);
		}
		wire(c);
		return c;
	}

	public static void touchable(GameObject go)
	{
		if (go.GetComponent<Collider>() == null)
		{
			go.AddComponent<BoxCollider>();
		}
	}

	/// <summary>
	/// Fills every empty public field of c that holds an interface piece.
	/// </summary>
	public static void wire(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(c) as UnityEngine.Object != null)
			{
				continue;
			}
			Type t = f.FieldType;
			if (t == typeof(GameObject))
			{
				f.SetValue(c, child(c.transform, f.Name));
			}
			else if (t == typeof(Transform))
			{
				f.SetValue(c, child(c.transform, f.Name).transform);
			}
			else if (t == typeof(AudioClip))
			{
				f.SetValue(c, new AudioClip { name = f.Name });
			}
			else if (isPiece(t))
			{
				f.SetValue(c, add(t, c.transform, f.Name));
			}
		}
	}

	/// <summary>
	/// The interface's own pieces: NGUI's widgets and controls, the game's button and event
	/// handler, and sound sources.
	/// </summary>
	static bool isPiece(Type t)
	{
		return t == typeof(AudioSource) || t == typeof(DCButton) || t == typeof(DCUIEventHandler)
			|| typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(UIWidget).Assembly && t.Namespace == null && !t.IsAbstract
			&& t != typeof(UIAtlas) && t != typeof(UIFont);
	}
}
