/*
 * Runs a book interlude as a coroutine that waits on flags set from outside. PlayBookSequence
 * hides the collector and dialogue panels and shows the book. It waits for FadeInCompleted, then
 * for OrbClicked, then for ScriptPlayer to report its dialogue done. It then fades out, fires the
 * registered completion event and restores the UI. FadeOut is the early exit bound to the nav
 * arrow: it stops the coroutine and does the same restoring steps itself. Both events must be
 * registered, and Activate called, before a sequence can run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroVio
{
    public class BookManager : MonoBehaviour
    {
        #region Properties

        [SerializeField] private DonderScript DonderShh;
        [SerializeField] private Animator BookAnimator;
        [SerializeField] private Transform BookParent;
        [SerializeField] private DialogueScript Script1;
        [SerializeField] private ParticleSystem ClickOrb;
        [SerializeField] private Collider ClickCollider;
        [SerializeField] private Animator BookNav;
        [SerializeField] private Button NavArrow;
        [SerializeField] private ItemCollector Collector;
        [SerializeField] private Animator CollectorAnimator;
        [SerializeField] private Animator DialogueAnimator;
        [SerializeField] private PanoramaSwiper swiper;

        private UnityEvent ClickedEvent;
        private UnityEvent CompletedEvent;
        private UnityEvent VOCompleteEvent;

        private bool Active = false;

        private Coroutine Iterator;
        private UnityAction FadeOutAction;

        private bool fadedIn = false;
        private bool VOComplete = false;
        private bool orbClicked = false;
        #endregion

        #region Public functions

        public void RegisterClickEvent(UnityEvent ev)
        {
            ClickedEvent = ev;
        }

        public void RegisterCompleteEvent(UnityEvent ev)
        {
            CompletedEvent = ev;
        }

        /// <summary>
        /// Does nothing until Activate has been called. ClickedEvent and CompletedEvent are invoked
        /// without a null check, so RegisterClickEvent and RegisterCompleteEvent must run first.
        /// </summary>
        public void PlayBookSequence()
        {
            if (!Active)
                return;

            swiper.Deactivate();
            ClickedEvent.Invoke();
            Iterator = StartCoroutine(BookIteration());
        }

        #endregion

        #region Unity calls

        private void OnEnable()
        {

        }

        private void OnDisable()
        {

        }

        #endregion

        #region Iteration

        private IEnumerator BookIteration()
        {
            if (Collector.IsActivated())
            {
                CollectorAnimator.Play("SlideOut");
                DialogueAnimator.Play("SlideDown");
            }

            Debug.Log("play book iteration");
            BookNav.Play("SlideIn");
            // The delegate is kept in a field because RemoveListener only removes the same
            // delegate instance that was added.
            FadeOutAction = new UnityAction(FadeOut);
            NavArrow.onClick.AddListener(FadeOutAction);

            ClickOrb.gameObject.SetActive(true);
            // Clears the three wait flags, so a flag left over from an earlier run cannot skip a
            // wait.
            fadedIn = false;
            VOComplete = false;
            orbClicked = false;
            ClickOrb.Stop();
            ClickCollider.enabled = false;

            DonderSpeaker.current.Stop();
            BookAnimator.Play("FadeIn");
            DonderSpeaker.current.SetDonderScriptLine(DonderShh);
            // Offset is along world z, not the camera's facing: a camera at (0, 1, -10) puts the
            // book at (0, 1, 0).
            BookParent.transform.position = Camera.main.transform.position + new Vector3(0, 0, 10);

            while (!fadedIn)
            {
                yield return null;
            }

            ClickOrb.Play();
            ClickCollider.enabled = true;

            while (!orbClicked)
            {
                yield return null;
            }

            ClickOrb.Stop();
            ClickCollider.enabled = false;
            ClickOrb.gameObject.SetActive(false);

            BookAnimator.Play("Sequence");

            // A new event per run, so the dialogue player only ever calls this run's VOCompleted.
            VOCompleteEvent = new UnityEvent();
            VOCompleteEvent.AddListener(VOCompleted);
            ScriptPlayer.current.PlayDialogue(Script1, VOCompleteEvent);

            while (!VOComplete)
            {
                yield return null;
            }

            BookAnimator.Play("FadeOut");
            // Gives the fade-out 0.3 s before listeners are told the book is done.
            yield return new WaitForSeconds(0.3f);
            CompletedEvent.Invoke();

            BookNav.Play("SlideOut");
            NavArrow.onClick.RemoveListener(FadeOutAction);
            ClickOrb.Stop();
            ClickCollider.enabled = false;
            ClickOrb.gameObject.SetActive(false);
            if (Collector.IsActivated())
            {
                CollectorAnimator.Play("SlideIn");
                DialogueAnimator.Play("SlideUp");
            }
            swiper.Activate();

            yield return null;
        }

        #region Feedback

        public void OrbClicked()
        {
            orbClicked = true;
        }

        /// <summary>
        /// Hooked to the nav arrow during a run; it repeats the end-of-sequence cleanup, also stops
        /// any dialogue in progress, and then stops the coroutine so that the sequence's own
        /// cleanup does not also run.
        /// </summary>
        public void FadeOut()
        {
            BookAnimator.Play("FadeOut");
            CompletedEvent.Invoke();

            BookNav.Play("SlideOut");

            if(Iterator != null)
                StopCoroutine(Iterator);
            NavArrow.onClick.RemoveListener(FadeOutAction);

            ClickOrb.Stop();
            ClickCollider.enabled = false;
            ClickOrb.gameObject.SetActive(false);
            ScriptPlayer.current.StopDialogue();

            if (Collector.IsActivated())
            {
                CollectorAnimator.Play("SlideIn");
                DialogueAnimator.Play("SlideUp");
            }
            swiper.Activate();
        }

        public void FadeInCompleted()
        {
            fadedIn = true;
        }

        private void VOCompleted()
        {
            VOComplete = true;
        }

        #endregion

        #endregion

        #region Activator
        public void Activate()
        {
            Active = true;
        }

        public void Deactivate()
        {
            Active = false;
        }
        #endregion
    }
}
