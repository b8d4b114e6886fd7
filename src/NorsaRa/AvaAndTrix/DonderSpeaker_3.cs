/*
 * Shows a helper character's speech bubble and voice lines: spoken text, idle tips and an
 * item-pickup line, with one active instance reached through static methods. On every scene load,
 * LoadDonderConvo pulls the Donder rows for that scene into parallel text and clip lists, and the
 * bubble and audio are reset. Update counts the bubble's visibility timer down, fades the bubble
 * out, and adds up idle time; after _idleTipRequirement seconds without a NotIdle call, SpeakTip
 * shows the next tip. DialogueManager_3 calls NotIdle while its dialogue runs, and its State is
 * read here, so tips and the pickup line depend on it.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace NorsaRa.AvaAndTrix
{
    public class DonderSpeaker_3 : MonoBehaviour
    {
        [FormerlySerializedAs("SpeachPanel")]
        [SerializeField]
        private GameObject _speachPanel;

        [FormerlySerializedAs("Text")]
        [SerializeField]
        private Text _text;

        [FormerlySerializedAs("TimeVisible")]
        [SerializeField]
        private float _timeVisible = 2f;

        [FormerlySerializedAs("IdleTipRequirement")]
        [SerializeField]
        private float _idleTipRequirement = 10f;

        [FormerlySerializedAs("donder")]
        [SerializeField]
        private Donder _donder;

        [SerializeField]
        private DonderAudioLibrary _donderAudioLibrary;

        private static DonderSpeaker_3 _instance;
        /// <summary>
        /// Seconds left on the shown bubble; while above zero it also holds _idleTimer at 0.
        /// </summary>
        private float _timer;

        /// <summary>
        /// Text and clip name of the scene's first "Succes" row.
        /// </summary>
        private string _itemSucces;
        private string _itemSuccesClip;

        /// <summary>
        /// Texts and clip names of the "tips" and "na succes" rows; each clip list lines up index
        /// for index with its text list.
        /// </summary>
        private System.Collections.Generic.List<string> _preTips = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> _preTipsClip = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> _postTips = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<string> _postTipsClip = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Next tip to speak from each list; wraps to 0 after the last entry.
        /// </summary>
        private int _currentPreTip;
        private int _currentPostTip;

        private float _idleTimer;
        /// <summary>
        /// True when no SceneInfo exists, the scene turns IdleTips off, or after Suspend; idle time
        /// is then not counted.
        /// </summary>
        private bool _suspended;

        private AudioSource _audioSource;

        private void Awake()
        {
            if (_instance != null)
            {
                // The whole duplicate GameObject is destroyed, so the first instance keeps serving
                // the static methods.
                DestroyImmediate(gameObject);
                return;
            }

            _instance = this;
        }

        private void Start()
        {
            SceneManager.sceneLoaded += SceneLoaded;

            _audioSource = GetComponent<AudioSource>();

            // Loads the tips for the scene already present; the handler subscribed above covers
            // later loads.
            LoadDonderConvo();
            _instance._speachPanel.SetActive(false);

            // Without a SceneInfo tips stay suspended. The IdleTips flag is read again on every
            // scene load.
            _suspended = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            if (_audioSource)
            {
                // Audio from the previous scene stops at load.
                _audioSource.Stop();
                _audioSource.time = 0f;
            }

            LoadDonderConvo();

            _idleTimer = 0f;

            // The bubble is made fully transparent at once instead of faded, so nothing from the
            // last scene stays visible.
            _instance._text.color                                    = new Color(0f, 0f, 0f, 0f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            _suspended                                               = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;

            // Cancels any pending ItemPickupSpeaker retry that was queued on this component by
            // Invoke.
            CancelInvoke();
        }

        private void Update()
        {
            if (_timer > 0f)
            {
                _timer            -= Time.deltaTime;
                // A visible bubble counts as activity, so the idle count does not build up while
                // one is shown.
                _instance._idleTimer = 0f;

                if (_timer <= 0f)
                {
                    _instance._speachPanel.GetComponent<Image>().DOFade(0f, 0.2f);
                    // A bubble shown during the fade keeps its panel.
                    _instance._text.DOFade(0f, 0.2f).OnComplete(() => { if (_instance._timer <= 0f) _instance._speachPanel.SetActive(false); });
                }
            }

            if (_suspended)
            {
                return;
            }

            _idleTimer += Time.deltaTime;
            // With the default 10 s, a tip comes 10 s after the last NotIdle call or visible
            // bubble, and the count restarts from 0.
            if (_idleTimer >= _idleTipRequirement)
            {
                _idleTimer = 0f;
                SpeakTip();
            }
        }

        /// <summary>
        /// Fades the panel and text in over 0.2 s and restarts the visibility timer, so a new call
        /// replaces the text already shown; without an instance it returns quietly.
        /// </summary>
        public static void Speak(string text)
        {
            if (_instance == null)
            {
                return;
            }
            _instance._speachPanel.SetActive(true);
            _instance._text.text = text;
            _instance._text.color                                    = new Color(0f, 0f, 0f, 0f);
            _instance._text.DOFade(1f, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            _instance._speachPanel.GetComponent<Image>().DOFade(1f, 0.2f);
            _instance._timer = _instance._timeVisible;
        }

        /// <summary>
        /// Plays a library clip by name on the speaker's own AudioSource, without a bubble.
        /// </summary>
        public static void SpeakClip(string clip)
        {
            _instance._audioSource.clip = _instance._donderAudioLibrary.GetAudioClip(clip);
            _instance._audioSource.Play();
        }

        /// <summary>
        /// Stops idle tips until the next scene load recomputes _suspended.
        /// </summary>
        public static void Suspend()
        {
            if (_instance)
            {
                _instance._suspended = true;
            }
        }

        public static void Stop()
        {
            // Cuts the current voice line; DialogueManager_3 calls this when an awaited Input
            // arrives.
            _instance._audioSource.Stop();
        }

        /// <summary>
        /// Restarts idle counting; does nothing without an instance.
        /// </summary>
        public static void NotIdle()
        {
            if (_instance)
            {
                _instance._idleTimer = 0f;
            }
        }

        public void SpeakTip()
        {
            // Resetting first means that even a tip that is not shown restarts the idle wait.
            NotIdle();
            Debug.Log("speak tip");

            if (_suspended)
            {
                return;
            }

            // When the stored instance has lost its panel reference, this component takes its
            // place.
            if (_instance._speachPanel == null)
            {
                _instance = this;
            }

            // During timed dialogue the bubble asks for quiet instead of giving a tip, and no clip
            // is set.
            if (DialogueManager_3.Instance.State == DialogueManager_3.DialogueState.pause || DialogueManager_3.Instance.State == DialogueManager_3.DialogueState.waitfornextline)
            {
                _instance._text.text        = "Ssst! Luister!";
                _instance._audioSource.clip = null;
            }
            else
            {
                // Pre-item tips are used while ItemsCollected differs from CurrentScene, and
                // post-item tips once they match.
                if (Player.Instance.ItemsCollected != Player.Instance.CurrentScene)
                {
                    // An empty list only logs a warning; no bubble is shown.
                    if (_instance._preTips.Count <= _instance._currentPreTip)
                    {
                        Debug.LogWarning("There is no pre item tip for this scene.");
                        return;
                    }

                    _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._preTipsClip[_instance._currentPreTip]);

                    _instance._text.text = _instance._preTips[_instance._currentPreTip];
                    _instance._currentPreTip++;
                    // With three tips the index goes 0, 1, 2 and back to 0.
                    if (_instance._currentPreTip == _instance._preTips.Count)
                    {
                        _instance._currentPreTip = 0;
                    }
                }
                else
                {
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
            }

            // Activated only once there is a line, so a scene without tips leaves no panel up.
            _instance._speachPanel.SetActive(true);
            _instance._text.color = new Color(0f, 0f, 0f, 0f);
            _instance._text.DOFade(1f, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            _instance._speachPanel.GetComponent<Image>().DOFade(1f, 0.2f);
            _instance._timer = _instance._timeVisible;

            // Plays the chosen tip clip; in the quiet case the clip has been set to null.
            _instance._audioSource.Play();
        }

        public static void ItemPickupSpeak()
        {
            // ItemPickupSpeaker does the work and may delay itself.
            _instance.ItemPickupSpeaker();
        }

        private void ItemPickupSpeaker()
        {
            NotIdle();
            // While DialogueManager_3 is in pause or waitfornextline, this retries every second
            // until it is ready or awaiting input.
            if (DialogueManager_3.Instance.State != DialogueManager_3.DialogueState.ready
             && DialogueManager_3.Instance.State != DialogueManager_3.DialogueState.input)
            {
                _instance.Invoke("ItemPickupSpeaker", 1f);
                return;
            }

            _instance._speachPanel.SetActive(true);

            // Shows the "Succes" row found by LoadDonderConvo; if the scene has none, the values
            // from an earlier scene remain.
            _instance._text.text = _instance._itemSucces;
            _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._itemSuccesClip);

            _instance._text.color = new Color(0f, 0f, 0f, 0f);
            _instance._text.DOFade(1f, 0.2f);
            _instance._speachPanel.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            _instance._speachPanel.GetComponent<Image>().DOFade(1f, 0.2f);
            _instance._timer = _instance._timeVisible;

            _instance._audioSource.Play();
        }

        private void LoadDonderConvo()
        {
            if (_instance._speachPanel)
            {
                _instance._speachPanel.SetActive(false);
            }

            if (SceneInfo.Instance == null)
            {
                return;
            }

            int curScene = SceneInfo.Instance.GetSceneNum();

            // The first scene in SceneDB reads the rows tagged with Scene "0".
            if (curScene == SceneInfo.Instance.SceneDB.GetFirstScene())
            {
                curScene = 0;
            }

            // Scene is compared as text, so scene number 3 matches rows whose Scene is "3"; Where
            // and Select keep sequence order, so lists built with the same filters share indexes.
            _preTips      = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Text).ToList();
            _preTipsClip  = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Filename).ToList();
            _postTips     = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Text).ToList();
            _postTipsClip = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Filename).ToList();

            DonderData itemConvo = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "Succes").FirstOrDefault();

            if (itemConvo != null)
            {
                _itemSucces = itemConvo.Text;
                _itemSuccesClip = itemConvo.Filename;
            }


            // Each load starts both tip lists from their first entry.
            _currentPreTip  = 0;
            _currentPostTip = 0;
        }
    }
}
