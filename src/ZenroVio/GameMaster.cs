/*
 * Swaps scene prefabs inside SceneContainer behind a full-screen colour fade. Next, Prev, Reload
 * and Goto all set currentScene and start LoadScene. LoadScene fades the overlay in over half of
 * TransitionTime, destroys the old children, instantiates the new prefab and fades out over the
 * other half. NextScene starts a five-second window in which both NextScene and PrevScene are
 * ignored. Awake publishes the instance in the static current.
 */
using System.Collections;
using System.Collections.Generic;
using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenroVio
{
    /// <summary>
    /// Game master controlls scene switching etc
    /// </summary>
    public class GameMaster : MonoBehaviour
    {
        #region Properties
        [SerializeField] private float TransitionTime = 0.5f;

        [SerializeField] private Transform SceneContainer;
        [Header("Scenes prefabs")]
        [SerializeField] private GameObject SceneTitle;
        [SerializeField] private GameObject ScenePicknick;
        [SerializeField] private GameObject SceneNest;
        [SerializeField] private GameObject ScenePanorama;
        [SerializeField] private GameObject SceneExperiment;
        [SerializeField] private GameObject SceneFeedback;
        [SerializeField] private GameObject SceneWin;
        [SerializeField] private GameObject SceneFail;
        [Header("Transition")]
        [SerializeField] private UnityEngine.UI.Image ScreenClear;
        [SerializeField] private Color TransitionColor;

        private Scene currentScene = Scene.title;
        public static GameMaster current;

        [Header("Misc")]
        [SerializeField] public ActionOnEvent.ActionEvent SceneChangeEvent = new ActionOnEvent.ActionEvent();

        private float SceneLoadTime = -1;
        #endregion

        #region Unity Calls
        void Awake()
        {
            current = this;
        }

        void Start()
        {
            Time.timeScale = 1;

            StartCoroutine(LoadScene(currentScene, false));
        }

        void OnDestroy()
        {
        }

        #endregion

        #region Scene Loading

        public void PrevScene()
        {
            // A value of -1 means no window has started yet. Only NextScene starts one, so
            // PrevScene does not block a following call.
            if (SceneLoadTime != -1 && (Time.time - SceneLoadTime) < 5)
                return;

            currentScene--;
            StartCoroutine(LoadScene(currentScene));
        }

        public void NextScene()
        {
            if (SceneLoadTime != -1 && (Time.time - SceneLoadTime) < 5)
                return;

            SceneLoadTime = Time.time;

            currentScene++;
            StartCoroutine(LoadScene(currentScene));
        }

        public void ReloadScene()
        {
            StartCoroutine(LoadScene(currentScene));
        }

        public void GotoScene(int scene)
        {
            currentScene = (Scene)scene;
            StartCoroutine(LoadScene(currentScene));
        }

        /// <summary>
        /// With fadein false (the first load in Start), the fade-in is skipped, so the new scene
        /// appears under an overlay that fades out.
        /// </summary>
        private IEnumerator LoadScene(Scene scene, bool fadein = true)
        {
            SceneChangeEvent.Invoke();

            float timer = 0;
            ScreenClear.enabled = true;

            if (fadein)
            {
                // With TransitionTime 0.5, alpha climbs to 1 over the first 0.25 s.
                while (timer < (TransitionTime / 2))
                {
                    timer += Time.deltaTime;
                    float ratio = Mathf.Clamp(timer / (TransitionTime / 2), 0, 1);
                    TransitionColor.a = ratio;
                    ScreenClear.color = TransitionColor;
                    yield return null;
                }
            }

            // Pins the timer to the midpoint so the fade-out half starts from full opacity, even
            // when the fade-in was skipped.
            timer = (TransitionTime / 2);

            yield return null;

            foreach (Transform child in SceneContainer)
            {
                Destroy(child.gameObject);
            }

            // Builds currentScene, not the scene argument; each caller sets currentScene before
            // starting the load.
            GameObject sceneObj = Instantiate(GetScenePrefab(currentScene), Vector3.zero, Quaternion.identity, SceneContainer);

            sceneObj.SetActive(true);

            yield return null;

            while (timer < TransitionTime)
            {
                timer += Time.deltaTime;
                // At timer 0.375 with TransitionTime 0.5: 1 − (0.125 / 0.25) = 0.5 alpha.
                float ratio = 1 - Mathf.Clamp((timer - (TransitionTime / 2)) / (TransitionTime / 2), 0, 1);
                TransitionColor.a = ratio;
                ScreenClear.color = TransitionColor;
                yield return null;
            }

            ScreenClear.enabled = false;
        }

        private GameObject GetScenePrefab(Scene scene)
        {
            switch (scene)
            {
                case Scene.title:         return SceneTitle;
                case Scene.picknick:      return ScenePicknick;
                case Scene.nest:          return SceneNest;
                case Scene.panorama:      return ScenePanorama;
                case Scene.experiment:    return SceneExperiment;
                case Scene.feedback:      return SceneFeedback;
                case Scene.win:           return SceneWin;
                case Scene.fail:          return SceneFail;
                // Any value outside the enum, such as from GotoScene or stepping past either end,
                // yields null.
                default:                  return null;
            }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Order sets the numbering used by NextScene, PrevScene and GotoScene: title is 0 and fail
        /// is 7.
        /// </summary>
        public enum Scene
        {
            title,
            picknick,
            nest,
            panorama,
            experiment,
            feedback,
            win,
            fail
        }

        #endregion

        public void QuitToMenu() => EpisodeManager.Instance.LoadScene("MainMenu", false);
    }
}
