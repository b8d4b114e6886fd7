using System.Collections.Generic;

using DG.Tweening;

using RalviTra.IxneRia.UI;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorsaRa.AvaAndTrix {

    /// <summary>
    /// Main UI script that holds main UI functionality
    /// Should only be one of these in a scene
    /// </summary>
    public class GUIFunctions : MonoBehaviour {
        /// <summary>
        /// Set in Awake by the first instance; any later copy destroys itself, so this always
        /// points at the surviving object.
        /// </summary>
        public static GUIFunctions Instance;

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names loading into the
        /// renamed fields.
        /// </summary>
        [FormerlySerializedAs("DestroyOnLoad")]
        [SerializeField]
        private bool _destroyOnLoad;

        [FormerlySerializedAs("DialogueCuttoff")]
        [SerializeField]
        private bool _dialogueCuttoff;

        [FormerlySerializedAs("MainCanvas")]
        [SerializeField] 
        private GameObject _mainCanvas;

        [FormerlySerializedAs("DialoguePrefab")]
        [SerializeField]
        private GameObject _dialoguePrefab;

        [FormerlySerializedAs("UnlockParticle")]
        [SerializeField]
        private GameObject _unlockParticle;

        /// <summary>
        /// Looping tween on the next scene's button; it is killed on every scene load.
        /// </summary>
        private Tweener _nextButtonScalePunchTweener;
        private GameObject _dialogueInstance;

        private GameObject _unlockHintInstance;

        public GameObject InputParticle;

        [FormerlySerializedAs("solidLine")][FormerlySerializedAs("SolidLine")]
        public Image _solidLine;

        [FormerlySerializedAs("inventoryButtons")][FormerlySerializedAs("InventoryButtons")]
        public List<Button> _inventoryButtons = new List<Button>();

        [FormerlySerializedAs("locationIcons")][FormerlySerializedAs("LocationIcons")]
        public List<Image> _locationIcons = new List<Image>();

        [FormerlySerializedAs("objectIcons")][FormerlySerializedAs("ObjectIcons")]
        public List<Image> _objectIcons = new List<Image>();

        #region AVAISODE
        [FormerlySerializedAs("DialogueTextMultiplier")]
        [SerializeField]
        private float _dialogueTextMultiplier = 1;

        [FormerlySerializedAs("DialogueTextCharacterCutoff")]
        [SerializeField]
        private int _dialogueTextCharacterCutoff = 10;

        public int TargetFPS = 30;
        #endregion

        /// <summary>
        /// Function called when the scene wakes up
        /// </summary>
        private void Awake() {
            // A second GUIFunctions arriving with a new scene removes itself, so the first
            // instance and its inventory state survive. It is kept across loads only when
            // _destroyOnLoad is false.
            if(Instance != null && Instance != this) {
                Destroy(gameObject);
            }
            else {
                Instance = this;
                if(!_destroyOnLoad) {
                    DontDestroyOnLoad(gameObject);
                }
            }

            // This runs even on a duplicate that is about to be destroyed.
            Application.targetFrameRate = TargetFPS;
        }

        /// <summary>
        /// Function called on the first frame of the gameobject's lifetime
        /// </summary>
        private void Start() {
            SceneManager.sceneLoaded += SceneLoaded;
            // The first scene is already loaded before this subscription, so the handler is run
            // once by hand. The default Scene passed is never read.
            SceneLoaded(new Scene(), LoadSceneMode.Single);
            PlayerPrefs.SetInt("restartExperiment", 0);
        }

        /// <summary>
        /// Function called when the scriot is destroyed
        /// Unsubscribes delegate
        /// </summary>
        void OnDestroy() {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        /// <summary>
        /// Delegate function called when a scene is loaded
        /// </summary>
        void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode) {
            // Stops the endless punch loop started in UpdateButtons, so it does not carry into the
            // next scene.
            if(_nextButtonScalePunchTweener != null) {
                _nextButtonScalePunchTweener.Kill();
            }

            // A copy that is not kept across loads skips the whole per-scene refresh.
            if(_destroyOnLoad) {
                return;
            }
            // Camera.main is a new object in each scene, so the canvas camera must be reassigned.
            _mainCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
            if(_unlockHintInstance) {
                Destroy(_unlockHintInstance);
            }

            // The 0.2 s delay lets Player's own sceneLoaded handler update CurrentScene before the
            // icons and buttons read it.
            Invoke("UpdateLocationIcon", .2f);
            Invoke("UpdateButtons", .2f);

            foreach(Button button in _inventoryButtons) {
                // Resets any scale left mid-punch by the tween killed above.
                button.transform.localScale = Vector3.one;
            }
            // Starts a 0.5 s timer, after which the inventory slides out.
            InventoryAnimation.Instance.SlideOutIn(0.5f);
        }

        /// <summary>
        /// Function used to display dialogue
        /// </summary>
        /// <param name="text">Text to display in the dialoge bubble</param>
        /// <param name="duration">Amount of time to display for</param>
        /// <param name="background">Sprite to change the dialoge bubble's image to</param>
        /// <param name="position">Position of the dialogue bubble</param>
        public void DisplayDialogue(string text, float duration, Sprite background, Vector3 position) {
            // Only the newest bubble is kept in _dialogueInstance, so RemoveDialogue removes just
            // that one.
            _dialogueInstance = Instantiate(_dialoguePrefab);
            _dialogueInstance.transform.SetParent(_mainCanvas.transform);
            // First sibling draws behind the other children of the canvas.
            _dialogueInstance.transform.SetAsFirstSibling();
            _dialogueInstance.transform.localRotation = Quaternion.identity;
            _dialogueInstance.transform.position = position;
            _dialogueInstance.transform.localScale = (Vector3.one * _dialogueTextMultiplier);
            // 9999 effectively turns the character cutoff off when _dialogueCuttoff is false.
            _dialogueInstance.GetComponent<DialogueText>().Init(text, duration, background,
                _dialogueCuttoff ? _dialogueTextCharacterCutoff : 9999);
        }

        /// <summary>
        /// Removes the visible dialog
        /// </summary>
        public void RemoveDialogue() {
            if(_dialogueInstance) {
                // DestroyImmediate removes the bubble in the same frame, before any new bubble is
                // shown.
                DestroyImmediate(_dialogueInstance);
            }
        }

        #region AVAISODE
        /// <summary>
        /// Function used to go to a scene by literal scene name
        /// </summary>
        /// <param name="scene">Literal scene name in /Scenes</param>
        public void GoToSceneLiteral(string scene) {
            EpisodeManager.Instance.LoadScene(scene);
        }

        /// <summary>
        /// Function used to navigate around the workspace (Can only go to unlocked puzzle screens)
        /// </summary>
        /// <param name="scenenum">XML scene number</param>
        public void GoToScene(string scenenum) {
            // The scene name must contain an underscore, or Split(...)[1] throws. For example,
            // "x_experiment" counts as a puzzle screen.
            string scene = SceneInfo.Instance.SceneDB.TranslateFromXMLToUnity(scenenum);

            // Puzzle screens have "experiment" after the first underscore
            bool isPuzzleScreen = scene.Split('_')[1] == "experiment";

            if(isPuzzleScreen) {
                // We're going to the puzzle screen
                EpisodeManager.Instance.LoadScene(scene);

                // Update the location icon
                int lastIndex = _locationIcons.Count - 1;
                int secondLastIndex = lastIndex - 1;
                _locationIcons[secondLastIndex].enabled = false;
                _locationIcons[lastIndex].enabled = true;
                return;
            }

            // Set the event system to be empty so that button interactions can work again
            EventSystem.current.SetSelectedGameObject(null);

            // Only allow buttons to change scenes if they are unlocked
            if(SceneInfo.Instance.SceneDB.TranslateUnityToInt(scene) <= Player.Instance.UnlockedScenes) {
                // By setting judgement to false, we prevent a UnlockedHint from occuring
                _punchLocationIcon = false;

                // This runs with _punchLocationIcon false, so no punch tweens start for this
                // navigation.
                UpdateButtons();
                // Puts the camera at its standard position before the new scene loads.
                Camera.main.transform.position = new Vector3(0, 0, -15);
                EpisodeManager.Instance.LoadScene(scene);
            }
            else {
                Debug.Log("Cannot load, not unlocked");
            }
        }
        #endregion

        /// <summary>
        /// Function used to update the inventory buttons
        /// </summary>
        public void UpdateButtons() {
            // Button i stands for scene i + 1. Scenes 1..UnlockedScenes map to indices
            // 0..UnlockedScenes-1.
            for(int i = 0; i < _inventoryButtons.Count; i++) {
                /// If we are within bounds of the amount of buttons unlocked
                if(i <= Player.Instance.UnlockedScenes - 1) {
                    // If our player is currently on a scene
                    if(i == Player.Instance.CurrentScene - 1) {

                        // Set the current level button sprite to the current scene sprite
                        _inventoryButtons[i].image.sprite = Resources.Load<Sprite>("Inventory/circle-visited-screen");
                    }

                    // Resizes to the sprite that may have just been swapped in.
                    _inventoryButtons[i].image.SetNativeSize();

                    // Check to see if we unlocked the next scene
                    if(Player.Instance.NextUnlocked && i + 1 == Player.Instance.CurrentScene && _inventoryButtons.Count - 1 != i) {
                        // Destroy the current UnlockHint
                        if(_unlockHintInstance) {
                            Destroy(_unlockHintInstance);
                        }

                        // Instantiate a new UnlockHint ontop of the next scene
                        _unlockHintInstance = Instantiate(_unlockParticle);
                        _unlockHintInstance.name = "UnlockHint";
                        _unlockHintInstance.GetComponent<Renderer>().sortingLayerName = "Item";
                        if(_inventoryButtons.Count != i + 1) {
                            _unlockHintInstance.transform.position = _inventoryButtons[i + 1].transform.position;
                            // Parented so the hint moves with the button when the inventory
                            // slides.
                            _unlockHintInstance.transform.parent = _inventoryButtons[i + 1].transform;

                            // Set the next level button sprite to the appropriate next level on location
                            _inventoryButtons[i + 1].image.sprite = Resources.Load<Sprite>("Inventory/circle-unlocked");

                            _inventoryButtons[i + 1].image.SetNativeSize();
                        }
                        
                        
                        if(_punchLocationIcon) {
                            // Punch scale the last scene node because the player completed it
                            _inventoryButtons[i].transform.DOPunchScale(new Vector3(.3f, .3f), .5f, 4, .5f);
                        }
                        
                        // SetLoops(-1) repeats until SceneLoaded kills the tween.
                        if(_punchLocationIcon) {
                            // Continuosly punch scale the next scene node since the player can go there now
                            _nextButtonScalePunchTweener = _inventoryButtons[i + 1].transform.DOPunchScale(new Vector3(.15f, .15f), 2, 1, .5f)
                                .SetLoops(-1);
                        }

                        // Make sure that whenever we go to another scene, the UnlockHint for the previous node does not occur
                        _punchLocationIcon = true;
                    }
                }
            }
        }

        /// <summary>
        /// Function used to update the location icons on the inventory
        /// </summary>
        public void UpdateLocationIcon() {
            // A copy that is not kept across loads leaves the icons alone.
            if(_destroyOnLoad) {
                return;
            }
            // Exactly one icon is lit, at index CurrentScene - 1. None is lit if CurrentScene is
            // out of range.
            for(int i = 0; i < _locationIcons.Count; i++) {

                // If the location icon is the current scene
                if(i + 1 == Player.Instance.CurrentScene) {
                    _locationIcons[i].enabled = true;
                }
                else {
                    _locationIcons[i].enabled = false;
                }
            }
        }

        /// <summary>
        /// Function used to update the items on the inventory
        /// </summary>
        public void UpdateItemIcons() {
            for(int i = 0; i < _objectIcons.Count; i++) {
                // Each icon's parent must be named with an integer, or int.Parse throws. The
                // parent named "0" shows once one item is collected. Icons are only ever turned on
                // here, never off.
                if(int.Parse(_objectIcons[i].transform.parent.name) + 1 <= Player.Instance.ItemsCollected) {
                    _objectIcons[i].enabled = true;
                    _objectIcons[i].SetNativeSize();
                }
            }
        }

        /// <summary>
        /// Function used to update the long line of the buttons
        /// </summary>
        public void UpdateLine() {
            // Each unlock adds one segment. With 5 location icons, that is 1/4 = 0.25 per call, so
            // the line is full after 4 unlocks.
            _solidLine.fillAmount += 1.0f / (_locationIcons.Count - 1);
        }

        /// <summary>
        /// Whether the inventory buttons get punch scaled when the next scene unlocks
        /// </summary>
        private bool _punchLocationIcon = true;
    }
}
