/*
 * Asset holding a single sprite for a selected slot state.
 */
using UnityEngine;

namespace ZenroVio
{
    [CreateAssetMenu(fileName = "SelectedSlotState", menuName = "SO/SelectedSlotState")]
    public class SelectedSlotState : ScriptableObject
    {
        public Sprite Image;
    }
}
