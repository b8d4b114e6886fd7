/*
 * Shows a feedback result in two steps. A Play call stores the caller's event and chooses a
 * component state, named by its prefix plus the wire string (for wire "2", "MidFail2"), then fades
 * the screen in. FadeInComplete plays the chosen state, and AnimationComplete forwards to the
 * stored event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    /// <summary>
    /// Handles the feedback screen of EP4
    /// </summary>
    public class FeedbackManager : MonoBehaviour
    {
        #region Properties

        [SerializeField] private Animator FeedbackAnim;
        [SerializeField] private Animator ComponentAnim;
        private UnityEvent AnimCompleteEvent;

        private string anim;
        #endregion

        #region Feedback animations
        private void FadeInComplete()
        {
            Debug.Log("Play anim " + anim);
            ComponentAnim.Play(anim);
        }

        /// <summary>
        /// Only the most recent Play call's event is notified, since each call replaces it.
        /// </summary>
        public void AnimationComplete()
        {
            AnimCompleteEvent?.Invoke();
        }

        public void PlayMidFail(UnityEvent ev, string wire)
        {
            AnimCompleteEvent = ev;
            anim = "MidFail" + wire;
            FeedbackAnim.Play("FadeIn");
        }

        public void PlayFastFail(UnityEvent ev, string wire)
        {
            AnimCompleteEvent = ev;
            anim = "FastFail" + wire;
            FeedbackAnim.Play("FadeIn");
        }

        public void PlaySuccess(UnityEvent ev, string wire)
        {
            AnimCompleteEvent = ev;
            anim = "Success" + wire;
            FeedbackAnim.Play("FadeIn");
        }
        #endregion
    }
}
