/*
 * Swings two arm transforms back and forth forever: each arm tweens to _endValue, then back to
 * _startValue, each leg taking _animationDuration seconds, and each completion callback starts the
 * opposite leg. The arms start in opposite phases, the left heading to _endValue and the right to
 * _startValue.
 */
using DG.Tweening;
using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionScene6_rolling : MonoBehaviour
    {
        [SerializeField]
        private Transform _leftArm;
        [SerializeField]
        private Transform _rightArm;
        [SerializeField]
        private Vector3 _startValue;
        [SerializeField]
        private Vector3 _endValue;
        [SerializeField]
        private float _animationDuration;

        void Start()
        {
            RotateFirst(_leftArm);
            RotateSecond(_rightArm);
        }

        void RotateFirst(Transform arm)
        {
            // rotations must be in the 90 degree axis
            arm.DORotate(_endValue,
                _animationDuration,
                RotateMode.Fast
            ).OnComplete(() => { RotateSecond(arm); });
        }

        void RotateSecond(Transform arm)
        {
            arm.DORotate(_startValue,
                _animationDuration,
                RotateMode.Fast).OnComplete(() => { RotateFirst(arm); });
        }
    }
}
