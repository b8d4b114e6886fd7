/*
 * Holds the opening scene for WaitTime seconds, fades out the opening tune during its last second,
 * then asks GameMaster for the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenroVio
{
    public class Scene0Manager : MonoBehaviour
    {
        [SerializeField] private float WaitTime = 5;
        [SerializeField] private AudioSource begintune;

        private Coroutine sceneIterator;

        #region UnityCalls

        void Start()
        {
            sceneIterator = StartCoroutine(SceneIteration());
        }

        void OnDestroy()
        {
            if (sceneIterator != null)
                StopCoroutine(sceneIterator);
        }
        #endregion

        #region Iteratie

        private IEnumerator SceneIteration()
        {
            float timer = 0;
            while (timer < WaitTime)
            {
                timer += Time.deltaTime;
                if (timer > WaitTime - 1)
                {
                    // Volume falls linearly from 1 to 0: with WaitTime 5, timer 4.5 gives 0.5.
                    begintune.volume = 1 - ((timer - (WaitTime - 1)) / 1.0f);
                }
                yield return null;
            }

            GameMaster.current.NextScene();
        }

        #endregion
    }
}
