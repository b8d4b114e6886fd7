/*
 * Coordinates every UIView under this object. It activates them all at Awake and subscribes to
 * their events at Start. It keeps CurrentViews in step with their Visible and Hidden states, and
 * it turns the EventSystem off while any view animation runs. It then waits for EpisodeManager to
 * finish initializing and shows a retry popup, the episode list or the code choice view. ShowView
 * and HideView reach views by type and act on the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalviTra.IxneRia.UI
{
    public class UIManager : MonoBehaviour
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private UIView _bootScreen;

        //==========================================================
        // Fields
        //==========================================================
        private List<UIView> _views;

        //==========================================================
        // Static Fields
        //==========================================================
        private static UIManager _instance;
        private int _numberOfAnimations;
        private EventSystem _eventSystem;

        //==========================================================
        // Static Properties
        //==========================================================
        public static UIManager Instance
        {
            get 
            {
                if (_instance == null)
                {
                    // The instance is found lazily and cached; if no UIManager exists, every
                    // access returns null and searches again.
                    _instance = FindObjectOfType<UIManager>();
                }

                return _instance;
            }
        }

        //==========================================================
        // Properties
        //==========================================================
        private int NumberOfAnimations
        {
            get
            {
                return _numberOfAnimations;
            }
            set
            {
                _numberOfAnimations = value;

                // Clamping to 0 stops surplus end events from making the count negative, which
                // would otherwise leave input enabled during later animations.
                if (_numberOfAnimations <= 0)
                {
                    _eventSystem.enabled = true;
                    _numberOfAnimations = 0;
                }
                else
                {
                    _eventSystem.enabled = false;
                }
            }
        }

        public List<UIView> CurrentViews
        {
            get; private set;
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public void OnDestroy()
        {
            // Unsubscribes from the views on destruction, and null entries for views already
            // destroyed are skipped.
            SubscribeViews(true);
        }

        public void Awake()
        {
            // The true argument includes inactive children, and each view is then activated so its
            // Awake and Start run, where UIView.Start hides it immediately.
            _views = new List<UIView>(GetComponentsInChildren<UIView>(true));
            for (int i = 0; i < _views.Count; i++)
            {
                UIView view = _views[i];
                view.gameObject.SetActive(true);
            }

            _eventSystem = EventSystem.current;
            
            CurrentViews = new List<UIView>();
        }
        
        public System.Collections.IEnumerator Start()
        {
            SubscribeViews(false);
            // Waiting one frame lets the views' own Start calls, which hide each view immediately,
            // run before anything is shown here.
            yield return null;
            
            // If EpisodeManager is still initializing, the boot screen is shown and the handler
            // waits for the done event; otherwise the handler runs now with empty args.
            if (EpisodeManager.Instance.IsInitializing)
            {
                _bootScreen.Show(false);
                EpisodeManager.Instance.InitializeDoneEvent += EpisodeManagerInitialized;
            }
            else
            {
                EpisodeManagerInitialized(EpisodeManager.Instance, new EpisodeManager.InitializeDoneArgs());
            }
        }

        //==========================================================
        // Delegate Methods
        //==========================================================
        private void EpisodeManagerInitialized(EpisodeManager sender, EpisodeManager.InitializeDoneArgs eventArgs)
        {
            // The handler removes itself first, so it runs once per subscription, and
            // NoInternetConfirmation subscribes again before each retry.
            sender.InitializeDoneEvent -= EpisodeManagerInitialized;

            // With no internet the boot screen stays up and a popup's OK starts another
            // initialization; otherwise the boot screen hides and stored content decides between
            // the episode list and the code choice view.
            if (sender.NeedInternet)
            {
                var view = ShowView<UIPopupView>();
                view.Message = "OEPS!\n\nEr ging iets fout bij het contacteren van de server.\nControleer je internetverbinding.";
                view.Callback = NoInternetConfirmation;
            }
            else
            {
                _bootScreen.Hide(false);

                if (sender.HasContent)
                {
                    ShowView<UIEpisodesView>();
                }
                else
                {
                    ShowView<UICodeChoiceView>();
                }
            }
        }

        //==========================================================
        // Methods
        //==========================================================
        private void NoInternetConfirmation()
        {
            EpisodeManager.Instance.InitializeDoneEvent += EpisodeManagerInitialized;
            EpisodeManager.Instance.ReInitialize();
        }

        private void SubscribeViews(bool unsubscribe)
        {
            if (unsubscribe)
            {
                for (int i = 0; i < _views.Count; i++)
                {
                    UIView view = _views[i];
                    if (view == null)
                    {
                        continue;
                    }

                    view.AnimationStartedEvent -= AnimationStarted;
                    view.StateChangedEvent -= ViewStateChanged;
                }
            }
            else
            {
                for (int i = 0; i < _views.Count; i++)
                {
                    UIView view = _views[i];
                    if (view == null)
                    {
                        continue;
                    }

                    view.AnimationStartedEvent += AnimationStarted;
                    view.StateChangedEvent += ViewStateChanged;
                }
            }
        }

        private void ViewStateChanged(UIView sender, UIView.StateChangedArgs eventArgs)
        {
            // CurrentViews gains a view when it reaches Visible and loses one entry at Hidden, and
            // the transition states leave it unchanged.
            if (eventArgs.NewState == UIView.States.Visible)
            {
                CurrentViews.Add(sender);
            }
            else if (eventArgs.NewState == UIView.States.Hidden)
            {
                CurrentViews.Remove(sender);
            }
        }

        private void AnimationEnded(UIView sender, UIView.AnimationEndedArgs eventArgs)
        {
            sender.AnimationEndedEvent -= AnimationEnded;
            NumberOfAnimations--;
        }

        private void AnimationStarted(UIView sender, UIView.AnimationStartedArgs eventArgs)
        {
            // Each start subscribes to that view's end event, and AnimationEnded unsubscribes, so
            // the count rises and falls once per animation and input returns at zero.
            sender.AnimationEndedEvent += AnimationEnded;
            NumberOfAnimations++;
        }

        public T ShowView<T>() where T: UIView
        {
            // Returns the first registered view of type T, or null if there is none, and
            // Show(false) requests the animated transition.
            T view = _views.FirstOrDefault(v => v is T) as T;
            if (view != null)
            {
                view.Show(false);
            }
            return view;
        }

        public T HideView<T>() where T : UIView
        {
            // Works like ShowView: a missing view yields null and nothing is hidden.
            T view = _views.FirstOrDefault(v => v is T) as T;
            if (view != null)
            {
                view.Hide(false);
            }
            return view;
        }
    }

}
