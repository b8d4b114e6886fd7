/*
 * Drives the opening of a second experiment scene, paired with DialogueManager_1 and
 * ItemCombinations_1. On load, Start blows a cloud sprite up and fades it away. StartExperiment
 * suspends the dialogue and shows the retry button. It also hides the start dialogue and grows the
 * table and the experiment container to their target scales. While these grow, the camera zooms
 * and shifts by an offset. It then fades the _donder sprite, unlocks item dragging, and moves the
 * restart button onto its marker.
 */
using RalviTra.IxneRia.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionExperimentScene1 : MonoBehaviour
    {
        [FormerlySerializedAs("StartDialogue")] [SerializeField] private GameObject _startDialogue;

        [SerializeField] private GameObject RestartButton;
        [SerializeField] private GameObject RestartButtonPos2;
        
        [FormerlySerializedAs("CameraZoomTarget")] [SerializeField] private float _cameraZoomTarget = 1;
        [FormerlySerializedAs("CameraZoomTime")] [SerializeField] private float _cameraZoomTime = 1;
        [FormerlySerializedAs("CameraMoveAmount")] [SerializeField] private Vector3 _cameraMoveAmount = Vector3.zero;
 
        /// <summary>
        /// The table and the experiment container are scaled with the camera zoom time, so the set
        /// grows while the camera moves in.
        /// </summary>
        [FormerlySerializedAs("Table")] [SerializeField] private GameObject _table;
        [FormerlySerializedAs("Wolken")] [SerializeField] private GameObject _wolken;
        /// <summary>
        /// Duration of both the cloud growth and the cloud fade in Start.
        /// </summary>
        [FormerlySerializedAs("WolkenFadeTime")] [SerializeField] private float _wolkenFadeTime = 1;
        [FormerlySerializedAs("TableScaleTarget")] [SerializeField] private Vector3 _tableScaleTarget = Vector3.one;
        [SerializeField] private GameObject _donder;
        [FormerlySerializedAs("ExperimentContainer")] [SerializeField] private GameObject _experimentContainer;
        [FormerlySerializedAs("ExperimentScaleTarget")] [SerializeField] private Vector3 _experimentScaleTarget = Vector3.one;
        
        [SerializeField] private GameObject _retryButton;

        public static ExceptionExperimentScene1 Instance;

        void Awake()
        {
            // The last instance to wake replaces any earlier one in the static field.
            Instance = this;
            _retryButton.SetActive(false);
        }

        private void Start()
        {
            // The target scale is absolute (six on each axis), not a multiple of the cloud's
            // current scale.
            _wolken.transform.DOScale(Vector3.one * 6, _wolkenFadeTime);
            // Runs alongside the scale tween, so the cloud fades out as it expands.
            _wolken.GetComponent<SpriteRenderer>().DOFade(0, _wolkenFadeTime);
        }

        [ContextMenu("Start experiment")]

        public void StartExperiment()
        {
            DialogueManager_1.Instance.Suspend();
            SoundManager._instance.PlaySound("button1");
            _retryButton.SetActive(true);

            if(InventoryAnimation.Instance)
            {
                InventoryAnimation.Instance.SlideOut();
            }
            
            _startDialogue.SetActive(false);
            
            _table.transform.DOScale(_tableScaleTarget, _cameraZoomTime);
            _experimentContainer.transform.DOScale(_experimentScaleTarget, _cameraZoomTime);
            
            Camera.main.DOOrthoSize(_cameraZoomTarget, _cameraZoomTime);
            // The camera moves relative to its position at call time, by _cameraMoveAmount.
            Camera.main.transform.DOMove(Camera.main.transform.position + _cameraMoveAmount, _cameraZoomTime);

            // Takes a fixed one second, whatever _cameraZoomTime is set to.
            _donder.GetComponent<SpriteRenderer>().DOFade(0, 1f);
            
            // Unlocking lets ExperimentItem.OnMouseDown start drags for as long as the other
            // combination managers that exist are unlocked too.
            ItemCombinations_1.Instance.ExperimentUnlocked = true;
            
            // The restart button takes the marker's scale and world position in 0.2 seconds.
            RestartButton.transform.DOScale(RestartButtonPos2.transform.localScale, 0.2f);
            RestartButton.transform.DOMove(RestartButtonPos2.transform.position, 0.2f);
        }
    }
}
