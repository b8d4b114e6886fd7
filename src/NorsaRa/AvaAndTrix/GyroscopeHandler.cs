using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    public class GyroscopeHandler : MonoBehaviour
    {
        [SerializeField]
        private float _bounceForce =200;

        Rigidbody[] _balloons;
        Vector3 _defaultGravity;
        Vector3 _previousAcceleration;

        /// <summary>
        /// Physics.gravity is global, so it is restored here; otherwise other scenes would keep the
        /// tilt gravity.
        /// </summary>
        public void OnDestroy()
        {
            Physics.gravity = _defaultGravity;
        }

        public void OnDisable()
        {
            Physics.gravity = _defaultGravity;
        }

        public void Start()
        {
            _defaultGravity = Physics.gravity;
            _balloons = GetComponentsInChildren<Rigidbody>();
        }

        /// <summary>
        /// Device tilt becomes gravity: acceleration (0, -1, 0) gives gravity (0, -9.81, 0).
        /// </summary>
        public void FixedUpdate()
        {
            // New acceleration vector
            Vector3 acceleration = Input.acceleration;

            // The difference between the last and the current gives you the step change
            Vector3 deltaAcceleration = _previousAcceleration - acceleration;

            // Make sure you have scaled it back to the normal scale
            Physics.gravity = acceleration * 9.81f;

            // Kicks the balloons only when acceleration.y drops. The random factor of 0.7–1.5
            // stops them moving in step.
            if (deltaAcceleration.y > 0)
            {
                foreach (Rigidbody rigidbody in _balloons)
                {
                    rigidbody.AddForce(deltaAcceleration * _bounceForce * Random.Range(0.7f, 1.5f));
                }
            }
            _previousAcceleration = acceleration;
        }
    }
}
