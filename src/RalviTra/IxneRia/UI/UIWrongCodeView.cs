/*
 * Wrong-code message that hides itself with its animated Hide about two seconds after it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIWrongCodeView : UIView
    {
        //==========================================================
        // Fields
        //==========================================================
        private float _timer;

        //==========================================================
        // Constructors
        //==========================================================
        public UIWrongCodeView()
        {
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public void OnEnable()
        {
            _timer = 2;
        }

        public void OnDisable()
        {
            // -1 marks the countdown as inactive, and Update does nothing while the timer is
            // negative.
            _timer = -1;
        }

        //==========================================================
        // Methods
        //==========================================================
        public override void Show(bool immediate = false)
        {
            base.Show(immediate);
            // The timer is reset after base.Show, so a repeated Show, which base ignores while
            // visible, still restarts the two seconds.
            _timer = 2;
        }

        public void Update()
        {
            if (_timer < 0)
            {
                return;
            }

            _timer -= Time.deltaTime;
            if (_timer > 0)
            {
                return;
            }

            // Setting -1 before Hide stops further Hide calls on later frames while the hide
            // animation runs.
            _timer = -1;
            Hide();
        }
    }
}
