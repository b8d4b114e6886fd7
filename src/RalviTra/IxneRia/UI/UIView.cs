using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// A script that animates the appearance and disappearance of a menu. 
    /// </summary>
    public class UIView : MonoBehaviour
    {
        //==========================================================
        // Enum Definitions
        //==========================================================
        public enum States
        {
            Hidden,
            Visible,
            TransitionToVisible,
            TransitionToHidden
        }

        //==========================================================
        // Event Handler Definitions
        //==========================================================
        public delegate void AnimationStartedDelegate(UIView sender, AnimationStartedArgs eventArgs);
        public delegate void AnimationEndedDelegate(UIView sender, AnimationEndedArgs eventArgs);
        public delegate void StateChangedDelegate(UIView sender, StateChangedArgs eventArgs);

        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// Event arguments for a <cref>UIView.AnimationStartedEvent</cref>
        /// </summary>
        public class AnimationStartedArgs
        {
            public AnimationStartedArgs() { }
        }

        /// <summary>
        /// Event arguments for a <cref>UIView.AnimationEndedEvent</cref>
        /// </summary>
        public class AnimationEndedArgs
        {
            public AnimationEndedArgs() { }
        }

        /// <summary>
        /// Event arguments for a <cref>UIView.StateChangedEvent</cref>
        /// </summary>
        public class StateChangedArgs
        {
            public StateChangedArgs(States oldState, States newState ) { OldState = oldState; NewState = newState; }
            public States OldState { get; private set; }
            public States NewState { get; private set; }
        }

        /// <summary>
        /// Triggered when an animation is started.
        /// </summary>
        public event AnimationStartedDelegate AnimationStartedEvent;

        /// <summary>
        /// Triggered after the animation has ended.
        /// </summary>
        public event AnimationEndedDelegate AnimationEndedEvent;

        /// <summary>
        /// Triggered when the view state has changed.
        /// </summary>
        public event StateChangedDelegate StateChangedEvent;

        /// <summary>
        /// Used to returned the animator.
        /// </summary>
        protected Animator Animator { get { return _animator; } }

        /// <summary>
        /// True until the first Show or Hide. That first call runs even if the state already
        /// matches, because Awake marks the view Visible before anything is shown.
        /// </summary>
        private bool _isFirstAnimation;

        private States _state;

        /// <summary>
        /// Returns the states for this view.
        /// </summary>
        public States State 
        { 
            get
            {
                return _state;
            }
            protected set
            {
                // Setting the same state again raises no StateChangedEvent.
                if (_state == value)
                {
                    return;
                }
                States oldState = _state;
                _state = value;
                OnStateChanged(new StateChangedArgs(oldState, _state));
            }
        }

        /// <summary>
        /// Send an AnimationStartedEvent to the UIManager
        /// </summary>
        private void OnAnimationStarted(AnimationStartedArgs eventArgs)
        {
            AnimationStartedDelegate handler = AnimationStartedEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Send an AnimationEndedEvent to the UIManager
        /// </summary>
        private void OnAnimationEnded(AnimationEndedArgs eventArgs)
        {
            AnimationEndedDelegate handler = AnimationEndedEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Send an OnStateChanged to the UIManager
        /// </summary>
        private void OnStateChanged(StateChangedArgs eventArgs)
        {
            StateChangedDelegate handler = StateChangedEvent;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
        
        /// <summary>
        /// On the destruction of the view. Make sure all events are cleared.
        /// </summary>
        public virtual void OnDestroy()
        {
            // Clearing the events drops every subscriber's handler when the view goes away.
            AnimationEndedEvent = null;
            AnimationStartedEvent = null;
            StateChangedEvent = null;
        }

        public virtual void Awake()
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            _isFirstAnimation = true;
            // A view starts as Visible to match its active GameObject, so the Hide in Start raises
            // a change from Visible to Hidden.
            _state = States.Visible;
        }

        public virtual void Start()
        {
            // Every view begins hidden. UIManager activates all views in Awake, so this runs for
            // each of them.
            Hide(true);
        }

        /// <summary>
        /// Show this menu.
        /// </summary>
        public virtual void Show(bool immediate = false)
        {
            // A repeated Show while visible or appearing is ignored, except on the first call. A
            // Show during a hide transition switches to the Show animation.
            if (State == States.Visible || State == States.TransitionToVisible)
            {
                if (!_isFirstAnimation)
                {
                    return;
                }
            }
            _isFirstAnimation = false;
            // The object is activated before playing, because the Animator and coroutine need an
            // active GameObject.
            gameObject.SetActive(true);

            // Without an Animator the state changes at once and no animation events are raised, so
            // input is never blocked.
            if (immediate || Animator == null)
            {
                State = States.Visible;
            }
            else
            {
                State = States.TransitionToVisible;
                Animator.Play("Show");
                StartCoroutine(WaitForAnimation());
            }
        }

        /// <summary>
        /// Hide this menu.
        /// </summary>
        public virtual void Hide(bool immediate = false)
        {
            if (State == States.Hidden || State == States.TransitionToHidden)
            {
                if (!_isFirstAnimation)
                {
                    return;
                }
            }
            _isFirstAnimation = false;

            if (immediate || Animator == null)
            {
                // The object is deactivated before the state change, so StateChangedEvent handlers
                // already see it inactive.
                this.gameObject.SetActive(false);
                State = States.Hidden;
            }
            else
            {
                State = States.TransitionToHidden;
                Animator.Play("Hide");
                StartCoroutine(WaitForAnimation());
            }
        }

        /// <summary>
        /// Wait for the animation to end and then switch. 
        /// NOTE: this is a Coroutine so it needs to be started with StartCoroutine()
        /// </summary>
        protected virtual IEnumerator WaitForAnimation()
        {
            OnAnimationStarted(new AnimationStartedArgs());
            // The Animator may report no clip yet in the frame Play was called. Waiting until one
            // appears ensures a clip length can be read.
            while (Animator.GetCurrentAnimatorClipInfo(0).Length == 0)
            {
                yield return null;
            }
            // Waits one full clip length of layer 0 in scaled time. A Time.timeScale of 0 keeps
            // the view in transition.
            yield return new WaitForSeconds(Animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);

            // The state is read again here, so a Show or Hide called during the wait decides which
            // transition is completed.
            if (State == States.TransitionToHidden)
            {
                gameObject.SetActive(false);
                State = States.Hidden;
            }
            else if (State == States.TransitionToVisible)
            {
                State = States.Visible;
            }

            // Raised after the state change, so UIManager turns input back on only once the view
            // has settled.
            OnAnimationEnded(new AnimationEndedArgs());
        }
    }
}
