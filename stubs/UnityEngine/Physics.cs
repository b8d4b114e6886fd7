// Stand-in for the Unity engine's physics as the scripts use it: Physics.Raycast against enabled
// BoxColliders on active objects (boxes from the transform's position and scale, the nearest hit,
// a box the ray starts in ignored), Physics.gravity, and Rigidbodies moved under gravity each frame.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);

        public static Vector3 gravity { get; set; } = DefaultGravity;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled) continue;
                var center = box.transform.position;
                var half = box.transform.lossyScale * 0.5f;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool inside = true, miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis);
                    float min = Axis(center, axis) - Math.Abs(Axis(half, axis)), max = Axis(center, axis) + Math.Abs(Axis(half, axis));
                    inside &= o >= min && o <= max;
                    if (Math.Abs(d) < 1e-9f)
                    {
                        miss = o < min || o > max;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || inside || near > far || near < 0 || near > best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    public class Rigidbody : Component
    {
        private Vector3 _velocity;

        /// <summary>A continuous force over one physics step, on a body of mass 1.</summary>
        public void AddForce(Vector3 force) => _velocity += force * Time.deltaTime;

        internal override void Tick()
        {
            _velocity += Physics.gravity * Time.deltaTime;
            transform.position += _velocity * Time.deltaTime;
        }
    }
}
