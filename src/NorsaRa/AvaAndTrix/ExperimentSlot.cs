/*
 * A place that holds at most one item reference, using its own sprite as a placeholder that shows
 * while the slot is empty. ExperimentItem and the combination manager claim, free, and test slots
 * through SetItem and GetItem. SetShadow shows or hides the placeholder during a drag without
 * changing which item the slot holds.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExperimentSlot : MonoBehaviour
    {
        /// <summary>
        /// Copied onto an item's renderer when the item settles in this slot.
        /// </summary>
        public int sortingOrder;
        [FormerlySerializedAs("CurrentItem")] [SerializeField] private GameObject _currentItem;
    
        private SpriteRenderer _spriteRenderer;
        void Awake()
        {
            // Cached in Awake, so it is ready when other objects' Start methods call SetItem.
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
        
        void Start()
        {
            if (_currentItem)
            {
                // Snaps an item assigned in the inspector onto the slot when the scene starts, and
                // hides the placeholder under it.
                _currentItem.transform.position = transform.position;
                _spriteRenderer.enabled = false;
            }
        }
        
        void OnDrawGizmos()
        {
            // Draws a yellow marker of radius 0.2 in the editor so empty slots can be seen and
            // placed.
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, 0.2f);
        }
        
        public void SetItem(GameObject item)
        {
            _currentItem = item;
            // An empty slot shows its placeholder; an occupied one hides it.
            _spriteRenderer.enabled = _currentItem == null;
        }
        
        public void SetShadow(bool show)
        {
            // Sets visibility directly; the stored item is left unchanged.
            _spriteRenderer.enabled = show;
        }
        
        public GameObject GetItem()
        {
            return _currentItem;
        }
        
    }
}
