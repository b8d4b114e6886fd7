/*
 * On start, fades this sprite from fully transparent to opaque while the main camera's
 * orthographic size tweens to _cameraSizeTarget over the same _fadeInDuration.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionActorS6_2 : MonoBehaviour
    {
        [FormerlySerializedAs("FadeInDuration")]
        [SerializeField]
        private float _fadeInDuration = 1f;

        [FormerlySerializedAs("CameraSizeTarget")]
        [SerializeField]
        private float _cameraSizeTarget = 4.5f;

        private void Start()
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            GetComponent<SpriteRenderer>().DOFade(1f, _fadeInDuration);

            Camera.main.DOOrthoSize(_cameraSizeTarget, _fadeInDuration);
        }
    }
}
