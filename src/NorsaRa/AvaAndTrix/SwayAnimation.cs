/*
 * Wobbles this object about z with iTween punch rotations of amount _intensity over _speed
 * seconds. When _ambient is set, Start begins a looping punch after _delay seconds; a click adds a
 * single punch.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class SwayAnimation : MonoBehaviour
    {
        [FormerlySerializedAs("Intensity")]
        [SerializeField]
        private float _intensity = 1;
        [FormerlySerializedAs("Speed")]
        [SerializeField]
        private float _speed = 1;
        [FormerlySerializedAs("Delay")]
        [SerializeField]
        private float _delay = 1;
        [FormerlySerializedAs("Ambient")]
        [SerializeField]
        private bool _ambient = true;

        void Start()
        {
            if (_ambient)
            {
                iTween.PunchRotation(this.gameObject, iTween.Hash(
                                "time", _speed,
                                "delay", _delay,
                                "z", _intensity,
                                "looptype", "loop"
                                ));
            }
        }

        void OnMouseDown()
        {
            // Only z is punched here, as in the ambient loop, but without delay or looping.
            iTween.PunchRotation(this.gameObject, new Vector3(0, 0, _intensity), _speed);
        }
    }
}
