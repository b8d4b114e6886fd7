/*
 * Plays one of two Animator states to match a boolean, which Toggle flips or SetValue forces. When
 * AutoToggle is on, Update counts seconds while the state differs from AutoToggleTarget, then
 * toggles once AutoToggleTime is reached, which ends the countdown.
 */
using UnityEngine;

namespace ZenroVio
{
    public class AnimationToggle : MonoBehaviour
    {
        #region Properties

        [SerializeField] private Animator ToggledAnimator;
        [Header("Settings")]
        [SerializeField] private string ToggleOn = "SlideIn";
        [SerializeField] private string ToggleOff = "SlideOut";
        [SerializeField] private bool StartValue;

        [Header("Auto timer")]
        [SerializeField] private bool AutoToggle = false;
        [SerializeField] private float AutoToggleTime = 3;
        [SerializeField] private bool AutoToggleTarget;

        private bool toggled;
        private float timer;

        #endregion

        #region UnityCalls

        /// <summary>
        /// Only records the starting state; no animation plays until Toggle or SetValue is called.
        /// </summary>
        void Start()
        {
            toggled = StartValue;
        }

        void Update()
        {
            if(AutoToggle && toggled != AutoToggleTarget)
            {
                timer += Time.deltaTime;
                if (timer >= AutoToggleTime)
                    Toggle();
            }
        }

        #endregion

        #region Toggle

        public void Toggle()
        {
            toggled = !toggled;
            ToggledAnimator.Play(toggled ? ToggleOn : ToggleOff);
            // Clearing the timer means a later auto countdown starts again from zero.
            timer = 0;
        }

        public void SetValue(bool val)
        {
            toggled = val;
            ToggledAnimator.Play(toggled ? ToggleOn : ToggleOff);
            timer = 0;
        }

        #endregion
    }
}
