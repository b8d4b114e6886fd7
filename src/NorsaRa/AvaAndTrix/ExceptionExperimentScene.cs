/*
 * Runs the start of this experiment scene. Awake registers the static instance and hides the retry
 * button. StartExperiment then suspends the dialogue, plays a click sound, and shows the retry
 * button. It also slides the inventory away if one exists, hides the start dialogue, and fades out
 * the trees. At the same time it zooms and shifts the main camera, unlocks item dragging in
 * ItemCombinations_3, and tweens the restart button onto a marker object.
 */
using RalviTra.IxneRia.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionExperimentScene : MonoBehaviour
    {
        [FormerlySerializedAs("StartDialogue")] [SerializeField] private GameObject _startDialogue;
        [FormerlySerializedAs("CameraZoomTarget")] [SerializeField] private float _cameraZoomTarget = 1;
        [FormerlySerializedAs("CameraZoomTime")] [SerializeField] private float _cameraZoomTime = 1;
        [FormerlySerializedAs("CameraMoveAmount")] [SerializeField] private Vector3 _cameraMoveAmount = Vector3.zero;
 
        [FormerlySerializedAs("Trees")] [SerializeField] private GameObject _trees;
        [SerializeField] private GameObject RestartButton;
        [SerializeField] private GameObject RestartButtonPos2;

        [SerializeField] private GameObject _retryButton;

        /// <summary>
        /// Set in Awake, so the last instance to wake is the one other code reaches.
        /// </summary>
        public static ExceptionExperimentScene Instance;

        void Awake()
        {
            Instance = this;
            _retryButton.SetActive(false);
        }
        
        [ContextMenu("Start experiment")]

        public void StartExperiment()
        {
            DialogueManager_3.Instance.Suspend();
            SoundManager._instance.PlaySound("button1");
            _retryButton.SetActive(true);

            if(InventoryAnimation.Instance)
            {
                InventoryAnimation.Instance.SlideOut();
            }
            
            _startDialogue.SetActive(false);
            // Uses the camera zoom time, so the trees disappear in step with the zoom.
            _trees.GetComponent<SpriteRenderer>().material.DOFade(0, _cameraZoomTime);
            
            Camera.main.DOOrthoSize(_cameraZoomTarget, _cameraZoomTime);
            // The move is an offset from where the camera is when the call is made, so a second
            // call shifts it again by the same amount.
            Camera.main.transform.DOMove(Camera.main.transform.position + _cameraMoveAmount, _cameraZoomTime);

            // While this flag is false, ExperimentItem.OnMouseDown refuses to start a drag.
            ItemCombinations_3.Instance.ExperimentUnlocked = true;
            
            // The restart button takes both the scale and the world position of the marker object
            // over 0.2 seconds.
            RestartButton.transform.DOScale(RestartButtonPos2.transform.localScale, 0.2f);
            RestartButton.transform.DOMove(RestartButtonPos2.transform.position, 0.2f);
        }
    }
}
