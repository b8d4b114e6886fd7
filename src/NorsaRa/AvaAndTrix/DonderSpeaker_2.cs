using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Controls Donder's popup tips all around the game..
    /// </summary>
    public class DonderSpeaker_2 : MonoBehaviour
    {
        //=====================================================================================================================
        // MEMBERS
        //=====================================================================================================================

        // PUBLIC
        [FormerlySerializedAs("SpeachPanel")]
        [SerializeField]
        private GameObject _speachPanel;

        [FormerlySerializedAs("Text")]
        [SerializeField]
        private Text _text;

        [FormerlySerializedAs("donder")]
        [SerializeField]
        private Donder_2 _donder;

        // Time the notification is visible, with a fade in from the bottom and a fade out.
        [FormerlySerializedAs("TimeVisible")]
        [SerializeField]
        private float _timeVisible = 2f;

        // Seconds without speaking before triggering idle tip.
        [FormerlySerializedAs("IdleTipRequirement")]
        [SerializeField]
        private float _idleTipRequirement = 10f;

        [SerializeField]
        private DonderAudioLibrary _donderAudioLibrary;

        // PRIVATE
        private static DonderSpeaker_2 _instance;
        private float _timer;
        private List<string> _preTips = new List<string>();
        private List<string> _preTipsClip = new List<string>();
        private string _itemSucces;
        private string _itemSuccesClip;
        private List<string> _postTips = new List<string>();
        private List<string> _postTipsClip = new List<string>();
        private int _currentPreTip;
        private int _currentPostTip;
        private float _idleTimer;
        private bool _suspended;
        private AudioSource _audioSource;

        //=====================================================================================================================
        // FUNCTIONS
        //=====================================================================================================================

        /// <summary>
        /// Makes sure there's only one Donder speaker.
        /// </summary>
        private void Awake()
        {
            // Make sure there's only one instance.
            if (_instance != null)
            {
                // A later copy is removed at once so the first speaker keeps its panel, text and
                // audio references. Returning here leaves the stored instance untouched.
                DestroyImmediate(gameObject);

                return;
            }

            _instance = this;
        }


        /// <summary>
        /// Sets the scene loaded event. Loads the tips on first load of the scene
        /// </summary>
        private void Start()
        {
            // Only the surviving instance gets this far, because a copy destroyed in Awake never
            // runs Start. OnDestroy removes the handler again, and removing one that was never
            // added does nothing.
            SceneManager.sceneLoaded += SceneLoaded;

            _audioSource = GetComponent<AudioSource>();

            LoadDonderConvo();

            _instance._speachPanel.SetActive(false);

            // This runs after LoadDonderConvo, so the scene's IdleTips flag decides suspension
            // even when the table had no rows. SpeakTip then only logs a warning.
            _suspended = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;
        }

        /// <summary>
        /// Called when an object is removed (app shut down)
        /// </summary>
        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        /// <summary>
        /// Reloads the tips and resets Donder's state for the new scene.
        /// </summary>
        private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
        {
            // Rewinds the clip so a line from the previous scene does not carry on into the new
            // one.
            if (_audioSource)
            {
                _audioSource.Stop();
                _audioSource.time = 0;
            }

            // When there is no SceneInfo or the table is empty, the tip lists keep the previous
            // scene's values.
            LoadDonderConvo();

            _idleTimer = 0;

            // Reset donder text state
            _instance._text.color = new Color(0, 0, 0, 0);
            // Alpha 0 on both the text and the panel hides the bubble even if a fade was still
            // running.
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _suspended = !SceneInfo.Instance || !SceneInfo.Instance.IdleTips;

            // Drops pending ItemPickupSpeaker retries queued in the previous scene.
            CancelInvoke();
        }

        /// <summary>
        /// Takes care of the timer.
        /// </summary>
        private void Update()
        {
            // The bubble countdown runs before the suspend check, so bubbles from Speak still
            // close while tips are suspended.
            if (_timer > 0)
            {
                _timer -= Time.deltaTime;
                // The idle count is held at zero while a bubble shows. With 2 s visible and a 10 s
                // requirement, idle tips start about 12 s apart.
                _instance._idleTimer = 0;

                if (_timer <= 0)
                {
                    _instance._speachPanel.GetComponent<Image>().DOFade(0, 0.2f);
                    // The panel is deactivated only after the 0.2 s text fade has finished.
                    // A bubble shown during the fade keeps its panel.
                    _instance._text.DOFade(0, 0.2f).OnComplete(() => { if (_instance._timer <= 0) _instance._speachPanel.SetActive(false); });
                }
            }

            if (_suspended)
            {
                return;
            }

            _idleTimer += Time.deltaTime;

            if (_idleTimer >= _idleTipRequirement)
            {
                _idleTimer = 0;
                SpeakTip();
            }
        }

        /// <summary>
        /// Makes Donder say a chosen text
        /// </summary>
        public static void Speak(string text)
        {
            // Speak plays no audio. The idle count is still reset each frame while the bubble
            // shows.
            if (_instance == null)
            {
                return;
            }

            _instance._speachPanel.SetActive(true);
            _instance._text.text = text;

            // FADE
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._text.DOFade(1, 0.2f);

            // Alpha is forced to 0 first, so the bubble fades in from transparent even if one is
            // already showing.
            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);

            // START TIMER
            _instance._timer = _instance._timeVisible;
        }

        /// <summary>
        /// Makes Donder speak any given clip.
        /// </summary>
        public static void SpeakClip(string clip)
        {
            _instance._audioSource.clip = _instance._donderAudioLibrary.GetAudioClip(clip);
            _instance._audioSource.Play();
        }

        /// <summary>
        /// Stops Donder tips
        /// </summary>
        public static void Suspend()
        {
            // This is the only way to suspend tips between loads. Only Start and SceneLoaded clear
            // the flag, from SceneInfo.IdleTips.
            Debug.Log("Suspeding donder");
            if (_instance)
            {
                _instance._suspended = true;
            }
        }

        /// <summary>
        /// Stops Donder's audio
        /// </summary>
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
            // Resets the idle count even when tips are suspended.
            NotIdle();

            if (_suspended)
            {
                return;
            }

            // When the stored instance's panel reference is gone, this component takes over as the
            // instance.
            if (_instance._speachPanel == null)
            {
                _instance = this;
            }

            DialogueManager_2.DialogueState state = DialogueManager_2.Instance.State;

            // If the player is in the startscreen dialog, Donder says "Listen up!".
            if (state == DialogueManager_2.DialogueState.waitfornextline ||
                state == DialogueManager_2.DialogueState.pause)
            {
                // With a null clip, the Play call at the end makes no sound.
                _instance._audioSource.clip = null;
                _instance._text.text = "Ssst! Luister!";
            }

            // If the player is still looking for the item, select the next pre tip.
            else if (Player.Instance.ItemsCollected != Player.Instance.CurrentScene)
            {
                // This covers an empty list as well as an index past the end. No bubble is shown.
                if (_instance._preTips.Count <= _instance._currentPreTip)
                {
                    Debug.LogWarning("There is no pre item tip for this scene.");

                    return;
                }

                // Set audio
                _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._preTipsClip[_instance._currentPreTip]);

                // Set text
                _instance._text.text = _instance._preTips[_instance._currentPreTip];
                Debug.Log("audio clip name target: " + _instance._preTipsClip[_instance._currentPreTip]);
                Debug.Log("audio clip name: " + _instance._audioSource.clip.name);

                // Next index
                _instance._currentPreTip++;
                // The index wraps, so with 3 tips the order is 0, 1, 2, 0.
                if (_instance._currentPreTip == _instance._preTips.Count)
                {
                    _instance._currentPreTip = 0;
                }
            }

            // Otherwise, if the player has already found the target item, select the next post tip
            else
            {
                if (_instance._postTips.Count <= _instance._currentPostTip)
                {
                    Debug.LogWarning("There is no post item tip for this scene.");

                    return;
                }

                // Set audio
                _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._postTipsClip[_instance._currentPostTip]);

                // Set text
                _instance._text.text = _instance._postTips[_instance._currentPostTip];

                // Next index
                _instance._currentPostTip++;
                if (_instance._currentPostTip == _instance._postTips.Count)
                {
                    _instance._currentPostTip = 0;
                }
            }

            // Activated only once there is a line, so a scene without tips leaves no panel up.
            _instance._speachPanel.SetActive(true);

            // FADE
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._text.DOFade(1, 0.2f);

            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);

            // START TIMER
            _instance._timer = _instance._timeVisible;
            // Play comes last because each branch above picks the clip.
            _instance._audioSource.Play();
        }

        /// <summary>
        /// Makes donder say the succes kinda.
        /// </summary>
        public static void ItemPickupSpeak()
        {
            _instance.ItemPickupSpeaker();
        }

        private void ItemPickupSpeaker()
        {
            NotIdle();

            if (DialogueManager_2.Instance.State != DialogueManager_2.DialogueState.ready &&
                DialogueManager_2.Instance.State != DialogueManager_2.DialogueState.input)
            {
                // Retries once a second by method name until the dialogue is ready or waiting for
                // input. The string must match the method name.
                _instance.Invoke("ItemPickupSpeaker", 1f);
                return;
            }

            _instance._speachPanel.SetActive(true);
            _instance._text.text = _instance._itemSucces;
            _instance._audioSource.clip = _donderAudioLibrary.GetAudioClip(_instance._itemSuccesClip);

            // FADE
            _instance._text.color = new Color(0, 0, 0, 0);
            _instance._text.DOFade(1, 0.2f);

            _instance._speachPanel.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            _instance._speachPanel.GetComponent<Image>().DOFade(1, 0.2f);

            // START TIMER
            _instance._timer = _instance._timeVisible;
            _instance._audioSource.Play();
        }

        #region Donder Lines for a specific scene

        /// <summary>
        /// Text and clip lists use the same filters in the same order, so index i in one matches
        /// index i in the other.
        /// </summary>
        private void LoadDonderConvo()
        {
            // DEnsure the donder speaker is not open.
            _instance._speachPanel.SetActive(false);

            // if in startscreen, do nothing
            if (SceneInfo.Instance == null)
            {
                return;
            }

            int curScene = SceneInfo.Instance.GetSceneNum();

            // The first scene reads the rows marked scene 0.
            if (curScene == SceneInfo.Instance.SceneDB.GetFirstScene())
            {
                curScene = 0;
            }

            Debug.Log("Donder convo data lines: " + _donder.dataArray.Count() + ", for scene: " + curScene);

            // An empty table suspends tips and returns before the lists and indices are reset.
            if (_donder.dataArray.Count() == 0)
            {
                _suspended = true;

                return;
            }

            // load pre tip lines
            _preTips = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Text).ToList();
            _preTipsClip = _donder.dataArray.Where(x => x.Scene == "" + curScene).Where(x => x.Wanneer == "tips").Select(x => x.Filename).ToList();

            // Load post tip lines
            _postTips = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Text).ToList();
            _postTipsClip = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "na succes").Select(x => x.Filename).ToList();

            // Load items speech
            var line = _donder.dataArray.Where(x => x.Scene == string.Empty + curScene).Where(x => x.Wanneer == "Succes").FirstOrDefault();
            // With no "Succes" row, the success line from the previous scene is kept.
            if (line != null)
            {
                _itemSucces = line.Text;
                _itemSuccesClip = line.Filename;
            }

            _currentPreTip = 0;
            _currentPostTip = 0;

            Debug.Log("Loaded donde convo. Pretips: " + _preTips.Count + ", Posttips: " + _postTips.Count + ".");
        }

        #endregion

    }
}
