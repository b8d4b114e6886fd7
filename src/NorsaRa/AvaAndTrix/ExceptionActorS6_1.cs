/*
 * Makes this object wobble without end: after a random start delay between 0 and _duration seconds
 * it plays a punch rotation, and each finished punch starts the next one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionActorS6_1 : MonoBehaviour
    {
        [FormerlySerializedAs("PunchRotation")]
        [SerializeField]
        private Vector3 _punchRotation;
        
        [FormerlySerializedAs("Duration")]
        [SerializeField]
        private float _duration = 1f;

        private void Awake()
        {
            Invoke("Animate", Random.Range(0f, _duration));
        }

        private void Animate()
        {
            // Ends the loop once the object is inactive in the hierarchy.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            transform.DOPunchRotation(_punchRotation, _duration, 10, 1f).OnComplete(() => { Animate(); });
        }
    }
}
