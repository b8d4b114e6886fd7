/*
 * Shows a character's speech bubble with optional voice clips: one shared instance loads per-scene
 * lines from _donder's data rows, speaks idle tips after a stretch of inactivity, and says a
 * success line when an item is picked up. Every bubble runs the same sequence: activate the panel,
 * fade the text and panel image in over 0.2 s, set _timer to _timeVisible, and let Update fade
 * them out when it runs out. The static methods act on _instance, so the first component to reach
 * Awake serves every caller. A scene load stops audio, reloads the line lists, resets counters and
 * cancels pending retries.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RalviTra.IxneRia;

namespace NorsaRa.AvaAndTrix
{
    public class DonderSpeaker_1 : MonoBehaviour
    {
        [FormerlySerializedAs("SpeachPanel")]
        [SerializeField]
        private GameObject _speachPanel;

        [FormerlySerializedAs("TimeVisible")]
        [SerializeField]
        private float _timeVisible = 2;
        [FormerlySerializedAs("IdleTipRequirement")]
        [SerializeField]
        private float _idleTipRequirement = 10;
        [FormerlySerializedAs("Text")]
        [SerializeField]
        private Text _text;

        [FormerlySerializedAs("donder")]
        [SerializeField]
        private Donder_1 _donder;

        [SerializeField]
        private DonderAudioLibrary _donderAudioLibrary;
        
        private static DonderSpeaker_1 _instance;
        /// <summary>
        /// Seconds the current bubble has left; above zero means a bubble is showing and idle time
        /// is held at zero.
        /// </summary>
        private float _timer;
        /// <summary>
        /// _preTips/_preTipsClip and _postTips/_postTipsClip are parallel lists built with the same
        /// filters in the same order, so one index pairs a line with its clip.
        /// </summary>
        private List<string> _preTips = new List<string>();
        private List<string> _preTipsClip = new List<string>();
        private List<string> _postTips = new List<string>();
        private List<string> _postTipsClip = new List<string>();
        string _itemSucces;
        string _itemSuccesClip;

        private int _currentPreTip = 0;
        private int _currentPostTip = 0;

        private float _idleTimer;
        private bool _suspended;

        private AudioSource _audioSource;

        bool _initialized = false;

        void Awake()
        {
            // A second copy is destroyed at once, before its Start can subscribe to scene loads or
            // touch the panel.
            if (_instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            _instance = this;
        }

        void Start()
        {
            SceneManager.sceneLoaded += SceneLoaded;

            _audioSource = GetComponent<AudioSource>();
            LoadDonderConvo();
            _instance._speachPanel.SetActive(false);
            // Idle tips stay off when the scene has no SceneInfo or SceneInfo disables them;
            // Suspend and an empty data set can also turn them off.
            _suspended = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;

            _initialized = true;
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            if (_audioSource)
            {
                _audioSource.Stop();
                _audioSource.time = 0;
            }
            LoadDonderConvo();
            _idleTimer = 0;
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);

            _suspended = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;

            // Drops any pending ItemPickupSpeaker retry so it cannot fire into the new scene.
            CancelInvoke();
        }

        void Update()
        {
            if (_timer > 0)
            {
                _timer -= Time.deltaTime;
                // While a bubble is showing, idle time does not build up, so a tip waits until
                // _idleTipRequirement seconds after the bubble ends.
                _instance._idleTimer = 0;
                if (_timer <= 0)
                {
                    _instance._speachPanel.GetComponent<Image>().DOFade(0, 0.2f);
                    _instance._text.DOFade(0, 0.2f).OnComplete(() =>
                    {
                        // A bubble shown during the fade keeps its panel.
                        if (_instance._timer <= 0)
                        {
                            _instance._speachPanel.SetActive(false);
                        }
                    });
                }
            }

            if (_suspended)
            {
                return;
            }

            _idleTimer += Time.deltaTime;
            // With the default 10 s, a tip appears after 10 s without a bubble or a NotIdle call,
            // and then the count restarts.
            if (_idleTimer >= _idleTipRequirement)
            {
                _idleTimer = 0;
                SpeakTip();
            }
        }

        public static void Speak(string text)
        {
            if (_instance == null)
            {
                return;
            }
            _instance._speachPanel.SetActive(true);
            _instance._text.text = text;
            _instance._text.color = new Color(0,0,0,0);
            _instance._text.DOFade(1, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);
            // With the default _timeVisible of 2, Update starts the fade-out about 2 s from now; a
            // new bubble before then restarts the countdown.
            _instance._timer = _instance._timeVisible;
        }

        public static void SpeakClip(string clip)
        {
            _instance._audioSource.clip = _instance._donderAudioLibrary.GetAudioClip(clip);
            _instance._audioSource.Play();
        }

        /// <summary>
        /// Lasts until the next scene load or Start recomputes _suspended from SceneInfo.
        /// </summary>
        public static void Suspend()
        {
            Debug.Log("Suspeding donder");
            if (_instance)
            {
                _instance._suspended = true;
            }
        }

        public static void Stop()
        {
            _instance._audioSource.Stop();
        }

        public static void NotIdle()
        {
            if (_instance)
            { 
                _instance._idleTimer = 0;
            }
        }

        public void SpeakTip()
        {
            NotIdle();

            if (_suspended)
            {
                return;
            }

            // Rebinds the shared instance to this component when the stored one no longer has a
            // panel.
            if (_instance._speachPanel == null)
            {
                _instance = this;
            }

			// Picks the line: a fixed hush line with no clip while dialogue waits for the next
			// line or is paused, pre-item tips while ItemsCollected differs from CurrentScene, and
			// post-item tips otherwise.
			if (DialogueManager_1.Instance.State == DialogueManager_1.DialogueState.waitfornextline || DialogueManager_1.Instance.State == DialogueManager_1.DialogueState.pause)
			{
				Debug.Log ("sst tip");
				_instance._text.text = "Ssst! Luister!";
				_instance._audioSource.clip = null;
            } else if (Player.Instance.ItemsCollected != Player.Instance.CurrentScene)
            {
				Debug.Log ("Pre tip");
				if (_instance._preTips.Count <= _instance._currentPreTip)
				{
					Debug.LogWarning("There is no pre item tip for this scene.");
					return;
				}
				_instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._preTipsClip[_instance._currentPreTip]);
				_instance._text.text = _instance._preTips[_instance._currentPreTip];
				// Tips cycle in order and wrap: with three tips, successive calls show 0, 1, 2, 0,
				// and so on.
				_instance._currentPreTip++;
				if (_instance._currentPreTip == _instance._preTips.Count)
				{
					_instance._currentPreTip = 0;
				}
			} else
			{
				Debug.Log ("Post tip");
				if (_instance._postTips.Count <= _instance._currentPostTip)
				{
					Debug.LogWarning("There is no post item tip for this scene.");
					return;
				}
				_instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._postTipsClip[_instance._currentPostTip]);
				_instance._text.text = _instance._postTips[_instance._currentPostTip];
				_instance._currentPostTip++;
				if (_instance._currentPostTip == _instance._postTips.Count)
				{
					_instance._currentPostTip = 0;
				}
			}
            
            // Activated only once there is a line, so a scene without tips leaves no panel up.
            _instance._speachPanel.SetActive(true);
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._text.DOFade(1, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);
            _instance._timer = _instance._timeVisible;
            _instance._audioSource.Play();
        }

        public static void ItemPickupSpeak()
        {
            _instance.ItemPickupSpeaker();
        }

        void ItemPickupSpeaker()
        {
            NotIdle();
            if (DialogueManager_1.Instance.State != DialogueManager_1.DialogueState.ready && DialogueManager_1.Instance.State != DialogueManager_1.DialogueState.input)
            {
                // Retries by method name every second until dialogue is ready or takes input; a
                // scene load cancels the retry.
                _instance.Invoke("ItemPickupSpeaker", 1);
                return;
            }

            _instance._speachPanel.SetActive(true);

            //Donder succes
            _instance._text.text = _instance._itemSucces;
            _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._itemSuccesClip);

            //Show donder
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._text.DOFade(1, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);
            _instance._timer = _instance._timeVisible;

            //Play Sound
            _instance._audioSource.Play();
        }

        private void LoadDonderConvo()
        {
            _instance._speachPanel.SetActive(false);
            if (SceneInfo.Instance == null)
            {
                return;
            }

            int curScene = SceneInfo.Instance.GetSceneNum();
            // The first scene in SceneDB reads its lines under scene number 0.
            if (curScene == SceneInfo.Instance.SceneDB.GetFirstScene())
            {
                curScene = 0;
            }

            Debug.Log("Donder convo data lines: " + _donder.dataArray.Count() + ", for scene: " + curScene);

            if (_donder.dataArray.Count() == 0)
            {
                _suspended = true;
                return;
            }

            // Rows match when Scene equals the number as text, e.g. scene 3 matches "3"; Wanneer
            // picks the group: "tips" for pre-item, "na succes" for post-item, "Succes" for the
            // pickup line.
            _preTips = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Text).ToList();
            _preTipsClip = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Filename).ToList();
            _postTips = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Text).ToList();
            _postTipsClip = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Filename).ToList();

            // Get the succes donder item
            var itemSucces = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "Succes").FirstOrDefault();
            // Without a Succes row, the previous scene's pickup line and clip stay in place.
            if (itemSucces != null)
            {
                _itemSucces = itemSucces.Text;
                _itemSuccesClip = itemSucces.Filename;
            }

            // Counters restart so a new scene begins with its first tip.
            _currentPreTip = 0;
            _currentPostTip = 0;
            Debug.Log("Loaded donde convo. Pretips: " + _preTips.Count + ", Posttips: " + _postTips.Count +".");
        }
    }
}
