/*
 * Shows and hides a quit panel. While it is open, whichever of the three dialogue managers exist
 * are paused, and they resume when it closes. Every scene load hides the panel. Quit clears the
 * restartExperiment preference, tears down the persistent GUI and the event system, and loads the
 * main menu.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using RalviTra.IxneRia.UI;
using UnityEngine.EventSystems;

namespace NorsaRa.AvaAndTrix {
    public class QuitPanel : MonoBehaviour {
        [FormerlySerializedAs("panel")]
        [FormerlySerializedAs("Panel")]
        public GameObject _panel;

        private bool _showing;

        void Start() {
            SceneManager.sceneLoaded += SceneLoaded;
        }

        void OnDestroy() {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        /// <summary>
        /// Because Hide also resumes dialogue, a scene load leaves any existing dialogue manager
        /// resumed.
        /// </summary>
        void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode) {
            Hide();
        }

        public void Toggle() {
            if(_showing) {
                Hide();
            }
            else {
                Show();
            }
        }

        public void Show() {
            _panel.gameObject.SetActive(true);
            _showing = true;
            if(DialogueManager_1.Instance) {
                DialogueManager_1.Instance.Pause();
            }
            if(DialogueManager_2.Instance) {
                DialogueManager_2.Instance.Pause();
            }
            if(DialogueManager_3.Instance) {
                DialogueManager_3.Instance.Pause();
            }
        }

        public void Hide() {
            _panel.gameObject.SetActive(false);
            _showing = false;
            if(DialogueManager_1.Instance) {
                DialogueManager_1.Instance.Resume();
            }
            if(DialogueManager_2.Instance) {
                DialogueManager_2.Instance.Resume();
            }
            if(DialogueManager_3.Instance) {
                DialogueManager_3.Instance.Resume();
            }
        }

        public void Quit() {
            PlayerPrefs.SetInt("restartExperiment", 0);

            // Destroys the drive canvas so I don't get a null reference when trying to access some stuff that I'd like to access (like DialogueManager.Instance)
            if(GUIFunctions.Instance)
                Destroy(GUIFunctions.Instance.gameObject, 0.2f);
            // The GUI object is destroyed with a 0.2-second delay, so GUIFunctions.Instance still
            // exists for the scene load below; the event system is removed at once.
            DestroyImmediate(EventSystem.current.gameObject);

            // Go to the main menu
            GUIFunctions.Instance.GoToSceneLiteral("MainMenu");
        }
    }
}
