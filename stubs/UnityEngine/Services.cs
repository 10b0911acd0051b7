// Stand-in for the Unity engine's static services: virtual Time, Debug to standard output,
// Application (data folder from GAME_DATA_PATH, scenes through Engine), PlayerPrefs kept in one file
// there, Input, Screen and SystemInfo of a headless device, and Resources from registered assets or
// the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		internal static void advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			time += deltaTime;
			// This counts only the steps passed to advance, so it is virtual time; Unity's
			// realtimeSinceStartup is the real wall-clock time since startup.
			realtimeSinceStartup += step;
		}

		internal static void reset()
		{
			scale = 1f;
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { write(LogType.Log, message); }
		/// <summary>
		/// The context object is dropped in this stub; Unity keeps it to link the message to that
		/// object in the Console.
		/// </summary>
		public static void Log(object message, Object context) { write(LogType.Log, message); }
		public static void LogWarning(object message) { write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, message); }
		public static void LogError(object message) { write(LogType.Error, message); }
		public static void LogError(object message, Object context) { write(LogType.Error, message); }
		public static void LogException(Exception e) { write(LogType.Exception, e); }

		static void write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Error ? "[Error] " : "[Exception] ";
			Console.Out.WriteLine(prefix + text);
			// Only exceptions pass a stack trace to logMessageReceived here; Unity passes a stack
			// trace for other log types as well.
			Application.log(text, type == LogType.Exception ? ((Exception)message).StackTrace : "", type);
		}
	}

	public enum RuntimePlatform { Android, IPhonePlayer, WindowsEditor, OSXEditor }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void log(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}

		/// <summary>The folder named by GAME_DATA_PATH, else ./data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "data");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// This is always Android, whatever the host, whereas Unity reports the platform that is
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = -1;
		public static void LoadLevel(string name) { Engine.loadLevel(name); }
		public static void Quit() { Engine.quitting = true; }
	}

	/// <summary>Kept in the file "playerprefs.json" in the data folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file;

		static Dictionary<string, object> all
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (values == null || file != path)
				{
					file = path;
					values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
				}
				return values;
			}
		}

		static void set(string key, object value) { all[key] = value; Save(); }
		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return all.TryGetValue(key, out v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return all.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { all.Remove(key); Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file, JsonConvert.SerializeObject(values)); }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		public static bool multiTouchEnabled = true;
		/// <summary>The stand-in device has no keys.</summary>
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This is a fixed 2048, whereas Unity reports the device's actual system memory in
		/// megabytes.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> providers = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Func<string, Object>> folders = new Dictionary<string, Func<string, Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Registers how the start builds the asset at a Resources path; it is built once, on first load.</summary>
		public static void Provide(string path, Func<Object> build) { providers[path] = build; loaded.Remove(path); }

		/// <summary>Registers how the start builds any asset in a Resources folder, from the asset's name; assets built before are built again.</summary>
		public static void ProvideFolder(string folder, Func<string, Object> build)
		{
			folder = folder.TrimEnd('/') + "/";
			folders[folder] = build;
			foreach (string path in new List<string>(loaded.Keys)) if (path.StartsWith(folder)) loaded.Remove(path);
		}

		/// <summary>A registered asset, else a text file under Resources/ beside the program as a TextAsset, else null.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset)) return asset;
			Func<Object> build;
			int slash = path.LastIndexOf('/');
			Func<string, Object> folder;
			if (providers.TryGetValue(path, out build)) asset = Engine.BuildAsset(build);
			else if (slash > 0 && folders.TryGetValue(path.Substring(0, slash + 1), out folder)) asset = Engine.BuildAsset(() => folder(path.Substring(slash + 1)));
			else
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				foreach (string ext in new[] { ".txt", ".json", ".bytes" })
					if (File.Exists(file + ext)) { asset = new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) }; break; }
			}
			if (asset == null) return null;
			loaded[path] = asset;
			return asset;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Nothing is unloaded here, and the loaded cache keeps every asset; in Unity this call
		/// frees unreferenced assets, and UnloadAsset below, which has an empty body in this stub,
		/// frees the given asset.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset) { }
	}
}
