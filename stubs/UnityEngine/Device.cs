// Stand-in for the device's screen and touch: the player types commands on standard input and the
// frame loop runs them in order. Time moves only while a command runs, so a script of commands
// plays the same way each time.
//   click PATH        tap the object (down, a frame, up, a frame)
//   press PATH        hold the object for a second, then let go (a long press)
//   drag PATH DX DY   press the object, move the finger by DX, DY, let go
//   type PATH TEXT    put TEXT into the input field at PATH
//   wait SECONDS      run the game for that many seconds
//   screen            print the active objects with their labels' text and sprites' names
//   quit              stop
// PATH is a GameObject's path from its scene root, as Transform.Find takes it ("Root/Panel/Button").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Device
	{
		/// <summary>Loads the scene, then runs the commands read from input until quit or its end.
		/// At the end of input it goes on running while keepRunning says so (a test chain to its end).</summary>
		public static void Run(string scene, TextReader input, TextWriter output, Func<bool> keepRunning)
		{
			Application.LoadLevel(scene);
			Engine.Frame();
			string line;
			while (!Engine.quitting && (line = input.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				output.WriteLine("> " + line.Trim());
				if (!Execute(line, output)) return;
			}
			while (keepRunning != null && keepRunning() && !Engine.quitting) Engine.Frame();
		}

		/// <summary>Runs one command; false once the player quits.</summary>
		public static bool Execute(string line, TextWriter output)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string verb = words[0];
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (verb)
			{
				case "quit":
					return false;
				case "wait":
					Engine.RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
					return true;
				case "screen":
					output.Write(Screenshot());
					return true;
				case "click":
				case "press":
					return touch(rest, output, verb == "press" ? 1f : 0f, Vector2.zero);
				case "drag":
					string[] parts = rest.Split(' ');
					if (parts.Length < 3) { output.WriteLine("drag needs PATH DX DY"); return true; }
					Vector2 delta = new Vector2(float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture), float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
					return touch(string.Join(" ", parts.Take(parts.Length - 2)), output, 0f, delta);
				case "type":
					int space = rest.IndexOf(' ');
					GameObject field = Find(space < 0 ? rest : rest.Substring(0, space));
					UIInput input = field != null ? field.GetComponent<UIInput>() : null;
					if (input == null) { output.WriteLine("no input field at " + rest); return true; }
					input.value = space < 0 ? "" : rest.Substring(space + 1);
					Engine.Frame();
					return true;
				default:
					output.WriteLine("unknown command: " + verb + " (click, press, drag, type, wait, screen, quit)");
					return true;
			}
		}

		static bool touch(string path, TextWriter output, float hold, Vector2 delta)
		{
			GameObject go = Find(path);
			if (go == null) output.WriteLine("no object at " + path);
			else if (UICamera.Hit(go) != go) output.WriteLine("nothing to touch at " + path);
			UICamera.TouchDown(go);
			Engine.Frame();
			if (hold > 0f) Engine.RunFor(hold);
			if (delta != Vector2.zero)
			{
				const int steps = 10;
				for (int i = 0; i < steps; i++)
				{
					UICamera.TouchMove(delta / steps);
					Engine.Frame();
				}
			}
			UICamera.TouchUp();
			Engine.Frame();
			return true;
		}

		/// <summary>
		/// The active objects that show something, indented by depth: the name (with #2, #3 for a
		/// second and third of the same name), * and the place for one that takes touches, a
		/// label's text, a sprite's name, an input's value and a toggle's state.
		/// </summary>
		public static string Screenshot()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s");
			foreach (GameObject root in Engine.Roots) if (root.activeSelf) sb.Append(describe(root.transform, root.name, 0));
			return sb.ToString();
		}

		static string describe(Transform t, string name, int depth)
		{
			StringBuilder children = new StringBuilder();
			foreach (Transform child in t)
				if (child.gameObject.activeSelf) children.Append(describe(child, nameOf(child), depth + 1));
			GameObject go = t.gameObject;
			StringBuilder own = new StringBuilder();
			Collider col = go.GetComponent<Collider>();
			if (col != null && col.enabled)
				own.Append(" * @").Append(((int)t.localPosition.x).ToString(CultureInfo.InvariantCulture)).Append(',').Append(((int)t.localPosition.y).ToString(CultureInfo.InvariantCulture));
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text)) own.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) own.Append(" [").Append(sprite.spriteName).Append(']');
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) own.Append(" input:\"").Append(input.value).Append('"');
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null) own.Append(toggle.value ? " (on)" : " (off)");
			if (own.Length == 0 && children.Length == 0) return "";
			return new string(' ', depth * 2) + name + own + "\n" + children;
		}

		/// <summary>The name a path gives the object: its own, with #2, #3 after the first of that name among its siblings.</summary>
		static string nameOf(Transform t)
		{
			int n = 0;
			foreach (Transform sibling in t.parent)
			{
				if (!sibling.gameObject.activeSelf || sibling.name != t.name) continue;
				n++;
				if (sibling == t) break;
			}
			return n <= 1 ? t.name : t.name + "#" + n;
		}

		/// <summary>The active object at a path of names from a scene root; "name#2" is the second active sibling of that name.</summary>
		public static GameObject Find(string path)
		{
			Transform current = null;
			foreach (string part in path.Trim('/').Split('/'))
			{
				int hash = part.LastIndexOf('#');
				int nth = 1;
				string name = part;
				if (hash > 0 && int.TryParse(part.Substring(hash + 1), out nth)) name = part.Substring(0, hash);
				else nth = 1;
				Transform found = null;
				int seen = 0;
				System.Collections.Generic.IEnumerable<Transform> candidates = current == null
					? Engine.Roots.Select(r => r.transform)
					: current.Cast<Transform>();
				foreach (Transform c in candidates)
				{
					if (!c.gameObject.activeSelf || c.name != name) continue;
					if (++seen == nth) { found = c; break; }
				}
				if (found == null) return null;
				current = found;
			}
			return current != null && current.gameObject.activeInHierarchy ? current.gameObject : null;
		}
	}
}
