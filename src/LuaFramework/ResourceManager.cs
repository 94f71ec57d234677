using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UObject = UnityEngine.Object;

namespace LuaFramework {
    /// <summary>
    /// Loads asset bundles from Util.DataPath, each once, and counts their uses.
    /// </summary>
    public class ResourceManager : Manager {
        private AssetBundleManifest m_AssetBundleManifest;
        private Dictionary<string, AssetBundleInfo> m_LoadedAssetBundles = new Dictionary<string, AssetBundleInfo>();

        /// <summary>
        /// Loads the manifest bundle on a later frame, then calls back (also when it is missing).
        /// </summary>
        public void Initialize(string manifestName, Action initOK) {
            StartCoroutine(OnInitialize(manifestName, initOK));
        }

        IEnumerator OnInitialize(string manifestName, Action initOK) {
            yield return null;
            AssetBundleInfo info = GetBundle(manifestName);
            if (info != null) {
                m_AssetBundleManifest = info.m_AssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            }
            if (initOK != null) initOK();
        }

        /// <summary>
        /// Hands the asset to func on a later frame; an empty array when it is missing.
        /// </summary>
        public void LoadPrefab(string abName, string assetName, Action<UObject[]> func) {
            StartCoroutine(OnLoadAsset(abName, assetName, func));
        }

        IEnumerator OnLoadAsset(string abName, string assetName, Action<UObject[]> func) {
            yield return null;
            AssetBundleInfo info = GetBundle(abName);
            UObject asset = null;
            if (info != null) {
                info.m_ReferencedCount++;
                asset = info.m_AssetBundle.LoadAsset(assetName);
            }
            if (func != null) func(asset != null ? new UObject[] { asset } : new UObject[0]);
        }

        /// <summary>
        /// The loaded bundle with its use count, or null.
        /// </summary>
        public AssetBundleInfo GetLoadedAssetBundle(string abName) {
            AssetBundleInfo info;
            m_LoadedAssetBundles.TryGetValue(abName, out info);
            return info;
        }

        AssetBundleInfo GetBundle(string abName) {
            AssetBundleInfo info = GetLoadedAssetBundle(abName);
            if (info != null) return info;
            string path = Util.DataPath + abName;
            if (!File.Exists(path)) {
                Debug.LogError("ResourceManager: missing bundle " + path);
                return null;
            }
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null) return null;
            info = new AssetBundleInfo(bundle);
            m_LoadedAssetBundles[abName] = info;
            return info;
        }

        void OnDestroy() {
            foreach (AssetBundleInfo info in m_LoadedAssetBundles.Values) {
                info.m_AssetBundle.Unload(true);
            }
            m_LoadedAssetBundles.Clear();
        }
    }
}
