using System.Collections;
using System.IO;
using AssetBundles;
using UnityEngine;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// One episode of the server's list: its key on this device, whether it is released, and where
    /// it stands between locked and available. Its bundle is downloaded by the episode's id and kept
    /// under the persistent data path.
    /// </summary>
    public class Episode
    {
        //==========================================================
        // Enum Definitions
        //==========================================================
        public enum EpisodeState
        {
            Unavailable,
            Locked,
            DownloadNeeded,
            Downloading,
            Available
        }

        //==========================================================
        // Event Handler Definitions
        //==========================================================
        public delegate void DownloadDoneDelegate(Episode sender, DownloadDoneArgs eventArgs);

        /// <summary>
        /// Event arguments for a <cref>Episode.DownloadDoneEvent</cref>
        /// </summary>
        public class DownloadDoneArgs
        {
            public DownloadDoneArgs(bool success) { Success = success; }
            public bool Success { get; private set; }
        }

        /// <summary>
        /// Triggered when a download has ended, successfully or not.
        /// </summary>
        public event DownloadDoneDelegate DownloadDoneEvent;

        //==========================================================
        // Constructors
        //==========================================================
        public Episode(string id)
        {
            Id = id;
            Key = string.Empty;
        }

        //==========================================================
        // Properties
        //==========================================================
        public string Id { get; private set; }

        public string Key { get; internal set; }

        public bool Released { get; internal set; }

        public EpisodeState State { get; internal set; }

        internal string BundlePath
        {
            get { return Path.Combine(Application.persistentDataPath, "bundles", Id); }
        }

        //==========================================================
        // Methods
        //==========================================================
        /// <summary>
        /// Marks the episode as usable on this device: available when its bundle is stored,
        /// otherwise waiting for a download.
        /// </summary>
        internal void Unlock()
        {
            State = File.Exists(BundlePath) ? EpisodeState.Available : EpisodeState.DownloadNeeded;
        }

        public void Download()
        {
            State = EpisodeState.Downloading;
            EpisodeManager.Instance.StartCoroutine(DownloadBundle());
        }

        private IEnumerator DownloadBundle()
        {
            AssetBundleManager.LoadAssetBundle(Id);
            var operation = new AssetBundleDownloadOperation(Id);
            while (operation.Update())
            {
                yield return null;
            }

            string error;
            var bundle = AssetBundleManager.GetLoadedAssetBundle(Id, out error);
            bool success = operation.IsDone() && bundle != null;
            if (success)
            {
                // The bundle's scene list is what StartEpisode reads back from the stored file.
                Directory.CreateDirectory(Path.GetDirectoryName(BundlePath));
                File.WriteAllLines(BundlePath, bundle.m_AssetBundle.GetAllScenePaths());
                State = EpisodeState.Available;
            }
            else
            {
                State = EpisodeState.DownloadNeeded;
            }

            DownloadDoneDelegate handler = DownloadDoneEvent;
            if (handler != null)
            {
                handler(this, new DownloadDoneArgs(success));
            }
        }
    }
}
