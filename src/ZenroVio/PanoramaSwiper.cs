/*
 * Scrolls the main camera horizontally across a panorama by pointer drag, with a decaying glide
 * after release, and moves the bathroom object along in proportion. OnDown and OnUp report pointer
 * presses. Update then applies the drag while the pointer is down and the glide while FalloffTimer
 * runs, and does nothing until Activate has been called. While dragging, once the camera is more
 * than MinDistance from its start, the registered swipe event fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class PanoramaSwiper : MonoBehaviour
    {
        [SerializeField]
        private Transform LeftMost;
        [SerializeField]
        private Transform RightMost;
        [SerializeField]
        private Transform RightMostBathroom;

        [SerializeField]
        private Transform bathroom;

        /// <summary>
        /// World distance from the starting camera position beyond which SwipedEvent fires. It is
        /// invoked on every drag frame past that distance, not just once.
        /// </summary>
        [SerializeField]
        private float MinDistance;
        /// <summary>
        /// World units moved per full screen width of drag. For example, a drag of half the screen
        /// width moves the camera SwipeSpeed * 0.5.
        /// </summary>
        [SerializeField]
        private float SwipeSpeed;
        /// <summary>
        /// Length of the glide after release, in seconds.
        /// </summary>
        [SerializeField]
        private float FalloffTime;

        private UnityEvent SwipedEvent;
        private Vector2 LastSwipePosition;
        private bool isDown;
        
        private Vector3 CameraStartPos;
        private Transform CameraTransform;
        private float FalloffTimer;
        private float FalloffLastMove;

        private bool Active;

        private Vector3 BathroomStartPos;
        /// <summary>
        /// Half the visible world width. It keeps the edges of the view inside LeftMost and
        /// RightMost.
        /// </summary>
        private float HalfCameraWidth;
         

        private void Start()
        {
            this.CameraTransform = Camera.main.transform;
            // The world x of the right viewport edge minus that of the centre gives the half
            // width.
            this.HalfCameraWidth = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 1)).x - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0)).x;
            // The camera starts centred on the bathroom, clamped so the view stays within the
            // bounds. The start positions are recorded after this clamp.
            this.CameraTransform.position = new Vector3(Mathf.Clamp(this.bathroom.position.x, 
                this.LeftMost.position.x + this.HalfCameraWidth, 
                this.RightMost.position.x - this.HalfCameraWidth), 
                this.CameraTransform.position.y, 
                this.CameraTransform.position.z);
            this.CameraStartPos = this.CameraTransform.position;
            this.BathroomStartPos = this.bathroom.transform.position;
        }
        /// <summary>
        /// Returns the camera to x 0 when this component is disabled, keeping y and z.
        /// </summary>
        private void OnDisable()
        {
            if (this.CameraTransform != null)
            {
                this.CameraTransform.position = new Vector3(0f, this.CameraTransform.position.y, this.CameraTransform.position.z);
            }
        }
        public void RegisterSwipeEvent(UnityEvent ev)
        {
            this.SwipedEvent = ev;
        }
        public void OnDown()
        {
            if (!this.Active)
            {
                return;
            }
            this.isDown = true;
            this.LastSwipePosition = GetPointerPosition();
            // Cancels any glide still running from the last release.
            this.FalloffTimer = 0;
        }
        public void OnUp()
        {
            if (!this.Active)
            {
                return;
            }
            this.isDown = false;
            // Starts the glide, which reuses FalloffLastMove, the step from the last drag frame.
            this.FalloffTimer = this.FalloffTime;
        }
        public void Activate()
        {
            this.Active = true;
        }
        public void Deactivate()
        {
            this.Active = false;
        }
        private void Update()
        {
            if (!this.Active)
            {
                return;
            }
            if (this.isDown)
            {
                // Pointer movement since the last frame as a fraction of screen width, so the same
                // gesture scrolls the same distance at any resolution.
                float change = (GetPointerPosition().x - this.LastSwipePosition.x) / Screen.width;
                this.LastSwipePosition = GetPointerPosition();
                this.FalloffLastMove = change * this.SwipeSpeed;
                float x = this.CameraTransform.position.x;
                x = Mathf.Clamp(x + this.FalloffLastMove, this.LeftMost.position.x + this.HalfCameraWidth, this.RightMost.position.x - this.HalfCameraWidth);
                this.CameraTransform.position = new Vector3(x, this.CameraTransform.position.y, this.CameraTransform.position.z);

                // percentage is the camera's progress from the bathroom's start x toward
                // RightMost. For example, with start 0, RightMost 10 and RightMostBathroom 4, a
                // camera at 5 gives 0.5 and the bathroom moves to 2.
                float percentage = (this.CameraTransform.position.x - this.BathroomStartPos.x) / (this.RightMost.position.x - this.BathroomStartPos.x);
                this.bathroom.transform.position = this.BathroomStartPos + new Vector3((this.RightMostBathroom.position.x - this.BathroomStartPos.x) * percentage, 0, 0);

                if (Vector3.Distance(this.CameraStartPos, this.CameraTransform.position) > this.MinDistance)
                {
                    this.SwipedEvent.Invoke();
                }
            }
            if (this.FalloffTimer > 0)
            {
                this.FalloffTimer -= Time.deltaTime;
                float x = this.CameraTransform.position.x;
                // Each frame adds the last step scaled by the remaining time. With a last step of
                // 0.2 and FalloffTime 0.5, a frame with 0.25 left adds 0.1, so the glide eases to
                // a stop. The glide does not check MinDistance.
                x += this.FalloffLastMove * (this.FalloffTimer / this.FalloffTime);
                x = Mathf.Clamp(x, this.LeftMost.position.x + this.HalfCameraWidth, this.RightMost.position.x - this.HalfCameraWidth);

                float percentage = (x - this.BathroomStartPos.x) / (this.RightMost.position.x - this.BathroomStartPos.x);
                this.bathroom.transform.position = this.BathroomStartPos + new Vector3((this.RightMostBathroom.position.x - this.BathroomStartPos.x) * percentage, 0, 0);
                this.CameraTransform.position = new Vector3(x, this.CameraTransform.position.y, this.CameraTransform.position.z);

                
            }
        }
        /// <summary>
        /// Uses the first touch when any touch is present, and otherwise the mouse position.
        /// </summary>
        private Vector2 GetPointerPosition()
        {
            if (Input.touchCount > 0)
            {
                return Input.touches[0].position;
            }
            return Input.mousePosition;
        }
    }
}
