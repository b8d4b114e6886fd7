/*
 * Singleton that keeps the scene progress counters and, when an item is collected in the newest
 * unlocked scene, advances them and refreshes the inventory UI through GUIFunctions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NorsaRa.AvaAndTrix {
    public class Player : MonoBehaviour {
        public int CurrentScene;
        public int UnlockedScenes;
        public int ItemsCollected;

        public bool NextUnlocked;

        public bool DebugMode;

        public static Player Instance;

        private GUIFunctions UI;

        void Awake() {
            if(Instance != null && Instance != this) {
                Destroy(gameObject);
            }
            else {
                Instance = this;
            }
        }

        // Use this for initialization
        void Start() {
            SceneManager.sceneLoaded += SceneLoaded;
            UI = GUIFunctions.Instance;
            UnlockedScenes = 1;
        }

        /// <summary>
        /// Function called when the script is destroyed
        /// </summary>
        void OnDestroy() {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        private void Update() {
            if(DebugMode) {
                if(Input.GetKeyDown(KeyCode.Space)) {
                    CollectObject();
                }
            }
        }

        void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode) {
            // Each scene load clears NextUnlocked, so the unlock hint appears only in the scene
            // where the item was just collected.
            CurrentScene = SceneInfo.Instance.SceneDB.GetItemNum();
            NextUnlocked = false;
        }

        public void CollectObject() {
            // Only the newest unlocked scene counts. For example, in scene 2 with 2 unlocked,
            // UnlockedScenes becomes 3, and a second pickup there no longer matches. NextUnlocked
            // is set and UpdateButtons runs before the increment so that the hint lands on the
            // next button.
            if(CurrentScene == UnlockedScenes) {
                NextUnlocked = true;
                UI.UpdateButtons();
                UI.UpdateLine();
                UnlockedScenes++;
                ItemsCollected++;
                UI.UpdateItemIcons();

                SoundManager._instance.PlaySound("button3");
            }
            
        }
    }
}
