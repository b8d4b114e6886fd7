/*
 * Handles taps on collectable items. Each accepted tap plays the item's dialogue and records which
 * of nine compared items has been found. For items marked collectable, it also flies a sprite from
 * the tap point into the item's inventory slot. A tap is refused while a dialogue or a flight is
 * running, or while the script player reports busy. When a dialogue ends, VOComplete reactivates
 * the book and fires whichever registered group event now has all its items found. PlayAudio
 * replays the dialogue of an already-found item by button index, through the same completion path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace ZenroVio
{
    public class ItemCollector : MonoBehaviour
    {
        /// <summary>
        /// Prefab instantiated for each flight. It must carry a SpriteRenderer, because
        /// AnimateCollectItem sets that renderer's sprite.
        /// </summary>
        [SerializeField]
        private GameObject FloatingItemPrefab;
        /// <summary>
        /// Inventory images indexed by each item's InventoryIndex. An index outside this list
        /// throws during the flight.
        /// </summary>
        [SerializeField]
        private List<Image> ItemSlots = new List<Image>();
        [SerializeField]
        private List<SceneItem> SceneItems = new List<SceneItem>();

        [SerializeField]
        private Animator ActivationANimator;
        [SerializeField]
        private Animator DialogueAnimator;
        [SerializeField]
        private BookManager Book;
        [SerializeField]
        private DonderScript ChecKBook;

        /// <summary>
        /// These references are compared by identity in CollectItem and PlayAudio. An item that
        /// matches none of them still plays its dialogue but sets no found flag.
        /// </summary>
        [Header("Items for comparison")]
        [SerializeField]
        private CollectableItem Ballon;
        [SerializeField]
        private CollectableItem Lint;
        [SerializeField]
        private CollectableItem Rietje;
        [SerializeField]
        private CollectableItem Ring;
        [SerializeField]
        private CollectableItem Touw;
        [SerializeField]
        private CollectableItem Stylo;
        [SerializeField]
        private CollectableItem Vislijn;
        [SerializeField]
        private CollectableItem WCRol;
        [SerializeField]
        private CollectableItem Wol;

        
        


        /// <summary>
        /// Created in Start and passed to every PlayDialogue call here, so every dialogue ending
        /// routes to VOComplete.
        /// </summary>
        private UnityEvent VOCompleteEvent;

        private GameObject floatingItemObj;
        /// <summary>
        /// True from the start of a dialogue until VOComplete runs. It blocks new taps and replays.
        /// </summary>
        private bool playingDialogue;
        /// <summary>
        /// Set only by EnableFeedback. Until then, SayDonderChecKBook does nothing.
        /// </summary>
        private bool RegisterFeedback;

        /// <summary>
        /// Found flags. Each is set once and never cleared here; together they drive the group
        /// events and decide which replays PlayAudio allows.
        /// </summary>
        private bool collBallon;
        private bool collLint;
        private bool collRietje;
        private bool collRing;
        private bool collTouw;
        private bool collStylo;
        private bool collVislijn;
        private bool collWCRol;
        private bool collWol;

        /// <summary>
        /// True while AnimateCollectItem runs, which keeps only one flight going at a time.
        /// </summary>
        private bool floating;

        /// <summary>
        /// Supplied by RegisterCollectionEvents. These are null until then and again after
        /// UnregisterCollectionEvents, and VOComplete skips them while null.
        /// </summary>
        private UnityEvent BalloonCollectedEvent;
        private UnityEvent WiresCollectedEvent;
        private UnityEvent GlidersCollectedEvent;
        private bool Activated;
        public void EnableFeedback()
        {
            this.RegisterFeedback = true;
        }
        private void Start()
        {
            VOCompleteEvent = new UnityEvent();
            VOCompleteEvent.AddListener(new UnityAction(VOComplete));
        }
        public void RegisterCollectionEvents(UnityEvent balloon, UnityEvent wires, UnityEvent gliders)
        {
            this.BalloonCollectedEvent = balloon;
            this.WiresCollectedEvent = wires;
            this.GlidersCollectedEvent = gliders;
        }
        public void UnregisterCollectionEvents()
        {
            this.BalloonCollectedEvent = null;
            this.WiresCollectedEvent = null;
            this.GlidersCollectedEvent = null;
        }
        /// <summary>
        /// When blocked, returns false with no side effects. Otherwise it stops the current speaker
        /// line, starts the item's dialogue, deactivates the book and returns true. A
        /// non-collectable item still plays and still sets its found flag, but gets no flight and
        /// no slot sprite.
        /// </summary>
        public bool CollectItem(CollectableItem item, Vector3 pos)
        {
            // floating also blocks taps, so a new item cannot start while the previous sprite is
            // still in flight, even if its dialogue has already ended.
            if (this.playingDialogue || this.floating || ScriptPlayer.current.IsBusy())
            {
                return false;
            }
            DonderSpeaker.current.Stop();
            ScriptPlayer.current.PlayDialogue(item.Script, VOCompleteEvent);
            this.playingDialogue = true;
            // The book stays inactive until VOComplete reactivates it.
            this.Book.Deactivate();
            if (item.Collectable)
            {
                StartCoroutine(this.AnimateCollectItem(item, pos));
            }
            if (item == Ballon)
            {
                this.collBallon = true;
            }
            if (item == Lint)
            {
                this.collLint = true;
            }
            if (item == Rietje)
            {
                this.collRietje = true;
            }
            if (item == Ring)
            {
                this.collRing = true;
            }
            
            if (item == Touw)
            {
                this.collTouw = true;
            }
            if (item == Stylo)
            {
                this.collStylo = true;
            }
            if (item == Vislijn)
            {
                this.collVislijn = true;
            }
            if (item == WCRol)
            {
                this.collWCRol = true;
            }
            if (item == Wol)
            {
                this.collWol = true;
            }
            

            return true;
        }
        /// <summary>
        /// Resets the dialogue panel animator to its "empty" state. The null check skips this when
        /// the animator is unassigned or destroyed.
        /// </summary>
        private void OnDisable()
        {
            if (DialogueAnimator != null)
            {
                this.DialogueAnimator.Play("empty");
            }
        }
        /// <summary>
        /// Group events are checked at the end of every dialogue. Once a group is complete, its
        /// event fires again after each later dialogue, and the balloon event likewise fires after
        /// every dialogue once the balloon is found.
        /// </summary>
        private void VOComplete()
        {
            Debug.Log("VO complete");
            this.playingDialogue = false;
            this.Book.Activate();
            if (this.BalloonCollectedEvent != null && this.collBallon)
            {
                this.BalloonCollectedEvent.Invoke();
            }
            // The wires event needs Lint, Touw, Vislijn and Wol all found. For example, with three
            // of them found nothing fires until the fourth item's dialogue ends.
            if (this.WiresCollectedEvent != null && this.collLint && this.collTouw && this.collVislijn && this.collWol)
            {
                this.WiresCollectedEvent.Invoke();
            }
            // The gliders event needs Rietje, Ring, Stylo and WCRol. The two groups share no item,
            // and Ballon triggers its event alone.
            if (this.GlidersCollectedEvent != null && this.collRietje && this.collRing && this.collStylo && this.collWCRol)
            {
                this.GlidersCollectedEvent.Invoke();
            }
            
        }
        /// <summary>
        /// Moves the sprite linearly from the tap point to the slot over about one second. It then
        /// destroys the flying copy and shows the item's inventory sprite in that slot.
        /// </summary>
        private IEnumerator AnimateCollectItem(CollectableItem item, Vector3 pos)
        {
            this.floating = true;
            this.floatingItemObj = GameObject.Instantiate(this.FloatingItemPrefab, pos, Quaternion.identity);
            this.floatingItemObj.GetComponent<SpriteRenderer>().sprite = item.FloatingSprite;
            float timer = 1f;
            while(timer > 0f)
            {
                timer -= Time.deltaTime;
                // The slot position is read every frame. The offset scale timer falls from 1 to 0
                // over about one second. For example, at timer 0.5 the item is halfway between the
                // tap point and the slot.
                this.floatingItemObj.transform.position = this.ItemSlots[item.InventoryIndex].transform.position 
                    + (pos - this.ItemSlots[item.InventoryIndex].transform.position) * timer;
                yield return null;
            }
            GameObject.Destroy(this.floatingItemObj);
            this.ItemSlots[item.InventoryIndex].sprite = item.InventorySprite;
            // White shows the inventory sprite untinted, whatever colour the slot had before.
            this.ItemSlots[item.InventoryIndex].color = Color.white;
            this.floating = false;
            yield return null;
        }

        /// <summary>
        /// Activates every scene item and slides in both panels. Activated stays true afterwards,
        /// since nothing here clears it.
        /// </summary>
        public void Activate()
        {
            foreach (SceneItem item in this.SceneItems) 
            {
                item.Activate();
            }
            this.ActivationANimator.Play("SlideIn");
            this.DialogueAnimator.Play("SlideUp");
            Activated = true;
        }
        public bool IsActivated()
        {
            return Activated;
        }
        /// <summary>
        /// Speaks the ChecKBook line only after EnableFeedback has been called and while the script
        /// player is idle.
        /// </summary>
        public void SayDonderChecKBook()
        {
            if (!this.RegisterFeedback || ScriptPlayer.current.IsBusy())
            {
                return;
            }
            DonderSpeaker.current.SpeakDonderScriptLine(ChecKBook);
        }
        /// <summary>
        /// Maps a button index from 0 to 8 to an item. This order differs from the field order: for
        /// example, 1 is Touw and 8 is Rietje. An index outside 0..8, or an item not yet found,
        /// leaves item null and the call returns silently.
        /// </summary>
        public void PlayAudio(int i)
        {
            CollectableItem item = null;
            switch (i)
            {
                case 0:
                    if (this.collBallon)
                    {
                        item = this.Ballon;                        
                    }
                    break;
                case 1:
                    if (this.collTouw)
                    {
                        item = this.Touw;
                    }
                    break;
                case 2:
                    if (this.collWol)
                    {
                        item = this.Wol;
                    }
                    break;
                case 3:
                    if (this.collLint)
                    {
                        item = this.Lint;
                    }
                    break;
                case 4:
                    if (this.collVislijn)
                    {
                        item = this.Vislijn;
                    }
                    break;
                case 5:
                    if (this.collStylo)
                    {
                        item = this.Stylo;
                    }
                    break;
                case 6:
                    if (this.collRing)
                    {
                        item = this.Ring;
                    }
                    break;
                case 7:
                    if (this.collWCRol)
                    {
                        item = this.WCRol;
                    }
                    break;
                case 8:
                    if (this.collRietje)
                    {
                        item = this.Rietje;
                    }
                    break;
            }
            // Unlike CollectItem, this checks only playingDialogue, not floating or whether the
            // script player is busy.
            if (item == null || this.playingDialogue)
            {
                return;
            }
            DonderSpeaker.current.Stop();
            // Uses the same completion event, so the end of a replay also rechecks the group
            // events.
            ScriptPlayer.current.PlayDialogue(item.Script, VOCompleteEvent);
            this.playingDialogue = true;
            this.Book.Deactivate();
        }
    }
}
