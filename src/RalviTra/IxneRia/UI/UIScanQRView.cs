using ZXing;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// The scan screen for access codes. QRScanned takes the decoded text, has it checked and then
    /// shows the correct or wrong code view.
    /// </summary>
    public class UIScanQRView : UIView
    {
        //==========================================================
        // Constructors
        //==========================================================
        public UIScanQRView()
        {
        }

        //==========================================================
        // Methods
        //==========================================================
        private void QRScanned(string text)
        {
            // Null or empty scan results are ignored.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Any earlier wrong-code message is removed, and the loading screen stays up until
            // CodeCheck runs.
            UIManager.Instance.HideView<UIWrongCodeView>();
            UIManager.Instance.ShowView<UILoadingScreen>();

            EpisodeManager.Instance.ActivateKey(text, CodeCheck);
        }

        public override void Show(bool immediate = false)
        {
            // Immediate calls, such as the hide from UIView.Start at startup, leave other views
            // alone.
            if (!immediate)
            {
                UIManager.Instance.HideView<UIWrongCodeView>();
            }
            base.Show(immediate);
        }

        public override void Hide(bool immediate = false)
        {
            if (!immediate)
            {
                UIManager.Instance.HideView<UIWrongCodeView>();
            }
            base.Hide(immediate);
        }

        public void BackPressed()
        {
            UIManager.Instance.ShowView<UICodeChoiceView>();
            Hide();
        }

        private void CodeCheck(bool success)
        {
            UIManager.Instance.HideView<UILoadingScreen>();

            if (success)
            {
                var correctView = UIManager.Instance.ShowView<UICorrectCodeView>();
                // The correct-code view is given this scan view to close.
                correctView.ViewToHide = this;
            }
            else
            {
                UIManager.Instance.ShowView<UIWrongCodeView>();
            }
        }
        
    }
}
