/*
 * At scene start, keeps only as many experiment items as the player has collected and removes the
 * rest. Each removed item first frees its slot. One of two windows is then shown, depending on
 * whether everything was collected. Without a Player instance nothing is removed and neither
 * window is changed.
 */
using RalviTra.IxneRia.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExperimentItemPlacer : MonoBehaviour
    {
        [FormerlySerializedAs("notAllItemWindow")] [SerializeField] private GameObject _notAllItemWindow;
        [FormerlySerializedAs("allItemsWindow")] [SerializeField] private GameObject _allItemsWindow;

        [FormerlySerializedAs("Items")] [SerializeField] private List<GameObject> _items = new List<GameObject>();
    
        void Start()
        {
            if (Player.Instance == null) { return; }
            
            var itemsCollected = Player.Instance.ItemsCollected;
            var allCollected = true;
            
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                // Items past the collected count are removed: with 5 items and ItemsCollected 3,
                // indices 4 and 3 are destroyed, and allCollected stays true only when
                // ItemsCollected is at least the list count.
                if (i <= itemsCollected - 1)
                {
                    continue;
                }
                
                allCollected = false;
                var item = _items[i];
                var experimentItem = item.GetComponent<ExperimentItem>();
                var slot = experimentItem.Slot;
                if(slot)
                {
                    // Freeing the slot before destroying the item makes the slot's placeholder
                    // visible.
                    slot.SetItem(null);
                }
                Destroy(_items[i]);
            }
            _notAllItemWindow.SetActive(!allCollected);
            _allItemsWindow.SetActive(allCollected);
        }
    }   
}
