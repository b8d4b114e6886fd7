/*
 * Holds the opening scene for WaitTime seconds and then advances through GameMaster. During the
 * final second it fades begintune linearly to silence.
 */
namespace IxneRiaEP5 {
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

    public class Scene0Manager : MonoBehaviour
    {

        [SerializeField] private AudioSource begintune;
        private Coroutine sceneIterator;
        [SerializeField] private float WaitTime = 5f;

        private void Start()
        {
            sceneIterator = StartCoroutine(SceneIteration());
        }

        private void OnDestroy()
        {
            if (sceneIterator is not null)
                StopCoroutine(sceneIterator);
        }

        private IEnumerator SceneIteration()
        {
            float timer = 0;
            while (timer < WaitTime)
            {
                timer += Time.deltaTime;
                if (timer > WaitTime - 1)
                {
                    // With WaitTime 5 and timer at 4.5, the volume is 1 - (4.5 - 4) = 0.5; it
                    // reaches 0 as timer reaches 5.
                    begintune.volume = 1f - ((timer - (WaitTime - 1)) / 1);
                }
                yield return null;
            }
            GameMaster.current.NextScene();
        }

    }

}
