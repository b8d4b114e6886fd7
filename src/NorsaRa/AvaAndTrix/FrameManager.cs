using System.Collections.Generic;
using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Holds the scene's frames in order and shows one of them at a time, as the dialogue sheet's
    /// Frame column asks.
    /// </summary>
    public class FrameManager : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _frames = new List<GameObject>();

        private static FrameManager _instance;

        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Shows frame number frame (0-based) and hides the others. Without a FrameManager in the
        /// scene nothing happens.
        /// </summary>
        public static void SetFrame(int frame)
        {
            if (!_instance)
            {
                return;
            }

            for (int i = 0; i < _instance._frames.Count; i++)
            {
                _instance._frames[i].SetActive(i == frame);
            }
        }
    }
}
