/*
 * A drag-and-drop item that sits in an ExperimentSlot. Start snaps it onto a free slot found by a
 * forward raycast. OnMouseDown begins a drag only when every combination manager that exists has
 * unlocked its experiment. The drag lifts the item in depth and sorting order and shows its old
 * slot's placeholder, and Update then keeps it under the cursor. OnMouseUp raycasts again: landing
 * on another item hands the pair to Combine, landing on an empty slot moves the item there, and
 * anything else sends it back to its own slot.
 */
using DG.Tweening;
using RalviTra.IxneRia.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExperimentItem : MonoBehaviour
    {
        /// <summary>
        /// The number looked up in the combination table and in the managers' item directories.
        /// </summary>
        public int ItemNum;
        /// <summary>
        /// The slot holding this item; OnMouseDown and OnMouseUp use it with no null check, so a
        /// draggable item needs one before it is dragged.
        /// </summary>
        public ExperimentSlot Slot;
        /// <summary>
        /// Copied onto the GameObject's name in Start, which the combination logs print.
        /// </summary>
        public string Name = "Item";
        [FormerlySerializedAs("Draggable")] [SerializeField] private bool _draggable = true;

        private int _previousSortingOrder;
        private bool _dragging;
        private Vector3 _dragOffset;
        /// <summary>
        /// The z depth the item returns to when a drop lands nowhere usable.
        /// </summary>
        private float _zCoord = -0.5f;

        void Start()
        {
            name = Name;
            // Remembers the placed depth before it is overwritten with -0.5.
            _zCoord = transform.position.z;
            
            var transformPosition = transform.position;
            // The ray below starts here and runs towards +z for up to 100 units, so only colliders
            // behind the item (at greater z) can be found.
            transformPosition.z = -0.5f;
            transform.position = transformPosition;

            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.forward, out hit, 100))
            {
                ExperimentSlot slot = hit.collider.gameObject.GetComponent<ExperimentSlot>();
                // Only an empty slot is taken; an occupied slot or no hit leaves the item where it
                // is and logs.
                if (slot != null && slot.GetItem() == null)
                {
                    // Frees any slot assigned in the inspector, which also shows that slot's
                    // placeholder again.
                    if (Slot != null)
                    {
                        Slot.SetItem(null);
                    }
                    
                    Slot = slot;
                    slot.SetItem(gameObject);
                    
                    transform.DOMove(Slot.transform.position, 0.1f);
                    // The item draws at the slot's sorting order while it rests there.
                    GetComponent<SpriteRenderer>().sortingOrder = Slot.sortingOrder;
                    return;
                }
            }
            Debug.Log("Start: No slot found.");
        }
        
        void OnMouseDown()
        {
            // Each manager is checked only if its instance exists, so a scene with one manager is
            // gated by that one alone.
            if (ItemCombinations_1.Instance &&!ItemCombinations_1.Instance.ExperimentUnlocked)
            {
                return;
            }
            if (ItemCombinations_2.Instance &&!ItemCombinations_2.Instance.ExperimentUnlocked)
            {
                return;
            }
            if (ItemCombinations_3.Instance &&!ItemCombinations_3.Instance.ExperimentUnlocked)
            {
                return;
            }
            if (!_draggable)
            {
                return;
            }
            
            // Keeps the grab point under the cursor: an item at (1,1) clicked at (1.3,0.8) gets
            // offset (-0.3,0.2), so with the mouse at (2,2) the item sits at (1.7,2.2).
            _dragOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _previousSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
            
            // Draws the dragged item above any renderer whose order is below 10.
            GetComponent<SpriteRenderer>().sortingOrder = 10;
            
            _dragging = true;
            
            // Shows the placeholder of the slot the item left while it is away.
            Slot.SetShadow(true);
            var transformPosition = transform.position;
            // Lifting to z -2 puts the drop raycast in front of resting items (z -0.5) and slots.
            transformPosition.z = -2;
            transform.position = transformPosition;
            
            SoundManager._instance.PlaySound("button1");
        }
        
        void OnMouseUp()
        {
            // A press that started no drag, such as one while the experiment is locked, drops nothing.
            if (!_draggable || !_dragging)
            {
                return;
            }
            
            _dragging = false;
            
            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.forward, out hit, 100))
            {
                ExperimentItem otherItem;
                // Dropping onto an item calls Combine with the hit item as A and the dragged item
                // as B. Each existing manager is called, and when Combine finds no row it sends B
                // back to its slot.
                if ((otherItem = hit.collider.gameObject.GetComponent<ExperimentItem>()) != null)
                {
                    if (ItemCombinations_3.Instance)
                    {
                        ItemCombinations_3.Combine(otherItem, this);
                    }

                    if (ItemCombinations_1.Instance)
                    {
                        ItemCombinations_1.Combine(otherItem, this);
                    }

                    if (ItemCombinations_2.Instance)
                    {
                        ItemCombinations_2.Combine(otherItem, this);
                    }
                    
                    return;
                }
                
                ExperimentSlot slot = hit.collider.gameObject.GetComponent<ExperimentSlot>();
                // Moving to an empty slot frees the old one, claims the new one, and takes its
                // sorting order in place of the raised value 10.
                if (slot != null && slot.GetItem() == null)
                {
                    Slot.SetItem(null);
                    Slot = slot;
                    slot.SetItem(gameObject);
                    
                    transform.DOMove(Slot.transform.position, 0.1f);
                    GetComponent<SpriteRenderer>().sortingOrder = Slot.sortingOrder;
                    return;
                }
            }

            // Fallback for no hit or an occupied slot: restore the depth, then tween back to the
            // own slot.
            var transformPosition = transform.position;
            transformPosition.z = _zCoord;
            transform.position = transformPosition;
            transform.DOMove(Slot.transform.position, 0.2f).OnComplete(() =>
            {
                // The placeholder is hidden only once the item has arrived and covers it again.
                Slot.SetShadow(false);
            });
            GetComponent<SpriteRenderer>().sortingOrder = _previousSortingOrder;
        }
        
        void Update()
        {
            // Non-draggable items never follow the mouse.
            if (!_draggable)
            {
                return;
            }
            
            if (_dragging)
            {
                // Depth is forced to -2 each frame, keeping the dragged item in front while it
                // follows the cursor.
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) + _dragOffset;
                mousePosition.z = -2;
                transform.position = mousePosition;
            }
        }
    }
}
