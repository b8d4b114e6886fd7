/*
 * Moves and rotates this object toward _targetPosition and the Euler angles _targetRotation over
 * the same _time seconds as soon as it wakes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionActorS5 : MonoBehaviour
    {
        [FormerlySerializedAs("TargetPosition")]
        [SerializeField]
        private Vector3 _targetPosition;
        
        [FormerlySerializedAs("TargetRotation")]
        [SerializeField]
        private Vector3 _targetRotation;

        [FormerlySerializedAs("Time")]
        [SerializeField]
        private float _time;
        
        [FormerlySerializedAs("easetype")]
        [SerializeField]
        private Ease _easetype;
        
        private void Awake()
        {
            transform.DOMove(_targetPosition, _time).SetEase(_easetype);
            // Only the move uses _easetype; the rotation keeps DOTween's default ease.
            transform.DORotate(_targetRotation, _time);
        }
    }
}
