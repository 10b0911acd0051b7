using UnityEngine;
using JsonFx.Json;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Service that provides data from server.
/// </summary>
public class DownloadPostman {
    public enum ErrorCode : int {
        CannotWriteFile = 1,
        DecompressFail = 2,
        DownloadFail = 3
    };

    public class AssetDownloadProgress {
        public bool everythingOK;
        public int totalFiles;
        public int currentFile;
        public float currentProgress;

        public AssetDownloadProgress (int current, int total, float progress) {
            currentFile = current;
            totalFiles = total;
            currentProgress = progress;
        }
    }
    
    private static DownloadPostman mInstance;

    private bool assetCheckingStatus = false;
    private AssetBundleData _bundleInfo;
    private StringVersionData _versionData;
    private EnchantmentVersionData _enchantmentVersionData;
    private SmeltVersionData _smeltVersionData;
    private CryptoAES _crypto;

    private DownloadPostman () {
        this._crypto = new CryptoAES ("YOUR_AES_KEY", "YOUR_AES_IV");
    }

    public static DownloadPostman instance {
        get {
            if (mInstance == null)
                mInstance = new DownloadPostman ();
            return mInstance;
        }
    }

    /// <summary>
    /// Deletes the download caches in the device.
    /// </summary>
    public void clearData (bool removeAssetBundle) {
        // Remove persistent files
        DCIo.instance.removePersistentData ("d_4");
        DCIo.instance.removePersistentData ("d_5");
        DCIo.instance.removePersistentData ("d_8");
        DCIo.instance.removePersistentData ("d_7");
        if (removeAssetBundle) {
            DCIo.instance.removeFolder ("a");
            DCIo.instance.removeFolder ("u");
        }
    }
    #region Asset Bundles

    /// <summary>
    /// Without a check this run, the copy kept on the device is read.
    /// </summary>
    public AssetBundleData getAssetBundleInfo () {
        if (this._bundleInfo == null && DCIo.instance.readPersistentString ("d_7") != null) {
            this._bundleInfo = JsonData<AssetBundleData>.convertFromJson (DCIo.instance.readPersistentString ("d_7"));
        }
        return this._bundleInfo;
    }

    /// <summary>
    /// Gets the asset bundle"s information.
    /// This one will not fetch the final asset from server. It only return the download url.
    /// Use downloadAssetBundle() to fetch the file
    /// </summary>
    /// <param name="onSuccess">Callback when everything is allright (include local asset info is corrupt)</param>
    public void checkAssetBundleInfo (Action<AssetBundleData> onSuccess, APIPostman.OnFail onFail) {
        DCIo localIo = DCIo.instance;
        string localJson = localIo.readPersistentString ("d_7");
        AssetBundleData localVersion = null;
        int currentVersion;
        if (localJson == null) {
            currentVersion = -1;
        } else {
            try {
                localVersion = JsonData<AssetBundleData>.convertFromJson (localJson);
                currentVersion = localVersion.version;
            } catch (Exception e) {
                Debug.LogError ("Parsing local asset bundle info failed");
                Debug.LogError (e.Message);
                currentVersion = -1;
            }
        }

        // Request for new asset bundle info
        Hashtable hashtable = new Hashtable ();
        hashtable.Add ("int version", currentVersion);
        hashtable.Add ("string platform", "Android");

        APIPostman.instance.send<string> ("download/assetBundleInfo", hashtable,
            (ConnectionData<string> response) => {
                string responseString = response.result;
                if (string.IsNullOrEmpty (responseString)) {
                    this._bundleInfo = localVersion;
                    onSuccess (this._bundleInfo);
                } else {
                    try {
                        this._bundleInfo = JsonData<AssetBundleData>.convertFromJson (responseString);
                        DCIo.instance.writePersistentString ("d_7", responseString);
                        Debug.Log ("[DownloadPostman][checkAssetBundleInfo] Update asset bundle info success. " + this._bundleInfo.version);
                        PlayerPrefs.SetInt (DCIo.instance.toPrivacy ("need to check asset bundle"), 1);
                        onSuccess (this._bundleInfo);
                    } catch (Exception e) {
                        Debug.LogError ("Parsing asset bundle info json failed");
                        Debug.LogError (e.Message);
                        this._bundleInfo = localVersion;
                        onSuccess (this._bundleInfo);
                    }
                }
            },
            onFail
        );
    }

    public IEnumerator downloadAssetBundle (DCBase execute, AssetBundleData info, Action<AssetDownloadProgress> onProgress, Action<ErrorCode> onError) {
        DCWriter dataIo;
        DCReader masterReader;
#if UNITY_EDITOR || DEBUG
        Debug.Log ("info.dictionary: " + info.dictionary.Count);
#endif
        int totalFiles = info.dictionary.Count;
        int currentFile = 0;
        yield return null;

        Dictionary<String, AssetBundleData.BundleInfo>.Enumerator bundleIter = info.dictionary.GetEnumerator ();
        while (bundleIter.MoveNext ()) {
            KeyValuePair<String, AssetBundleData.BundleInfo> bundlePair = bundleIter.Current;

            AssetBundleData.BundleInfo bundleInfo = bundlePair.Value;
            string filepath = Path.Combine (Application.persistentDataPath, bundleInfo.filePathName);

            currentFile += 1;
            onProgress (new AssetDownloadProgress (currentFile, totalFiles, 0.0f));
            yield return null;

            // check file
            yield return execute.StartCoroutine (checkAssetStatus (execute, bundleInfo));
            if (assetCheckingStatus) {
                onProgress (new AssetDownloadProgress (currentFile, totalFiles, 1.0f));
                continue;
            }

            // Request file
            string url = bundleInfo.compressUrl;
            byte[] downloadedBytes = null;
            using (UnityEngine.WWW www = new UnityEngine.WWW (url)) {
                while (www.keepWaiting) {
                    yield return null;
                    onProgress (new AssetDownloadProgress (currentFile, totalFiles, www.progress));
                }
                if (checkDownloadResult (www, bundleInfo.compressHash)) {
                    downloadedBytes = www.bytes;
                } else {
                    Debug.LogWarning ("Resource maybe encounters error while fetching " + url);
                }
            }
            if (downloadedBytes == null) {
                // retry one time
                using (UnityEngine.WWW retryWww = new UnityEngine.WWW (url)) {
                    while (retryWww.keepWaiting) {
                        yield return null;
                        onProgress (new AssetDownloadProgress (currentFile, totalFiles, retryWww.progress));
                    }
                    if (checkDownloadResult (retryWww, bundleInfo.compressHash) == false) {
                        onError (ErrorCode.DownloadFail);
                        yield break;
                    }
                    downloadedBytes = retryWww.bytes;
                }
            }

            yield return null;

            if (bundleInfo.isAssetBundle) {
                // write file
                if (DCIo.instance.writePersistentData (bundleInfo.filePathName, downloadedBytes) == false) {
                    Debug.LogError ("Cannot write file " + filepath);
                    onError (ErrorCode.CannotWriteFile);
                    yield break;
                }
            } else {
                // decompress file
                dataIo = new DCWriter (filepath);
                masterReader = DCIo.instance.getInnerCompressedAsset (downloadedBytes);

                yield return null;

                if (masterReader == null) {
                    Debug.LogError ("Decompress fail");
                    onError (ErrorCode.DecompressFail);
                    yield break;
                }

                // write data
                while (masterReader.BaseStream.Position != masterReader.BaseStream.Length) {
                    dataIo.Write (masterReader.ReadByte ());
                }
                dataIo.Close ();
                masterReader.Close ();
                dataIo = null;
                masterReader = null;
            }
            onProgress (new AssetDownloadProgress (currentFile, totalFiles, 1.0f));
        }
        AssetDownloadProgress done = new AssetDownloadProgress (totalFiles, totalFiles, 1.0f);
        done.everythingOK = true;
        onProgress (done);
    }

    private bool checkDownloadResult (WWW www, string hashString) {
        if (www == null) return false;
        if (string.IsNullOrEmpty (www.error) == false) return false;
        if (www.responseHeaders.ContainsKey ("STATUS") && !www.responseHeaders ["STATUS"].Contains ("200")) return false;
        var hashHeader = DCIo.instance.getHashBase64 (www.bytes);
        return hashHeader == hashString;
    }

    private IEnumerator checkAssetStatus (DCBase execute, AssetBundleData.BundleInfo bundleInfo) {
        assetCheckingStatus = false;
        string filepath = Path.Combine (Application.persistentDataPath, bundleInfo.filePathName);
        if (File.Exists (filepath) == false) {
            assetCheckingStatus = false;
            yield break;
        }
        var job = new JobReadByteAndHash ();
        job.inputPath = filepath;
        job.Start ();
        yield return execute.StartCoroutine (job.WaitFor ());
        if (job.outputByte == null) {
            assetCheckingStatus = false;
            yield break;
        }
        if (job.outputHash != bundleInfo.uncompressHash) {
            assetCheckingStatus = false;
            yield break;
        }

        assetCheckingStatus = true;
        yield break;
    }
    #endregion


    #region Dictionary
    /// <summary>
    /// The strings kept on the device from the last check, null when none are.
    /// </summary>
    public Dictionary<string, string> getKeptStringDictionary () {
        string localJson = DCIo.instance.readPersistentString ("d_4");
        try {
            return localJson == null ? null : JsonData<StringVersionData>.convertFromJson (decrypt (localJson)).dictionary;
        } catch (Exception) {
            return null;
        }
    }

    /// <summary>
    /// Check for localized string dictionary updates
    /// </summary>
    public void checkStringDictionaryVersion (System.Action onSuccess, APIPostman.OnFail onFail) {
        DCIo localIo = DCIo.instance;
        string localJson = localIo.readPersistentString ("d_4");
        StringVersionData localVersion = null;
        int currentVersion;
        if (localJson == null) {
            currentVersion = -1;
        } else {
            try {
                localJson = decrypt (localJson);
                localVersion = JsonData<StringVersionData>.convertFromJson (localJson);
                currentVersion = localVersion.version;
            } catch (Exception e) {
                Debug.LogError ("[DownloadPostman] Parsing local string dictionary failed. ");
                Debug.LogError (e.Message);
                currentVersion = -1;
            }
        }

        // Request for new string version
        Hashtable hashtable = new Hashtable ();
        hashtable.Add ("int version", currentVersion);
        hashtable.Add ("string lang", DCLocalization.instance.currentLanguage);

        APIPostman.instance.send<string> ("download/string", hashtable,
            (ConnectionData<string> response) => {
                string responseString = response.result;
                if (string.IsNullOrEmpty (responseString)) {
                    // Use local dictionary
                    this._versionData = localVersion;
                    if (_versionData != null)
                        DCLocalization.instance.setDownloadDictionary (_versionData.dictionary);
                    onSuccess ();
                } else {
                    // Have update
                    try {
                        // Decrypt
                        string secretJson = decrypt (responseString);
                        this._versionData = JsonData<StringVersionData>.convertFromJson (secretJson);
                        DCLocalization.instance.setDownloadDictionary (_versionData.dictionary);
                        DCIo.instance.writePersistentString ("d_4", responseString);
                        Debug.Log ("[DownloadPostman][checkStringDictionaryVersion] Update local dictionary success. " + this._versionData.version);
                        onSuccess ();
                    } catch (Exception e) {
                        Debug.LogError ("[DownloadPostman][checkStringDictionaryVersion] Parsing json failed");
                        Debug.LogError (e.Message);
                        this._versionData = localVersion;
                        if (_versionData != null)
                            DCLocalization.instance.setDownloadDictionary (_versionData.dictionary);
                        onSuccess ();
                    }
                }
            },
            onFail
        );
    }
    #endregion

    #region Enchantment
    /// <summary>
    /// Check enchantment updates
    /// </summary>
    public void checkEnchantmentVersion (System.Action onSuccess, APIPostman.OnFail onFail) {
        DCIo localIo = DCIo.instance;
        string localJson = localIo.readPersistentString ("d_8");
        EnchantmentVersionData clientData = null;
        int currentVersion;
        if (localJson == null) {
            currentVersion = -1;
        } else {
            try {
                localJson = decrypt (localJson);
                clientData = JsonData<EnchantmentVersionData>.convertFromJson (localJson);
                currentVersion = clientData.version;
            } catch (Exception e) {
                Debug.LogError ("[DownloadPostman] Parsing local enchantment data failed. ");
                Debug.LogError (e.Message);
                currentVersion = -1;
            }
        }

        // Request for new enchantment version
        Hashtable hashtable = new Hashtable ();
        hashtable.Add ("int version", currentVersion);

        APIPostman.instance.send<string> ("download/enchantmentInfo", hashtable,
            (ConnectionData<string> response) => {
                string responseString = response.result;
                if (string.IsNullOrEmpty (responseString)) {
                    // Use local data
                    this._enchantmentVersionData = clientData;
                    onSuccess.Invoke ();
                } else {
                    // Have update
                    try {
                        // Decrypt
                        string secretJson = decrypt (responseString);
                        this._enchantmentVersionData = JsonData<EnchantmentVersionData>.convertFromJson (secretJson);
                        DCIo.instance.writePersistentString ("d_8", responseString);
                        Debug.Log ("[DownloadPostman][checkEnchantmentVersion] Update local enchantment data success. " + this._enchantmentVersionData.version);
                        onSuccess.Invoke ();
                    } catch (Exception e) {
                        Debug.LogError ("[DownloadPostman][checkEnchantmentVersion] Parsing json failed");
                        Debug.LogError (e.Message);
                        this._enchantmentVersionData = clientData;
                        onSuccess.Invoke ();
                    }
                }
            },
            onFail
        );
    }

    /// <summary>
    /// List all enchantment infos. Without a checkEnchantmentVersion this run, the copy kept on the
    /// device is read.
    /// </summary>
    public Dictionary<string, EnchantmentData> getEnchantmentData () {
        if (this._enchantmentVersionData == null && DCIo.instance.readPersistentString ("d_8") != null) {
            this._enchantmentVersionData = JsonData<EnchantmentVersionData>.convertFromJson (decrypt (DCIo.instance.readPersistentString ("d_8")));
        }
        if (this._enchantmentVersionData != null) {
            return this._enchantmentVersionData.dictionary;
        }
        return null;
    }
    #endregion

    #region Smelt
    public void checkSmeltVersion (System.Action onSuccess, APIPostman.OnFail onFail) {
        DCIo localIo = DCIo.instance;
        string localJson = localIo.readPersistentString ("d_5");
        SmeltVersionData clientData = null;
        int currentClientGuideVersion;
        if (localJson == null) {
            currentClientGuideVersion = -1;
        } else {
            try {
                localJson = decrypt (localJson);
                clientData = JsonData<SmeltVersionData>.convertFromJson (localJson);
                currentClientGuideVersion = clientData.version;
            } catch (System.Exception e) {
                Debug.LogError ("[DownloadPostman] Parsing local smelt data failed. ");
                Debug.LogError (e.Message);
                currentClientGuideVersion = -1;
            }
        }


        // Request for new smelt version
        Hashtable hashtable = new Hashtable ();
        hashtable.Add ("int clientGuideVersion", currentClientGuideVersion);

        APIPostman.instance.send<string> ("smelt/getGuide", hashtable,
            (ConnectionData<string> response) => {
                string responseString = response.result;
                if (string.IsNullOrEmpty (responseString)) {
                    // Use local data
                    this._smeltVersionData = clientData;
                    onSuccess.Invoke ();
                } else {
                    // Have update
                    try {
                        // Decrypt
                        string secretJson = decrypt (responseString);
                        this._smeltVersionData = JsonData<SmeltVersionData>.convertFromJson (secretJson);
                        DCIo.instance.writePersistentString ("d_5", responseString);
                        Debug.Log ("[DownloadPostman][checkSmeltVersion] Update local smelt data success. " + this._smeltVersionData.version);
                        onSuccess.Invoke ();
                    } catch (Exception e) {
                        Debug.LogError ("[DownloadPostman][checkSmeltVersion] Parsing json failed");
                        Debug.LogError (e.Message);
                        this._smeltVersionData = clientData;
                        onSuccess.Invoke ();
                    }
                }
            },
            onFail
        );
    }

    public SmeltVersionData getSmeltVersionData () {
        return this._smeltVersionData;
    }



    #endregion

    private string decrypt (string secret) {
        byte[] secBytes = Convert.FromBase64String (secret);
        byte[] decBytes = this._crypto.decrypt (secBytes);
        string decJson = System.Text.Encoding.UTF8.GetString (decBytes);
        return decJson;
    }
}
