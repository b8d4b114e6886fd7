using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using RalviTra.Library.Databases;
using RalviTra.Library.Extensions;
using RalviTra.Library.Net;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// Knows the episodes the server lists and which of them this device has unlocked. It lives
    /// across scene loads; a second one arriving with a reloaded MainMenu removes itself.
    /// </summary>
    public class EpisodeManager : MonoBehaviour
    {
        //==========================================================
        // Constants Definitions
        //==========================================================
        private const string EpisodesSaveKey = "episodes";
        private const string DeviceIdsSaveKey = "device_ids";

        //==========================================================
        // Event Handler Definitions
        //==========================================================
        public delegate void InitializeDoneDelegate(EpisodeManager sender, InitializeDoneArgs eventArgs);

        /// <summary>
        /// Event arguments for a <cref>EpisodeManager.InitializeDoneEvent</cref>
        /// </summary>
        public class InitializeDoneArgs
        {
            public InitializeDoneArgs() { }
        }

        /// <summary>
        /// Triggered when the episode list and the saved keys have been checked.
        /// </summary>
        public event InitializeDoneDelegate InitializeDoneEvent;

        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private string _hostName = "app-portal.example/files";

        //==========================================================
        // Fields
        //==========================================================
        private static EpisodeManager _instance;
        private ServerAPI _api;
        private readonly Dictionary<string, Episode> _episodes = new Dictionary<string, Episode>();

        //==========================================================
        // Static Properties
        //==========================================================
        public static EpisodeManager Instance
        {
            get { return _instance; }
        }

        //==========================================================
        // Properties
        //==========================================================
        public bool IsInitializing { get; private set; }

        public bool NeedInternet { get; private set; }

        /// <summary>
        /// True when at least one episode is unlocked on this device.
        /// </summary>
        public bool HasContent
        {
            get { return _episodes.Values.Any(e => e.State >= Episode.EpisodeState.DownloadNeeded); }
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);

            _api = new ServerAPI(Protocol.Https, _hostName, GetArgsEncoding.Query, false);
            AssetBundleManager.BaseDownloadingURL = Protocol.Https.ToUrlPrefixString() + _hostName + "/bundles/";
            StartCoroutine(Initialize());
        }

        //==========================================================
        // Methods
        //==========================================================
        public void ReInitialize()
        {
            NeedInternet = false;
            StartCoroutine(Initialize());
        }

        /// <summary>
        /// Asks the server for the episodes and checks each key saved on this device. An episode
        /// without a valid key stays locked.
        /// </summary>
        private IEnumerator Initialize()
        {
            IsInitializing = true;

            var request = _api.EpisodeList();
            yield return request;

            if (request.Response == null || request.Response.data == null)
            {
                NeedInternet = true;
            }
            else
            {
                var saved = Load<JsonEpisodesSave>(EpisodesSaveKey);
                foreach (var data in request.Response.data)
                {
                    var episode = GetEpisode(data.id);
                    var save = saved.Episodes.FirstOrDefault(e => e.id == data.id);
                    episode.Released = data.released == "Y";
                    episode.Key = save != null ? save.key : string.Empty;
                    episode.State = Episode.EpisodeState.Locked;

                    if (!string.IsNullOrEmpty(episode.Key))
                    {
                        var check = _api.CheckKey(episode);
                        yield return check;
                        if (check.Response != null && check.Response.data != null && check.Response.data.valid)
                        {
                            episode.Unlock();
                        }
                    }
                }
            }

            IsInitializing = false;
            InitializeDoneDelegate handler = InitializeDoneEvent;
            if (handler != null)
            {
                handler(this, new InitializeDoneArgs());
            }
        }

        /// <summary>
        /// Returns the episode with this id. An id the server did not list gives an episode in the
        /// Unavailable state.
        /// </summary>
        public Episode GetEpisode(string episodeId)
        {
            Episode episode;
            if (!_episodes.TryGetValue(episodeId, out episode))
            {
                episode = new Episode(episodeId);
                _episodes[episodeId] = episode;
            }
            return episode;
        }

        /// <summary>
        /// Activates a key on the server. A valid key unlocks its episodes and is saved with the
        /// device id the server gave for it; the callback tells whether the key was valid.
        /// </summary>
        public void ActivateKey(string key, Action<bool> callback)
        {
            StartCoroutine(Activate(key, callback));
        }

        private IEnumerator Activate(string key, Action<bool> callback)
        {
            var request = _api.ActivateKey(key);
            yield return request;

            var answer = request.Response != null ? request.Response.data : null;
            if (answer == null || !answer.valid)
            {
                callback(false);
                yield break;
            }

            var saved = Load<JsonEpisodesSave>(EpisodesSaveKey);
            foreach (var data in answer.episodes)
            {
                saved.Episodes.RemoveAll(e => e.id == data.id);
                saved.Episodes.Add(new JsonEpisodeSave { id = data.id, name = data.name, key = key, released = data.released });
                var episode = GetEpisode(data.id);
                episode.Key = key;
                episode.Unlock();
            }
            PlayerPrefs.SetString(EpisodesSaveKey, JsonUtility.ToJson(saved));

            var deviceIds = Load<JsonDeviceIds>(DeviceIdsSaveKey);
            deviceIds.Ids.RemoveAll(d => d.Key == key);
            deviceIds.Ids.Add(new JsonDeviceId { DeviceId = answer.uid, Key = key });
            PlayerPrefs.SetString(DeviceIdsSaveKey, JsonUtility.ToJson(deviceIds));

            callback(true);
        }

        /// <summary>
        /// The device id the server gave with this key, or this device's own id.
        /// </summary>
        public string GetDeviceId(string key)
        {
            var saved = Load<JsonDeviceIds>(DeviceIdsSaveKey).Ids.FirstOrDefault(d => d.Key == key);
            return saved != null && !string.IsNullOrEmpty(saved.DeviceId) ? saved.DeviceId : UniqueIdentifier.UniqueKey();
        }

        /// <summary>
        /// Loads the first scene of the episode's stored bundle.
        /// </summary>
        public void StartEpisode(Episode episode)
        {
            var bundle = AssetBundle.LoadFromFile(episode.BundlePath);
            LoadScene(Path.GetFileNameWithoutExtension(bundle.GetAllScenePaths()[0]));
        }

        public void LoadScene(string sceneName, bool flag = true)
        {
            SceneManager.LoadScene(sceneName);
        }

        private static T Load<T>(string key) where T : new()
        {
            var json = PlayerPrefs.GetString(key);
            return string.IsNullOrEmpty(json) ? new T() : JsonUtility.FromJson<T>(json);
        }
    }
}
