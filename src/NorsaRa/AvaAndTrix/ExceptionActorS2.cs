/*
 * Lets the player click this object to hear a cycling line of text and audio. Each click shows the
 * next entry of _dialogueText through GUIFunctions with the clip at the same index, then blocks
 * further clicks for _dialogueTime seconds. The hint object is hidden during that cooldown, and
 * Update shows it again when the cooldown ends. Clicks are also ignored while the AudioSource on
 * DialogueManager_3's object is playing.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ExceptionActorS2 : MonoBehaviour
    {
        [FormerlySerializedAs("DialogueBackground")]
        [SerializeField]
        private Sprite _dialogueBackground;

        [FormerlySerializedAs("DialoguePosition")]
        [SerializeField]
        private Transform _dialoguePosition;

        [FormerlySerializedAs("DialogueText")]
        [SerializeField]
        private List<string> _dialogueText = new List<string>();

        [FormerlySerializedAs("DialogueAudio")]
        [SerializeField]
        private List<AudioClip> _dialogueAudio = new List<AudioClip>();

        [FormerlySerializedAs("DialogueDuration")]
        [SerializeField]
        private float _dialogueDuration = 2f;
        
        /// <summary>
        /// Click cooldown in seconds, separate from the display time handed to DisplayDialogue.
        /// </summary>
        [FormerlySerializedAs("DialogueTime")]
        [SerializeField]
        private float _dialogueTime = 2f;
        
        [FormerlySerializedAs("Hint")]
        [SerializeField]
        private GameObject _hint;
        
        private int _currentDialogue = 0;
        private float _dialogueTimer = 0f;
     
        private void OnMouseDown()
        {
            if (_dialogueTimer > 0f)
            {   
                return;
            }

            if (DialogueManager_3.Instance.GetComponent<AudioSource>().isPlaying)
            {
                return;
            }
            
            _hint.SetActive(false);
            
            GUIFunctions.Instance.DisplayDialogue(_dialogueText[_currentDialogue], _dialogueDuration, _dialogueBackground, _dialoguePosition.position);

            GetComponent<AudioSource>().clip = _dialogueAudio[_currentDialogue];

            GetComponent<AudioSource>().Play();
            
            // With three lines, successive clicks show entries 0, 1, 2, then 0 again.
            _currentDialogue++;
            if (_currentDialogue >= _dialogueText.Count)
            {
                _currentDialogue = 0;
            }

            _dialogueTimer = _dialogueTime;
        }

        private void Update()
        {
            if (_dialogueTimer > 0f)
            {
                _dialogueTimer -= Time.deltaTime;

                if (_dialogueTimer <= 0f)
                {
                    _hint.SetActive(true);
                }
            }
        }
    }
}
