// Stand-in for the iTween plugin: MoveTo, MoveBy, RotateBy, ShakePosition, PunchPosition and Stop on a
// GameObject, run on the engine's time. Moves follow their path or line at an even pace (easing is
// art, so every ease type moves linearly), shakes and punches end where they began, and
// "oncomplete" is sent by name to "oncompletetarget" with "oncompleteparams" at the end of the tween,
// and of each loop.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInSine, easeOutSine, easeInOutSine, easeInBack, easeInOutBack }
	public enum LoopType { none, loop, pingPong }

	Hashtable args;
	Vector3[] points;
	bool local, rotate, realTime;
	float time, delay, elapsed;
	LoopType loop;

	public static void MoveTo(GameObject target, Hashtable args) { launch(target, args, "move to"); }
	public static void MoveBy(GameObject target, Hashtable args) { launch(target, args, "move by"); }
	public static void RotateBy(GameObject target, Hashtable args) { launch(target, args, "rotate by"); }
	/// <summary>
	/// Shakes and punches keep the object still at its start for their whole time in this stub,
	/// unlike iTween, which moves it about before it settles back.
	/// </summary>
	public static void ShakePosition(GameObject target, Hashtable args) { launch(target, args, "hold"); }
	public static void PunchPosition(GameObject target, Hashtable args) { launch(target, args, "hold"); }
	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args["amount"] = amount;
		args["time"] = time;
		launch(target, args, "hold");
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) Destroy(t);
	}

	static void launch(GameObject target, Hashtable args, string kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.args = (Hashtable)args.Clone();
		t.local = args.ContainsKey("islocal") ? (bool)args["islocal"] : kind != "move to";
		t.realTime = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
		t.delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
		// As in iTween, the loop type may be given as a LoopType or by its name, in any case.
		t.loop = !args.ContainsKey("looptype") ? LoopType.none : args["looptype"] is LoopType ? (LoopType)args["looptype"] : (LoopType)System.Enum.Parse(typeof(LoopType), (string)args["looptype"], true);
		t.rotate = kind == "rotate by";
		Vector3 start = t.rotate ? target.transform.localEulerAngles : t.position;
		if (kind == "move to") t.points = t.pathFrom(start);
		else if (kind == "move by") t.points = new Vector3[] { start, start + (Vector3)args["amount"] };
		else if (kind == "rotate by") t.points = new Vector3[] { start, start + t.xyz(Vector3.zero) * 360f };
		else t.points = new Vector3[] { start, start };
		float length = 0f;
		for (int i = 1; i < t.points.Length; i++) length += Vector3.Distance(t.points[i - 1], t.points[i]);
		t.time = args.ContainsKey("speed") ? length / System.Convert.ToSingle(args["speed"]) : args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
	}

	Vector3 position
	{
		get { return local ? transform.localPosition : transform.position; }
		set { if (local) transform.localPosition = value; else transform.position = value; }
	}

	Vector3 xyz(Vector3 v)
	{
		if (args.ContainsKey("x")) v.x = System.Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = System.Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = System.Convert.ToSingle(args["z"]);
		return v;
	}

	Vector3[] pathFrom(Vector3 start)
	{
		List<Vector3> path = new List<Vector3> { start };
		object p = args["path"];
		if (p is Vector3[]) path.AddRange((Vector3[])p);
		else if (p is Transform[]) foreach (Transform node in (Transform[])p) path.Add(local ? node.localPosition : node.position);
		else if (args["position"] is Transform) path.Add(local ? ((Transform)args["position"]).localPosition : ((Transform)args["position"]).position);
		else path.Add(args.ContainsKey("position") ? (Vector3)args["position"] : xyz(start));
		return path.ToArray();
	}

	void apply(float f)
	{
		float total = 0f;
		for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
		float at = f * total;
		Vector3 v = points[points.Length - 1];
		for (int i = 1; i < points.Length; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (at <= segment && segment > 0f) { v = Vector3.Lerp(points[i - 1], points[i], at / segment); break; }
			at -= segment;
		}
		if (rotate) transform.localEulerAngles = v;
		else position = v;
	}

	void Update()
	{
		float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f) { delay -= dt; return; }
		elapsed += dt;
		if (elapsed < time) { apply(elapsed / time); return; }
		apply(1f);
		if (loop == LoopType.none) Destroy(this);
		else
		{
			elapsed = 0f;
			if (loop == LoopType.pingPong) System.Array.Reverse(points);
		}
		if (args.ContainsKey("oncomplete"))
		{
			GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>A named path of nodes that iTween.GetPath finds while the path's object is enabled.</summary>
public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable() { paths[pathName] = this; }
	void OnDisable() { paths.Remove(pathName); }

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		return paths.TryGetValue(requestedName, out path) ? path.nodes.ToArray() : null;
	}
}
