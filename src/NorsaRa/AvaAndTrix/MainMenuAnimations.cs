/*
 * On a click, the stamp shrinks to nothing while turning to 120° about z over 0.5 s; iTween then
 * calls ZoomStampOut on this object, which grows the stamp back to unit scale and turns it back to
 * 0° over another 0.5 s.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class MainMenuAnimations : MonoBehaviour
    {
        [FormerlySerializedAs("stamp")]
        [SerializeField]
        private GameObject _stamp;

        [FormerlySerializedAs("title")]
        [SerializeField]
        private GameObject _title;

        void Start()
        {

        }

        void OnMouseDown()
        {
            iTween.ScaleTo(_stamp, iTween.Hash(
                 "scale", new Vector3(0, 0, 0),
                 "time", 0.5f,
                "easetype", "easeInOutCubic",
                "oncomplete", "ZoomStampOut",
                "oncompletetarget", gameObject));

            iTween.RotateTo(_stamp, iTween.Hash(
                   "rotation", new Vector3(0, 0, 120),
                   "time", 0.5f,
                 "easetype", "easeInOutCubic"));
        }

        /// <summary>
        /// Reached by name through the "oncomplete" entry, so its name must match that string.
        /// </summary>
        public void ZoomStampOut()
        {
            iTween.ScaleTo(_stamp, iTween.Hash(
                "scale", new Vector3(1, 1, 1),
                "time", 0.5f,
                "easetype", "easeInOutCubic"));

            iTween.RotateTo(_stamp, iTween.Hash(
                  "rotation", new Vector3(0, 0, 0),
                  "time", 0.5f,
                "easetype", "easeInOutCubic"));
        }
    }
}
