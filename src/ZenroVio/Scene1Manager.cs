/*
 * Drives the opening scene as one coroutine of waits. A first speaker line plays until it
 * completes. Then the player must tap a glowing orb while the speaker lines alternate. Next come
 * two dialogues, with a switch from SceneA to SceneB between them. Finally the navigation panel
 * slides in. VOComplete increments VOCompleteNum once per finished dialogue, and the waits read
 * that count. Disabling the object stops the coroutine and clears the speaker's Shh flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class Scene1Manager : MonoBehaviour
    {
        [Header("Scene")]
        [SerializeField]
        private GameObject SceneA;
        [SerializeField]
        private GameObject SceneB;
        [Header("Donder")]
        [SerializeField]
        private DonderScript Donder1;
        [SerializeField]
        private DonderScript Donder2;
        [SerializeField]
        private DonderScript Donder3;
        [SerializeField]
        private DonderScript Donder4;
        [SerializeField]
        private Animator DonderAnimator;
        [Header("Script")]
        [SerializeField]
        private DialogueScript Script1;
        [SerializeField]
        private DialogueScript Script2;

        [Header("Scene anim")]
        [SerializeField]
        private GameObject DonderA1;
        [SerializeField]
        private GameObject DonderA2;

        [Header("Misc")]
        [SerializeField]
        private ParticleSystem DonderClickOrb;
        [SerializeField]
        private Collider DonderClickCollider;
        [SerializeField]
        private Animator SceneNavigation;
        [SerializeField]
        private Animator UIAnimator;

        /// <summary>
        /// Shared by both dialogue plays, so each completion increments VOCompleteNum.
        /// </summary>
        private UnityEvent VOCompleteEvent;

        private Coroutine sceneIterator;

        private bool donderUIClicked;
        private bool donderOrbClicked;
        /// <summary>
        /// 0 while Script1 plays, 1 while Script2 plays, and 2 afterwards. The waits compare
        /// against these values.
        /// </summary>
        private int VOCompleteNum;

        private void Start()
        {
            this.sceneIterator = StartCoroutine(SceneIteration());
        }

        /// <summary>
        /// Resets the speaker animator, stops the sequence, and clears the Shh flag this scene sets
        /// during its dialogues.
        /// </summary>
        private void OnDisable()
        {
            if (this.DonderAnimator)
            {
                this.DonderAnimator.Play("empty");
            }
            StopCoroutine(sceneIterator);
            DonderSpeaker.current.SetShh(false);
        }

        private IEnumerator SceneIteration()
        {
            this.DonderA1.SetActive(true);
            this.DonderA2.SetActive(false);
            UIAnimator.Play("FadeIn");
            // DonderUIClicked sets donderUIClicked when the speaker reports its line complete,
            // which ends the first wait.
            DonderSpeaker.current.DonderCompleteEvent.AddListener(new UnityAction(DonderUIClicked));
            yield return new WaitForSeconds(0.5f);
            DonderSpeaker.current.SpeakDonderScriptLine(Donder1);
            while(!this.donderUIClicked)
            {
                yield return null;
            }
            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(new UnityAction(DonderUIClicked));
            DonderSpeaker.current.SetDonderScriptLine(Donder2);
            // From here, SwapDonderUILine flips donderUIClicked on each speaker completion and
            // alternates the lines. The flag is true at this point, so the first completion makes
            // it false and sets Donder3, and the next sets Donder2.
            DonderSpeaker.current.DonderCompleteEvent.AddListener(new UnityAction(SwapDonderUILine));
            this.DonderClickOrb.Play();
            this.DonderClickCollider.enabled = true;
            // Only a call to DonderOrbClicked ends this wait.
            while (!this.donderOrbClicked)
            {
                yield return null;
            }
            this.DonderClickOrb.Stop();
            this.DonderClickOrb.gameObject.SetActive(false);
            this.DonderClickCollider.enabled = false;


            DonderSpeaker.current.DonderCompleteEvent.RemoveListener(new UnityAction(SwapDonderUILine));
            DonderSpeaker.current.Stop();

            this.VOCompleteEvent = new UnityEvent();
            this.VOCompleteEvent.AddListener(new UnityAction(VOComplete));
            ScriptPlayer.current.PlayDialogue(this.Script1, this.VOCompleteEvent);
            DonderSpeaker.current.SetShh(true);
            // Switches from the A1 figure to the A2 one after 19 seconds or when Script1 ends,
            // whichever comes first, then keeps waiting for Script1 to finish.
            float timer = 0f;
            while(timer < 19 && this.VOCompleteNum == 0)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            this.DonderA1.SetActive(false);
            this.DonderA2.SetActive(true);
            while (this.VOCompleteNum == 0)
            {
                yield return null;
            }
            this.SceneA.SetActive(false);
            this.SceneB.SetActive(true);

            // VOCompleteNum is 1 here, so the next loop waits for Script2 to complete.
            ScriptPlayer.current.PlayDialogue(this.Script2, this.VOCompleteEvent);
 
            while (this.VOCompleteNum == 1)
            {
                yield return null;
            }
            DonderSpeaker.current.SetShh(false);
            DonderSpeaker.current.SetDonderScriptLine(this.Donder4);
            this.SceneNavigation.Play("SlideIn");
            // Waits one more frame, then the coroutine ends; the scene then waits on
            // UIArrowClicked.
            yield return null;
        }
        public void DonderOrbClicked()
        {
            this.donderOrbClicked = true;
        }
        public void DonderUIClicked()
        {
            this.donderUIClicked = true;
        }
        /// <summary>
        /// Flips the flag and picks the line from the new value: true gives Donder2, false gives
        /// Donder3.
        /// </summary>
        public void SwapDonderUILine()
        {
            this.donderUIClicked = !this.donderUIClicked;
            DonderSpeaker.current.SetDonderScriptLine(this.donderUIClicked ? Donder2 : Donder3);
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
