/*
 * Restarts a small 3° shake rotation on this object every frame.
 */
using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    public class Rattle : MonoBehaviour
    {
        void Update()
        {
            iTween.ShakeRotation(this.gameObject, new Vector3(3, 3, 3), 0.5f);

        }
    }
}
