/*
 * Runs the episode as a sequence of scene prefabs under SceneContainer, stepping through them in
 * the order of the Scene enum. Each change goes through LoadScene, which fires SceneChangeEvent,
 * fades a full-screen image in, swaps the prefab, then fades the image out. Every public scene
 * change also stops the dialogue prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

namespace IxneRiaEP5
{
    public class GameMaster : MonoBehaviour
    {
        #region Variables

        [SerializeField] Transform SceneContainer;

        [Header("Scenes prefabs")]
        [SerializeField] GameObject SceneTitle;
        [SerializeField] GameObject SceneKluis;
        [SerializeField] GameObject SceneComputer;
        [SerializeField] GameObject SceneInternet;
        [SerializeField] GameObject SceneSpel;
        [SerializeField] GameObject SceneIP;
        [SerializeField] GameObject SceneWin;

        [Header("Transition")]
        [SerializeField] Image ScreenClear;
        [SerializeField] Color TransitionColor;
        [SerializeField] float TransitionTime = .5f;

        /// <summary>
        /// Defaults to title, the first enum value, so Start loads the title scene.
        /// </summary>
        Scene currentScene;

        #endregion

        public static GameMaster current;

        //miscelanous events
        [Header("Misc")]
        [SerializeField] public ActionOnEvent.ActionEvent SceneChangeEvent = new ActionOnEvent.ActionEvent();
        float SceneLoadTime = -1f; //-1 to allow instance loading

        private void Awake()
        {
            current = this;
        }

        private void Start()
        {
            Time.timeScale = 1;
            // Skips the fade-in, so the first scene appears with only the fade-clear half.
            StartCoroutine(LoadScene(currentScene, false));
        }


        #region Loading

        public void PrevScene()
        {
            // Only NextScene records SceneLoadTime, so this check blocks going back within 5 s of
            // the last NextScene. PrevScene itself can repeat freely.
            if (SceneLoadTime != -1 && Time.time - SceneLoadTime < 5f)
            {
                return;
            }
            currentScene--;
            StartCoroutine(LoadScene(currentScene));
            DialoguePrompt.current.StopDialogue();
        }

        public void NextScene()
        {
            if (SceneLoadTime != -1 && Time.time - SceneLoadTime < 5f)
            {
                return;
            }
            SceneLoadTime = Time.time;
            currentScene++;
            StartCoroutine(LoadScene(currentScene));
            DialoguePrompt.current.StopDialogue();
        }

        public void ReloadScene()
        {
            StartCoroutine(LoadScene(currentScene));
            DialoguePrompt.current.StopDialogue();
        }

        public void GotoScene(int scene)
        {
            currentScene = (Scene)scene;
            StartCoroutine(LoadScene(currentScene));
            DialoguePrompt.current.StopDialogue();
        }

        public void StopPlaying()
        {
            RalviTra.IxneRia.UI.EpisodeManager.Instance.LoadScene("MainMenu", false);
        }

        #endregion
        IEnumerator LoadScene(Scene scene, bool fadein = true)
        {
            SceneChangeEvent.Invoke();
            float timer = 0f;
            //Fade out
            ScreenClear.enabled = true;
            if (fadein)
            {
                // The first half of TransitionTime raises alpha from 0 to 1. With TransitionTime
                // 0.5, the screen is fully covered after 0.25 s.
                while (timer < TransitionTime / 2f)
                {
                    timer += Time.deltaTime;
                    float ratio = Mathf.Clamp(timer / (TransitionTime / 2f), 0f, 1f);
                    TransitionColor.a = ratio;
                    ScreenClear.color = TransitionColor;
                    yield return null;
                }
            }

            // Sets the timer to the midpoint so the fade-clear loop runs its full half even when
            // the fade-in was skipped.
            timer = TransitionTime / 2f;
            //clear out old scene
            yield return null;
            foreach (Transform t in SceneContainer)
            {
                // Destroy is deferred to the end of the frame, so removing children while
                // iterating SceneContainer does not disturb the loop.
                Destroy(t.gameObject);
            }

            //Load new scene
            GameObject sceneObj = Instantiate(GetScenePrefab(currentScene),
                                  Vector3.zero, Quaternion.identity, SceneContainer);
            sceneObj.SetActive(true);
            yield return null;
            //Fade clear
            while (timer < TransitionTime)
            {
                timer += Time.deltaTime;
                // Maps the second half back to alpha 1 to 0. With TransitionTime 0.5 and timer
                // 0.375, (0.375 - 0.25) / 0.25 = 0.5, so alpha is 0.5.
                float ratio = 1 - Mathf.Clamp((timer - TransitionTime / 2f) / (TransitionTime / 2f), 0f, 1f);
                TransitionColor.a = ratio;
                ScreenClear.color = TransitionColor;
                yield return null;
            }
            ScreenClear.enabled = false;
        }

        GameObject GetScenePrefab(Scene scene)
        {
            switch (scene)
            {
                case Scene.title: return SceneTitle; 
                case Scene.computer: return SceneComputer;
                case Scene.internet: return SceneInternet;
                case Scene.ip: return SceneIP;
                case Scene.kluis: return SceneKluis;
                case Scene.spel: return SceneSpel;
                case Scene.win: return SceneWin; 
                default: return null;
            }
        }

        /// <summary>
        /// The order defines the sequence for NextScene and PrevScene: computer (2) + 1 is internet
        /// (3). Values outside 0–6, from stepping past either end or from GotoScene, hit the
        /// default case in GetScenePrefab.
        /// </summary>
        public enum Scene{title, kluis, computer, internet, spel, ip, win};
    }
}
