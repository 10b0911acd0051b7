// Stand-ins for the Unity engine's art, sound, physics and platform pieces that a headless device
// can't have: they keep the values set on them and do nothing else. An animation, sound or particle
// effect ends as soon as it is played.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop;
		public bool isPlaying { get { return false; } }
		public void Play() { }
		public void Stop() { }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool loop = true;
		public Color startColor = Color.white;
		public float startRotation;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = false; }
		public void Play(bool withChildren) { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public float speed = 1f, time, length;
	}

	public class Animation : Behaviour
	{
		// Kept as the engine keeps them, in lists, so a copy of the object has the same clips.
		[SerializeField] List<string> clipNames = new List<string>();
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!clipNames.Contains(name)) return null;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}
		public AnimationClip clip;
		public bool isPlaying { get { return false; } }
		public bool IsPlaying(string name) { return false; }
		public bool Play() { return clip != null; }
		public bool Play(string name) { return clipNames.Contains(name); }
		public void CrossFade(string name) { }
		public void Stop() { }
		public void Rewind() { }
		public void AddClip(AnimationClip clip, string newName)
		{
			int i = clipNames.IndexOf(newName);
			if (i < 0) { clipNames.Add(newName); clips.Add(clip); }
			else clips[i] = clip;
		}
		public AnimationClip GetClip(string name) { int i = clipNames.IndexOf(name); return i < 0 ? null : clips[i]; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size;
	}

	public class Camera : Behaviour { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object
	{
		public void SetTextureScale(string propertyName, Vector2 scale) { }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	/// <summary>A bundle file of the stand-in server: an asset asked of it is a blank one of that name.</summary>
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
		public Object LoadAsset(string name) { return new Texture { name = name }; }
		public T LoadAsset<T>(string name) where T : Object
		{
			if (typeof(T) == typeof(GameObject)) return (T)(Object)Engine.BuildAsset(() => new GameObject(name));
			return (T)System.Activator.CreateInstance(typeof(T));
		}
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AndroidJavaObject
	{
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
