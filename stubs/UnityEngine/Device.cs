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
					GameObject field = GameObject.Find(space < 0 ? rest : rest.Substring(0, space));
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
			GameObject go = GameObject.Find(path);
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

		/// <summary>The active objects, indented by depth: name, * when it takes touches, label text and sprite name.</summary>
		public static string Screenshot()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s");
			foreach (GameObject root in Engine.Roots) if (root.activeSelf) describe(root.transform, 0, sb);
			return sb.ToString();
		}

		static void describe(Transform t, int depth, StringBuilder sb)
		{
			GameObject go = t.gameObject;
			sb.Append(new string(' ', depth * 2)).Append(go.name);
			Collider col = go.GetComponent<Collider>();
			if (col != null && col.enabled) sb.Append(" *");
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled) sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" [").Append(sprite.spriteName).Append(']');
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) sb.Append(" input:\"").Append(input.value).Append('"');
			sb.AppendLine();
			foreach (Transform child in t) if (child.gameObject.activeSelf) describe(child, depth + 1, sb);
		}
	}
}
