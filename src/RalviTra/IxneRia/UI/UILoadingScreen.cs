using UnityEngine;
using UnityEngine.EventSystems;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// Shown by UIEnterCodeView and UIScanQRView while a key is checked. It adds nothing to UIView.
    /// </summary>
    public class UILoadingScreen : UIView
    {
        //==========================================================
        // Constructors
        //==========================================================
        public UILoadingScreen()
        {
        }
    }
}
