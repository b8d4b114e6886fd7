/*
 * Lets the player drag a scene's item sprite with the mouse and drop it on the inventory bar to
 * collect it. A press swaps in a drag-state sprite, raises it to the "Item" sorting layer and
 * slides the inventory in, and Update then keeps the sprite under the cursor. A release near the
 * bottom of the screen flies the item to the current scene's inventory button and calls
 * Player.CollectObject. Any other release fades the item back and restores its saved sprite and
 * sorting, and _tweening blocks new drags until that return finishes.
 */
using UnityEngine;

using DG.Tweening;

namespace NorsaRa.AvaAndTrix {
    [RequireComponent(typeof(BoxCollider))]
    public class Item : MonoBehaviour {
        /// <summary>
        /// Each Awake overwrites this, so with several items in a scene the last one awakened is
        /// the one referenced.
        /// </summary>
        public static Item Instance;

        private Vector3 _startPos;
        private Vector3 _startDragPos;
        private Sprite _predragSprite;

        private string _predragSortingLayerName;
        private int _predragSortingOrder;

        private bool _tweening;
        private bool _dragging;

        private float _itemTweenSpeed = 30.0f;

        void Awake() {
            Instance = this;
        }

        void Start() {
            _startPos = transform.position;

            // The item is hidden once ItemsCollected reaches the current scene number, for example
            // in scene 2 with ItemsCollected at 2.
            if(Player.Instance.CurrentScene <= Player.Instance.ItemsCollected) {
                gameObject.SetActive(false);
            }
        }

        void OnMouseDown() {
            if(_tweening) {
                return;
            }
            _startDragPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The mouse position has z 0, so the converted point lies in the camera's plane;
            // zeroing z puts the return target on the z = 0 plane.
            _startDragPos -= new Vector3(0, 0, _startDragPos.z);
            _dragging = true;
            _predragSprite = GetComponent<SpriteRenderer>().sprite;
            _predragSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            _predragSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;
            // The path is Drag States/app<Appisode>/<CurrentScene>; a missing sprite is only
            // logged, and the renderer is then left with no sprite.
            Sprite _sprite = Resources.Load<Sprite>(string.Format("Drag States/app" + SceneInfo.Instance.Appisode + "/{0}", Player.Instance.CurrentScene));
            if(!_sprite)
            {
                Debug.Log(string.Format("Couldn't load sprite Drag States/app" + SceneInfo.Instance.Appisode + "/{0}", Player.Instance.CurrentScene));
            }
            GetComponent<SpriteRenderer>().sprite = _sprite;
            GetComponent<SpriteRenderer>().sortingLayerName = "Item";
            GetComponent<SpriteRenderer>().sortingOrder = 200;

            SoundManager._instance.PlaySound("button2");

            InventoryAnimation.Instance.SlideIn();
        }

        void OnMouseUp() {
            // A press ignored while the item tweens back started no drag, so its release does nothing.
            if(!_dragging) {
                return;
            }
            _dragging = false;

            // If we are hovering over the inventory
            if(Input.mousePosition.y < Screen.height / 7) {
                // Screen.height / 7 is integer division, so on a 1080-pixel screen a release below
                // y 154 counts as a drop on the inventory. The button index is CurrentScene - 1
                // because scene numbers start at 1.
                Vector3 target = GUIFunctions.Instance._inventoryButtons[Player.Instance.CurrentScene - 1].transform.position;
                // The renderer is hidden and the item counted only when the fly-in finishes.
                transform.DOMove(target, 0.2f).SetEase(Ease.InOutCubic).OnComplete(() => {
                    GetComponent<SpriteRenderer>().enabled = false;
                    Player.Instance.CollectObject();
                });

                if(SceneInfo.Instance.Appisode == 1) {
                    DonderSpeaker_1.ItemPickupSpeak();
                }
                else if(SceneInfo.Instance.Appisode == 2) {
                    DonderSpeaker_2.ItemPickupSpeak();
                }
                else if(SceneInfo.Instance.Appisode == 3) {
                    DonderSpeaker_3.ItemPickupSpeak();
                }
            }
            else {
                // Fallback that restores the item after 2 seconds even if the return tween is
                // still running; Recover does nothing if a new drag has started.
                Invoke("Recover", 2);
                _tweening = true;
                // Both tweens last distance divided by _itemTweenSpeed, so a drop 15 units from
                // the press point fades and returns in 0.5 seconds.
                GetComponent<SpriteRenderer>().material.DOFade(0, Vector3.Distance(_startDragPos, transform.position) / _itemTweenSpeed)
                    .SetEase(Ease.InOutCubic);

                transform.DOMove(_startDragPos, Vector3.Distance(_startDragPos, transform.position) / _itemTweenSpeed).SetEase(Ease.InOutCubic)
                    .OnComplete(() => {
                        GetComponent<SpriteRenderer>().sprite = _predragSprite;
                        GetComponent<SpriteRenderer>().sortingLayerName = _predragSortingLayerName;
                        GetComponent<SpriteRenderer>().sortingOrder = _predragSortingOrder;
                        // The tween ends at the press point, and the item then snaps back to where
                        // it stood at Start.
                        transform.position = _startPos;
                        GetComponent<SpriteRenderer>().material.DOFade(1, .1f).SetEase(Ease.InOutCubic);
                        _tweening = false;
                    });
                if(InventoryAnimation.Instance._isIn) {
                    InventoryAnimation.Instance.SlideOut();
                }
            }
        }

        void Update() {
            if(_dragging) {
                // Subtracting Vector3.back adds 1 to z, so the dragged item sits one unit further
                // along z than the cursor's world point.
                transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                transform.position -= Vector3.back;
            }
        }
        void Recover() {
            if(_dragging) {
                return;
            }
            GetComponent<SpriteRenderer>().sprite = _predragSprite;
            GetComponent<SpriteRenderer>().sortingLayerName = _predragSortingLayerName;
            GetComponent<SpriteRenderer>().sortingOrder = _predragSortingOrder;
            transform.position = _startPos;
            GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 1);
            _tweening = false;
        }
    }
}
