using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class Exception_A1_Intro : MonoBehaviour
    {
        [FormerlySerializedAs("SceneToLoad")]
        [SerializeField]
        private string _sceneToLoad=string.Empty;

        [FormerlySerializedAs("WaitDuration")]
        [FormerlySerializedAs("waitDuration")]
        [SerializeField]
        private float _waitDuration = 5;

        private float _timer;

        /// <summary>
        /// Once _waitDuration seconds (default 5) have passed since this began updating, hands
        /// _sceneToLoad to EpisodeManager, once.
        /// </summary>
        private void Update()
        {
            _timer += Time.deltaTime;
            if (_timer >= _waitDuration)
            {
                EpisodeManager.Instance.LoadScene(_sceneToLoad, false);
                enabled = false;
            }
        }
    }
}
