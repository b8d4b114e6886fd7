using UnityEngine;
using UnityEngine.Serialization;

using RalviTra.IxneRia.UI;

namespace NorsaRa.AvaAndTrix {
    /// <summary>
    /// A simple class used to invoke scene changing from a script
    /// </summary>
    public class LoadScene : MonoBehaviour {
        /// <summary>
        /// Takes one string, so it can be wired from inspector events such as a button's OnClick.
        /// </summary>
        public void Load(string scene) {
            EpisodeManager.Instance.LoadScene(scene);
        }
    }
}
