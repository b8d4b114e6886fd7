using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace NorsaRa.AvaAndTrix {
    /// <summary>
    /// Slides the inventory panel in and out through its Animator. The arrows show which way the
    /// next toggle goes.
    /// </summary>
    public class InventoryAnimation : MonoBehaviour {
        public static InventoryAnimation Instance;

        [FormerlySerializedAs("inventoryPanel")][FormerlySerializedAs("InventoryPanel")]
        public GameObject _inventoryPanel;

        [FormerlySerializedAs("arrowUp")][FormerlySerializedAs("ArrowUp")]
        public GameObject _arrowUp;

        [FormerlySerializedAs("arrowDown")][FormerlySerializedAs("ArrowDown")]
        public GameObject _arrowDown;

        [FormerlySerializedAs("isIn")][FormerlySerializedAs("IsIn")]
        public bool _isIn = false;

        private Animator _anim;

        // Variables for timed movement
        private bool _timedSlideOut;
        private float _timedSlideOutTimer;

        /// <summary>
        /// Function called when the scene wakes up
        /// </summary>
        void Awake() {
            // A duplicate is removed at once. This object is not kept across scene loads.
            if(Instance != null && Instance != this) {
                DestroyImmediate(gameObject);
            }
            else {
                Instance = this;
            }
        }

        /// <summary>
        /// Function called on the first frame of the gameobject's lifetime
        /// </summary>
        void Start() {
            _anim = _inventoryPanel.GetComponent<Animator>();
            // The Animator stays off until the first SlideIn, so the panel keeps its scene pose.
            _anim.enabled = false;
        }

        /// <summary>
        /// Function called on every frame
        /// </summary>
        void Update() {
            if(_timedSlideOut) {
                _timedSlideOutTimer -= Time.deltaTime;

                // SlideOut clears _timedSlideOut, so the timer fires only once.
                if(_timedSlideOutTimer <= 0) {
                    SlideOut();
                }
            }
        }

        /// <summary>
        /// Function used to set the inventory slide in;
        /// </summary>
        public void SlideIn() {
            _timedSlideOut = false;
            _anim.enabled = true;
            _anim.Play("SlideIn");
            _isIn = true;
            _arrowUp.GetComponent<Image>().enabled = false;
            _arrowDown.GetComponent<Image>().enabled = true;
        }

        /// <summary>
        /// Function used to set the inventory to slide out
        /// </summary>
        public void SlideOut() {
            _timedSlideOut = false;
            _anim.Play("SlideOut");
            _isIn = false;
            _arrowUp.GetComponent<Image>().enabled = true;
            _arrowDown.GetComponent<Image>().enabled = false;
        }

        public void Slide() {
            _timedSlideOut = false;
            // A manual toggle cancels any pending timed slide-out.
            if(!_isIn) {
                SlideIn();
            }
            else {
                SlideOut();
            }
        }

        /// <summary>
        /// Function used to make the slide panel to automatically slide in then out
        /// </summary>
        /// <param name="count">Duration of slide in</param>
        public void SlideOutIn(float count) {
            // Only schedules a slide-out after count seconds. It does not slide the panel in.
            _timedSlideOut = true;
            _timedSlideOutTimer = count;
        }
    }
}
