using UnityEngine;
using UnityEngine.EventSystems;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// Shown by UIScanQRView while a scanned key is checked. It adds nothing to UIView.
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
