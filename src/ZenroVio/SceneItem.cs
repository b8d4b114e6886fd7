using UnityEngine;

namespace ZenroVio
{
    /// <summary>
    /// Clickable scene object. Before Activate, a click only plays the collector's hint.
    /// </summary>
    public class SceneItem : MonoBehaviour
    {
        [SerializeField] private CollectableItem item;
        [SerializeField] private ItemCollector collector;

        //should not be clickable in the first part of the scene
        private bool active;

        public void MouseDownEvent()
        {
            //could be here if the donder is talking or if you havent found the book yet
            if (!active)
            {
                collector.SayDonderChecKBook();
                return;
            }
            // The object is destroyed only when the collector accepts it and it is collectable.
            // Other items stay clickable.
            if (collector.CollectItem(item, transform.position) && item.Collectable)
            {
                Destroy(gameObject);
            }
        }

        public void Start()
        {
            active = false;
        }
        public void Activate()
        {
            active = true;
        }
    }
}
