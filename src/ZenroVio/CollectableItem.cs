using UnityEngine;

namespace ZenroVio
{
    [CreateAssetMenu(fileName = "CollectableItem", menuName = "SO/CollectableItem")]
    public class CollectableItem : ScriptableObject
    {
        /// <summary>
        /// When false, the scene object is kept after a click.
        /// </summary>
        public bool Collectable;
        
        public int InventoryIndex; //also needed if the item is not collectable (notification)
        public Sprite FloatingSprite;
        public Sprite InventorySprite;

        public DialogueScript Script;
    }
}
