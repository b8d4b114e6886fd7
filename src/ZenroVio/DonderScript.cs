/*
 * Pairs one Donder voice-over clip with the text line shown for it.
 */
using UnityEngine;

namespace ZenroVio
{
    [CreateAssetMenu(fileName = "DonderScript", menuName = "SO/DonderScript")]
    public class DonderScript : ScriptableObject
    {
        public AudioClip VO;
        public string Line;
    }
}
