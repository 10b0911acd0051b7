/*
 * Loads game resources through a lazily created singleton: prefabs, fonts, atlases and audio from
 * Resources; chessman atlases and ultimate textures from asset bundles listed by DownloadPostman
 * under the persistent data path; and chessman data from ChessPostman's dictionary. Chessman
 * atlases are cached by name until releaseChessmanAtlasCache clears them. Chessman data can be
 * merged with JSON carried inside the requested id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.IO;
using JsonFx.Json;

public class ResourceLoader : DCScriptBase {

#region Singleton
	static ResourceLoader mInstance;
	public static ResourceLoader instance {
		get {
			if (mInstance == null) {
				mInstance = ScriptableObject.CreateInstance<ResourceLoader>();
			}
			return mInstance;
		}
	}
	/// <summary>
	/// The static reference is cleared only when this object is the live instance, so the next
	/// access creates a fresh one.
	/// </summary>
	void OnDestroy () {
		if (mInstance == this) {
			mInstance = null;
		}
	}
#endregion

	/* ================================================================
	 * Initialize resource cache
	 * ================================================================ */
	Dictionary<string, ChessmanData> _chessmanDictionary;
	Dictionary<string, UIAtlas> _chessmanAtlasCache;
	
	/* ================================================================
	 * Get Resource
	 * ================================================================ */
	public GameObject getPrefab (string pathName) {
		GameObject prefab = Resources.Load(pathName) as GameObject;
		if (prefab == null) {
			Debug.LogError("[ResourceLoader][getPrefab] Load prefab failed. Path name: " + pathName);
			return null;
		}
		return prefab;
	}

	public UIFont getFont (string pathName) {
		GameObject prefab = Resources.Load(pathName) as GameObject;
		if (prefab == null) {
			Debug.LogError("[ResourceLader][getFont] Load font failed. " + pathName);
			return null;
		}
		UIFont font = prefab.GetComponent<UIFont>();
		return font;
	}

    public Texture getUltimateTexture(string name)
    {
        // The dictionary is indexed directly, so an unknown name raises KeyNotFoundException
        // rather than returning null.
        AssetBundleData.BundleInfo bundleInfo = DownloadPostman.instance.getAssetBundleInfo().dictionary[name];
        AssetBundle assetbundle = AssetBundle.LoadFromFile(Path.Combine(Application.persistentDataPath, bundleInfo.filePathName));
        Texture texture = assetbundle.LoadAsset(name) as Texture;
        // Unload(false) releases the bundle but keeps the assets already loaded, so the returned
        // texture stays usable.
        assetbundle.Unload(false);
        return texture;
    }

	public AudioClip getAudioClip (string clipName) {
		// The clip is loaded from Resources/Audio/Sound. A missing clip logs nothing and returns
		// null.
		AudioClip clip = Resources.Load("Audio/Sound/" + clipName) as AudioClip;
		return clip;
	}

	public UIAtlas getAtlas (string pathName) {
		GameObject prefab = Resources.Load(pathName) as GameObject;
		if (prefab == null) {
			Debug.LogError("[ResourceLoader][getAtlas] Load atlas failed. Path name: " + pathName);
			return null;
		}
		UIAtlas atlas = prefab.GetComponent<UIAtlas>();
		if (atlas == null) {
			Debug.LogError("[ResourceLoader][getAtlas] Load atlas failed. Path name: " + pathName);
			return null;
		}
		return atlas;
	}

	public UIAtlas getChessmanAtlas (string atlasName) {
		Dictionary<string, AssetBundleData.BundleInfo> dictionary = DownloadPostman.instance.getAssetBundleInfo().dictionary;
		if (!dictionary.ContainsKey(atlasName)) {
			Debug.LogWarning("AssetBundle dictionary doesn't contains [" + atlasName + "]");
			return null;
		}

		if (_chessmanAtlasCache == null) {
			_chessmanAtlasCache = new Dictionary<string, UIAtlas>();
		}
		// A cached entry that compares equal to null, for example a destroyed object, falls
		// through and is loaded again.
		if (_chessmanAtlasCache.ContainsKey(atlasName) && _chessmanAtlasCache[atlasName] != null) {
			return _chessmanAtlasCache[atlasName];
		}

		string filePathName = Path.Combine(Application.persistentDataPath, dictionary[atlasName].filePathName);
		AssetBundle assetbundle = AssetBundle.LoadFromFile(filePathName);
		GameObject root = assetbundle.LoadAsset<GameObject>(atlasName);
		UIAtlas atlas = root.GetComponent<UIAtlas>();
		assetbundle.Unload(false);
		_chessmanAtlasCache[atlasName] = atlas;
		return _chessmanAtlasCache[atlasName];
	}

	public void releaseChessmanAtlasCache () {
		if (_chessmanAtlasCache != null) {
			_chessmanAtlasCache.Clear();
		}
		// Clearing the cache drops the references held here, so UnloadUnusedAssets can free
		// atlases nothing else uses.
		Resources.UnloadUnusedAssets();
	}

	public EnchantmentData getEnchantmentData (string id) {
		Dictionary<string, EnchantmentData> dictionary = DownloadPostman.instance.getEnchantmentData();
		if (dictionary == null) {
			Debug.LogWarning("Cannot get enchantment data from download postman");
			return null;
		}
		
		if (!dictionary.ContainsKey(id)) {
			Debug.LogWarning("Enchantment data doesn't contain key: " + id);
			return null;
		}

		return dictionary[id];
	}

	public ChessmanData getChessmanData (string id) {
		ChessmanData result;
		string chessmanId = id;

		ChessmanData overwriteData = null;
		ChessmanData extendData = null;

		// The id takes one of three forms. If it starts with '{', it is a full JSON ChessmanData
		// whose id field names the base entry. If it has the form name:json, the name is the base
		// entry and the JSON extends it. Anything else is used as a plain key.
		switch (id[0]) {
		case '{':
			try {
				overwriteData = JsonReader.Deserialize<ChessmanData>(id);
				chessmanId = overwriteData.id;
			} catch (Exception e) {
				Debug.LogError("[ResourceLoader][getChessmanData] Parsing overwrite chessman failed. " + e.Message);
				Debug.LogError(chessmanId);
				return null;
			}
			break;
		default:
			// For example, "abc:{...}" gives group 1 "abc" and group 2 the JSON. Because of \w+,
			// the colon must directly follow word characters.
			Match m = Regex.Match(id, @"^(\w+):(.+)");
			if (m.Success && m.Groups.Count == 3) {
				chessmanId = m.Groups[1].Value;
				try {
					extendData = JsonReader.Deserialize<ChessmanData>(m.Groups[2].Value);
				} catch (Exception e) {
					Debug.LogError("[ResourceLoader][getChessmanData] Parsing extended chessman failed. " + e.Message);
					Debug.LogError(chessmanId);
					Debug.LogError(m.Groups[2].Value);
					return null;
				}
			}
			break;
		}


		// The dictionary is fetched from ChessPostman again on every call rather than cached.
		_chessmanDictionary = ChessPostman.instance.getDictionary();
		if (!_chessmanDictionary.TryGetValue(chessmanId, out result)) {
			Debug.LogError("[ResourceLoader][getChessmanData] Chessman dictionary doesn't contain key: " + chessmanId);
			return null;
		}

		// overwrite data if exist
		ChessmanData gcData = result;

		// Merged results take the whole input string as their id, not the base key.
		if (extendData != null) {
			gcData = ChessmanData.extend(result, extendData);
			gcData.id = id;
		} else if (overwriteData != null) {
			gcData = ChessmanData.overwrite(result, overwriteData);
			gcData.id = id;
		}

		return gcData;
	}

}
