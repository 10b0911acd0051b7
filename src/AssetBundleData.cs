/*
 * Lists downloadable files as JSON data: a version, a URL prefix and a map from key to BundleInfo.
 * Each BundleInfo holds a file's names, hashes, uncompressed size, download URL and whether it is
 * an asset bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class AssetBundleData : JsonData<AssetBundleData>
{
    public int version;

    public string urlPrefix;


    public Dictionary<string, BundleInfo> dictionary;

    // BundleInfo
    public class BundleInfo
    {  
        public string fileName;
        
        public string filePathName;
        
        public string hashStr;
        
        public string uncompressHash;

		public int uncompressSize;

        public string compressUrl;

        public string compressHash;

        public bool isAssetBundle;
    }
}
