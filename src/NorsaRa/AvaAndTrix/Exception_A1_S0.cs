/*
 * Grows this object to a uniform scale of 2 over _duration seconds, and fades its sprite to
 * transparent over the same time after a _delay-second wait.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class Exception_A1_S0 : MonoBehaviour
    {
        [FormerlySerializedAs("Duration")]
        [SerializeField]
        private float _duration = 1;

        [SerializeField]
        private float _delay = 1;

        void Start()
        {
            transform.DOScale(2, _duration);
            GetComponent<SpriteRenderer>().DOFade(0, _duration).SetDelay(_delay);
        }
    }
}
