// Stand-in for the rest of Unity's asset-bundle sample that src/AssetBundles calls:
// AssetBundleManager downloads a bundle by name from its base URL with WWW and keeps the loaded
// bundle, or the download's error, for GetLoadedAssetBundle; LoadedAssetBundle holds a bundle.
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
        }
    }

    public class AssetBundleManager
    {
        private static readonly Dictionary<string, WWW> Downloading = new Dictionary<string, WWW>();
        private static readonly Dictionary<string, LoadedAssetBundle> Loaded = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, string> Errors = new Dictionary<string, string>();

        public static string BaseDownloadingURL { get; set; } = string.Empty;

        /// <summary>Starts the download unless the bundle is loaded or already on its way; an earlier error is forgotten.</summary>
        public static void LoadAssetBundle(string assetBundleName)
        {
            if (Loaded.ContainsKey(assetBundleName) || Downloading.ContainsKey(assetBundleName)) return;
            Errors.Remove(assetBundleName);
            Downloading[assetBundleName] = new WWW(BaseDownloadingURL + assetBundleName);
        }

        /// <summary>The loaded bundle, or null with the download's error, or null and no error while it downloads.</summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (Downloading.TryGetValue(assetBundleName, out var download) && download.isDone)
            {
                Downloading.Remove(assetBundleName);
                if (download.error != null)
                    Errors[assetBundleName] = "Failed downloading bundle " + assetBundleName + " from " + download.url + ": " + download.error;
                else
                    Loaded[assetBundleName] = new LoadedAssetBundle(download.assetBundle);
            }
            if (Errors.TryGetValue(assetBundleName, out error)) return null;
            Loaded.TryGetValue(assetBundleName, out var bundle);
            return bundle;
        }

        internal static void Reset()
        {
            Downloading.Clear();
            Loaded.Clear();
            Errors.Clear();
        }
    }
}
