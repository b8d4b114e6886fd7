/*
 * Runs the second scene as a coroutine. The player taps a first orb and hears Script1, then taps a
 * second orb and hears Script2, after which the navigation panel slides in. Orb taps arrive
 * through Bird1Clicked and Bird2Clicked, and VOComplete counts dialogue endings in VOCompleteNum.
 * During each dialogue the speaker's Shh flag is set. Between dialogues it is cleared and the
 * speaker is given a line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class Scene2Manager : MonoBehaviour
    {
        [Header("Donder")]
        [SerializeField]
        private DonderScript Donder1;
        [SerializeField]
        private DonderScript Donder2;
        [SerializeField]
        private DonderScript Donder3;
        [SerializeField]
        private Animator DonderAnimator;
        [Header("Script")]
        [SerializeField]
        private DialogueScript Script1;
        [SerializeField]
        private DialogueScript Script2;
        [Header("Misc")]
        [SerializeField]
        private ParticleSystem Birb1ClickOrb;
        [SerializeField]
        private Collider Birb1ClickCollider;
        [SerializeField]
        private ParticleSystem Birb2ClickOrb;
        [SerializeField]
        private Collider Birb2ClickCollider;
        [SerializeField]
        private Animator SceneNavigation;

        private UnityEvent VOCompleteEvent;

        private Coroutine sceneIterator;

        private bool bird1OrbClicked;
        private bool bird2OrbClicked;
        /// <summary>
        /// 0 during Script1, 1 during Script2 and 2 afterwards. The waits rely on these values.
        /// </summary>
        private int VOCompleteNum;

        

        private void Start()
        {
            this.sceneIterator = StartCoroutine(SceneIteration());
        }

        /// <summary>
        /// Stops the sequence and clears the Shh flag, so it is not left set if the object is
        /// disabled mid-dialogue.
        /// </summary>
        private void OnDisable()
        {
            StopCoroutine(sceneIterator);
            DonderSpeaker.current.SetShh(false); 
        }

        private IEnumerator SceneIteration()
        {
            // The second orb starts stopped with its collider off, so it cannot be tapped before
            // its step.
            this.Birb2ClickOrb.Stop();
            this.Birb2ClickCollider.enabled = false;
            DonderSpeaker.current.SetDonderScriptLine(Donder1);
            this.Birb1ClickOrb.Play();
            this.Birb1ClickCollider.enabled = true;
            while (!this.bird1OrbClicked)
            {
                yield return null;
            }
            this.Birb1ClickOrb.Stop();
            this.Birb1ClickOrb.gameObject.SetActive(false);
            this.Birb1ClickCollider.enabled = false;
            DonderSpeaker.current.Stop();

            // One event serves both dialogues, so each ending increments VOCompleteNum once.
            this.VOCompleteEvent = new UnityEvent();
            this.VOCompleteEvent.AddListener(new UnityAction(VOComplete));
            ScriptPlayer.current.PlayDialogue(this.Script1, this.VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);
            while (this.VOCompleteNum == 0)
            {
                yield return null;
            }
            // Script1 has ended; the second orb becomes tappable and the speaker shows Donder2.
            this.Birb2ClickOrb.Play();
            this.Birb2ClickCollider.enabled = true;
            DonderSpeaker.current.SetShh(false);
            DonderSpeaker.current.SetDonderScriptLine(Donder2);
            while (!this.bird2OrbClicked)
            {
                yield return null;
            }
            this.Birb2ClickOrb.Stop();
            this.Birb2ClickOrb.gameObject.SetActive(false);
            this.Birb2ClickCollider.enabled = false;
            DonderSpeaker.current.Stop();
            // Reuses the same completion event. Script2's completion raises VOCompleteNum from 1
            // to 2 and ends the next wait.
            ScriptPlayer.current.PlayDialogue(this.Script2, this.VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);
            while (this.VOCompleteNum == 1)
            {
                yield return null;
            }
            DonderSpeaker.current.SetShh(false);
            // The closing line and the panel slide-in end the sequence; UIArrowClicked then moves
            // to the next scene.
            DonderSpeaker.current.SetDonderScriptLine(Donder3);
            this.SceneNavigation.Play("SlideIn");
            yield return null;
        }
       
            
        
        
        /// <summary>
        /// Only sets the flag that the first orb wait in the coroutine polls.
        /// </summary>
        public void Bird1Clicked()
        {
            this.bird1OrbClicked = true;
        }
        public void Bird2Clicked()
        {
            this.bird2OrbClicked = true;
        }
        public void VOComplete()
        {
            this.VOCompleteNum++;
        }
        public void UIArrowClicked()
        {
            GameMaster.current.NextScene();
        }
    }
}
