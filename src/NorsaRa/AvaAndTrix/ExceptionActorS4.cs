/*
 * Moves this object to the world position _targetPos over _time seconds with the chosen ease,
 * starting as soon as the component wakes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionActorS4 : MonoBehaviour
    {
        [FormerlySerializedAs("TargetPos")]
        [SerializeField]
        private Vector3 _targetPos;

        [FormerlySerializedAs("Time")]
        [SerializeField]
        private float _time;
        
        [FormerlySerializedAs("easetype")]
        [SerializeField]
        private Ease _easetype;
        
        private void Awake()
        {
            transform.DOMove(_targetPos, _time).SetEase(_easetype);
        }
    }
}
