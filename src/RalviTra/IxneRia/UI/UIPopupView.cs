using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// A message popup with an optional Callback that runs after OK is pressed.
    /// </summary>
    public class UIPopupView : UIView
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private Text _message;

        //==========================================================
        // Properties
        //==========================================================
        public string Message
        {
            set
            {
                _message.text = value;
            }
        }

        public Action Callback
        {
            get; set;
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public override void Awake()
        {
            base.Awake();
        }
        
        //==========================================================
        // Methods
        //==========================================================
        public void OkClicked()
        {
            Hide();

            // When there is no callback, OK only closes the popup.
            if (Callback == null)
            {
                return;
            }

            // The callback is cleared before it runs, so a second OK press does not repeat it, for
            // example by retrying the connection twice, and a callback that shows this popup again
            // keeps the new one it sets.
            var callback = Callback;
            Callback = null;
            callback();
        }
    }
}
