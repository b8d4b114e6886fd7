/*
 * Opens a third experiment scene, paired with DialogueManager_2 and ItemCombinations_2. On load,
 * Start makes every listed experiment sprite fully transparent. StartExperiment suspends the
 * dialogue, shows the retry button, and hides the start dialogue. It then runs every movement over
 * _cameraZoomTime with a sine ease-in-out. These movements zoom the camera to a fixed position,
 * tween the restart button, slide the left and right objects, and move and scale _trix. Finally
 * the hidden sprites are faded back in.
 */
using System.Collections.Generic;
using RalviTra.IxneRia.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionExperimentScene2 : MonoBehaviour
    {
        [FormerlySerializedAs("StartDialogue")] [SerializeField] private GameObject _startDialogue;

        [SerializeField] private GameObject RestartButton;
        [SerializeField] private GameObject RestartButtonPos2;
        
        [FormerlySerializedAs("CameraZoomTarget")] [SerializeField] private float _cameraZoomTarget = 1;
        [FormerlySerializedAs("CameraZoomTime")] [SerializeField] private float _cameraZoomTime = 1;

        [SerializeField] private GameObject _leftObject;
        [SerializeField] private GameObject _rightObject;
        /// <summary>
        /// Local positions: the targets for _leftObject and _rightObject relative to their parents.
        /// </summary>
        [SerializeField] private Vector3 _leftObjPosition;
        [SerializeField] private Vector3 _rightObjPosition;
        /// <summary>
        /// Sprites kept invisible until the experiment starts; Start hides them and StartExperiment
        /// fades them in.
        /// </summary>
        [SerializeField] private List<SpriteRenderer> _experimentObjects = new List<SpriteRenderer>();

        [SerializeField] private GameObject _trix;
        /// <summary>
        /// The target for _trix is a world position, unlike the local targets of the left and right
        /// objects.
        /// </summary>
        [SerializeField] private Vector3 _trixTargetPosition;
        [SerializeField] private Vector3 _trixTargetScale;
        
        [SerializeField] private GameObject _retryButton;

        public static ExceptionExperimentScene2 Instance;

        void Awake()
        {
            Instance = this;
            _retryButton.SetActive(false);
        }

        private void Start()
        {
            foreach (var obj in _experimentObjects)
            {
                // Replaces the colour with opaque-white RGB at zero alpha, so any tint set in the
                // inspector is lost and the later fade ends on plain white.
                obj.color = new Color(1, 1, 1, 0);
            }
        }

        [ContextMenu("Start experiment")]

        public void StartExperiment()
        {
            DialogueManager_2.Instance.Suspend();
            SoundManager._instance.PlaySound("button1");
            _retryButton.SetActive(true);

            if(InventoryAnimation.Instance)
            {
                InventoryAnimation.Instance.SlideOut();
            }
            
            _startDialogue.SetActive(false);
            
            // Each tween here shares _cameraZoomTime and Ease.InOutSine, so they start and finish
            // together.
            Camera.main.DOOrthoSize(_cameraZoomTarget, _cameraZoomTime).SetEase(Ease.InOutSine);
            // An absolute target rather than an offset: the camera lands at the origin, with z -10
            // keeping it in front of the sprites at z near 0.
            Camera.main.transform.DOMove(new Vector3(0, 0, -10), _cameraZoomTime).SetEase(Ease.InOutSine);
            
            ItemCombinations_2.Instance.ExperimentUnlocked = true;
            
            // Here the restart button moves over the zoom time, not the fixed 0.2 seconds the
            // other scenes use.
            RestartButton.transform.DOScale(RestartButtonPos2.transform.localScale, _cameraZoomTime).SetEase(Ease.InOutSine);
            RestartButton.transform.DOMove(RestartButtonPos2.transform.position, _cameraZoomTime).SetEase(Ease.InOutSine);

            // DOLocalMove works in the parent's space, so moving a parent shifts these end points
            // too.
            _leftObject.transform.DOLocalMove(_leftObjPosition, _cameraZoomTime).SetEase(Ease.InOutSine);
            _rightObject.transform.DOLocalMove(_rightObjPosition, _cameraZoomTime).SetEase(Ease.InOutSine);
            
            _trix.transform.DOMove(_trixTargetPosition, _cameraZoomTime).SetEase(Ease.InOutSine);
            _trix.transform.DOScale(_trixTargetScale, _cameraZoomTime).SetEase(Ease.InOutSine);
            
            _retryButton.SetActive(true);
            
            foreach (var element in _experimentObjects)
            {
                // Only alpha is tweened, to 1 in 0.2 seconds, so the objects appear well before a
                // longer zoom ends.
                element.DOFade(1, 0.2f);
            }
        }
    }
}
