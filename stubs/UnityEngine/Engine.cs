// Stand-in for the Unity engine's player loop, headless and on virtual time: it keeps the scene's
// objects, sends them Unity's messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy), runs coroutines and Invoke timers, destroys objects at the end of the frame, copies
// objects for Instantiate and loads scenes through the builders that the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>The length of one frame in seconds before Time.timeScale.</summary>
		public const float FrameStep = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;
		static bool inEndOfFrame;

		/// <summary>The scene last loaded.</summary>
		public static string sceneName { get; private set; }
		/// <summary>True once Application.Quit was called.</summary>
		public static bool quitting { get; internal set; }

		// MARK: scenes

		/// <summary>Registers the builder that creates a scene's objects when Application.LoadLevel names it.</summary>
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void loadLevel(string name) { pendingScene = name; }

		/// <summary>Destroys the scene's objects (not DontDestroyOnLoad ones) and builds the named scene.</summary>
		public static void LoadScene(string name)
		{
			pendingScene = null;
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has no scene builder.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad && !go.isAsset) destroyNow(go);
			sceneName = name;
			build();
		}

		// MARK: frames

		/// <summary>Runs one frame: Start, Update, Invoke timers, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Frame()
		{
			Time.advance(FrameStep);
			if (pendingScene != null) LoadScene(pendingScene);

			foreach (Behaviour b in behaviours.ToArray())
				if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed) start(b);
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled && !b.destroyed) callMessage(b, "Update");
			foreach (Behaviour b in behaviours.ToArray())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy) runInvocations(mb);
			}
			foreach (Coroutine c in running.ToArray())
				if (c.ready()) c.advance();
			foreach (Behaviour b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled && !b.destroyed) callMessage(b, "LateUpdate");
			inEndOfFrame = true;
			foreach (Coroutine c in running.ToArray())
				if (c.waitsForEndOfFrame && !c.done) c.advance();
			inEndOfFrame = false;
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
			{
				if (d.Value > Time.time) continue;
				toDestroy.Remove(d);
				if (d.Key) destroyNow(d.Key);
			}
		}

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void RunFor(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / FrameStep - 1e-4f));
			for (int i = 0; i < frames && !quitting; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds or the seconds of unscaled time run out; says whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0f; t < seconds && !quitting; t += FrameStep)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		/// <summary>Destroys every object, forgets the scene and puts time and the random numbers back to their start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) destroyNow(go);
			objects.Clear();
			behaviours.Clear();
			running.Clear();
			toDestroy.Clear();
			pendingScene = null;
			sceneName = null;
			quitting = false;
			Time.reset();
			Random.seed = 0;
		}

		/// <summary>Whether the behaviour still runs a coroutine.</summary>
		public static bool Busy(MonoBehaviour mb) { return !mb.destroyed && mb.coroutines.Count > 0; }

		static void start(Behaviour b)
		{
			b.started = true;
			object result = callMessage(b, "Start");
			IEnumerator routine = result as IEnumerator;
			if (routine != null) ((MonoBehaviour)b).StartCoroutine(routine);
		}

		// MARK: objects

		static bool assetMode;

		/// <summary>Builds an asset (a prefab): objects made while it runs are outside the scene and get no messages.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			bool was = assetMode;
			assetMode = true;
			try { return build(); }
			finally { assetMode = was; }
		}

		internal static void register(GameObject go)
		{
			go.isAsset = assetMode;
			objects.Add(go);
		}

		internal static IEnumerable<Object> findObjects(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !type.IsInstanceOfType(c)) continue;
					Behaviour b = c as Behaviour;
					if (b == null || b.enabled) yield return c;
				}
			}
		}

		/// <summary>The active root objects of the scene.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get { return objects.Where(go => go.transform.parent == null && !go.isAsset && !go.destroyed).ToArray(); }
		}

		internal static Component addComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectValue = go;
			go.components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				behaviours.Add(b);
				if (go.activeInHierarchy) wake(b);
			}
			return c;
		}

		static void wake(Behaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				callMessage(b, "Awake");
			}
			if (b.enabledValue && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				callMessage(b, "OnEnable");
			}
		}

		static void sleep(Behaviour b)
		{
			if (b.onEnableCalled)
			{
				b.onEnableCalled = false;
				callMessage(b, "OnDisable");
			}
		}

		internal static void activeChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			foreach (Transform t in subtree(go.transform))
			{
				if (t != go.transform && !t.gameObject.activeSelf) continue;
				foreach (Component c in t.gameObject.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (now) wake(b);
					else
					{
						sleep(b);
						MonoBehaviour mb = b as MonoBehaviour;
						if (mb != null) mb.StopAllCoroutines();
					}
				}
			}
		}

		static IEnumerable<Transform> subtree(Transform t)
		{
			yield return t;
			foreach (Transform child in t.children.ToArray())
			{
				if (!child.gameObject.activeSelf) continue;
				foreach (Transform d in subtree(child)) yield return d;
			}
		}

		internal static void enabledChanged(Behaviour b)
		{
			if (!b.gameObject.activeInHierarchy) return;
			if (b.enabledValue) wake(b);
			else sleep(b);
		}

		internal static void scheduleDestroy(Object o, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		internal static void destroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<Component> all = new List<Component>();
				foreach (Transform t in allChildren(go.transform)) all.AddRange(t.gameObject.components);
				foreach (Component c in all) { Behaviour b = c as Behaviour; if (b != null) sleep(b); }
				foreach (Component c in all) destroyComponent(c);
				foreach (Transform t in allChildren(go.transform))
				{
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform) { destroyNow(comp.gameObject); return; }
				Behaviour b = comp as Behaviour;
				if (b != null) sleep(b);
				destroyComponent(comp);
				comp.gameObject.components.Remove(comp);
				return;
			}
			callMessage(o, "OnDisable");
			callMessage(o, "OnDestroy");
			o.destroyed = true;
		}

		static IEnumerable<Transform> allChildren(Transform t)
		{
			yield return t;
			foreach (Transform child in t.children.ToArray())
				foreach (Transform d in allChildren(child)) yield return d;
		}

		static void destroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null) { mb.StopAllCoroutines(); mb.invocations.Clear(); }
				if (b.awoken) callMessage(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// MARK: Instantiate

		internal static Object instantiate(Object original, Transform parent)
		{
			Component component = original as Component;
			GameObject source = component != null ? component.gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Dictionary<Object, Object> none = new Dictionary<Object, Object>();
				copyFields(original, copy, none);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = cloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) copyFields(pair.Key, pair.Value, map);
			if (parent != null) clone.transform.SetParent(parent, false);
			foreach (Transform t in allChildren(clone.transform)) t.gameObject.isAsset = false;
			activeChanged(clone, false);
			return component != null ? map[component] : clone;
		}

		static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.isAsset = true;
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = addComponent(go, c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).enabledValue = b.enabledValue;
				map[c] = copy;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = cloneTree(child.gameObject, map);
				childCopy.transform.parentValue = t;
				t.children.Add(childCopy.transform);
			}
			return go;
		}

		/// <summary>Copies what Unity serializes: public and [SerializeField] fields, references into the copied tree pointed at the copies.</summary>
		static void copyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != null && type != typeof(object) && !isEngineBase(type); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!serialized(f)) continue;
					f.SetValue(to, copyValue(f.GetValue(from), f.FieldType, map));
				}
			}
		}

		static bool isEngineBase(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject);
		}

		static bool serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return serializable(f.FieldType);
		}

		static bool serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return serializable(t.GetElementType());
			// A list or array whose elements are lists or arrays passes this check and is copied
			// here, whereas Unity does not serialize nested containers, so its Instantiate does
			// not copy such a field.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && !t.IsGenericType;
		}

		static object copyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			// A null field of a [Serializable] class type stays null in the copy here; Unity's
			// serializer has no null for such classes and gives the clone a new instance.
			if (value == null) return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			if (value is string || type.IsPrimitive || type.IsEnum) return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(copyValue(array.GetValue(i), type.GetElementType(), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in list) copy.Add(copyValue(item, element, map));
				return copy;
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
			// The copy takes the value's runtime type, so a derived instance stays derived;
			// Unity's serializer, without SerializeReference, rebuilds such a field as its
			// declared type.
			object clone = Activator.CreateInstance(value.GetType(), true);
			copyFields(value, clone, map);
			return clone;
		}

		// MARK: messages

		internal static MethodInfo findMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name, logging what it throws as Unity does; returns what it returned.</summary>
		internal static object callMessage(object target, string name, params object[] args)
		{
			MethodInfo m = findMethod(target.GetType(), name);
			if (m == null) return null;
			return invoke(target, m, args);
		}

		internal static object invoke(object target, MethodInfo m, object[] args)
		{
			object[] actual = m.GetParameters().Length == 0 ? null : new object[] { args != null && args.Length > 0 ? args[0] : null };
			try
			{
				return m.Invoke(target, actual);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool sendMessage(GameObject go, string method, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = findMethod(c.GetType(), method);
				if (m == null) continue;
				received = true;
				if (m.GetParameters().Length == 1 && value == null && m.GetParameters()[0].ParameterType.IsValueType)
					invoke(c, m, new object[] { Activator.CreateInstance(m.GetParameters()[0].ParameterType) });
				else
					invoke(c, m, new object[] { value });
			}
			return received;
		}

		internal static Type findType(string name)
		{
			Type type;
			if (types.TryGetValue(name, out type)) return type;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = a.GetType(name);
				if (type != null) break;
			}
			types[name] = type;
			return type;
		}

		// MARK: coroutines and Invoke

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			owner.coroutines.Add(c);
			running.Add(c);
			c.advance();
			return c;
		}

		internal static void finished(Coroutine c)
		{
			running.Remove(c);
			c.owner.coroutines.Remove(c);
		}

		internal static bool endOfFrameNow { get { return inEndOfFrame; } }

		internal sealed class Invocation
		{
			internal readonly string method;
			internal float at;
			internal readonly float repeat;
			internal Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
		}

		static void runInvocations(MonoBehaviour mb)
		{
			foreach (Invocation i in mb.invocations.ToArray())
			{
				if (i.at > Time.time || !mb.invocations.Contains(i)) continue;
				if (i.repeat > 0f) i.at += i.repeat;
				else mb.invocations.Remove(i);
				callMessage(mb, i.method);
				if (mb.destroyed) return;
			}
		}
	}
}
