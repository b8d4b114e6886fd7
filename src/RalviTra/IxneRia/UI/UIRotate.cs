using UnityEngine;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// A simple script to rotate a gameObject around at a specific speed.
    /// </summary>
    public class UIRotate : MonoBehaviour
    {
        /// <summary>
        /// The amount of rotation around each axis per second.
        /// </summary>
        [SerializeField]
        private Vector3 _angle;

        /// <summary>
        /// Update rotation.
        /// </summary>
        public void Update()
        {
            // Scaling by Time.deltaTime makes _angle degrees per second at any frame rate. For
            // example, (0, 0, 90) turns a quarter circle each second.
            transform.Rotate(_angle * Time.deltaTime);
        }
    }
}
