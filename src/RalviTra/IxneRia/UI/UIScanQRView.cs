/*
 * Camera QR scanner whose webcam plays while the view is shown. On each frame that is not waiting
 * on a check, it converts the frame to RGBA bytes and asks ZXing to decode it. Decoded text goes
 * to EpisodeManager.ActivateKey behind a loading screen, and the reply shows either the
 * correct-code view or the wrong-code view.
 */
using ZXing;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIScanQRView : UIView
    {
        //==========================================================
        // Fields
        //==========================================================
        private WebCamTexture _camera;
        private readonly BarcodeReaderGeneric _reader = new BarcodeReaderGeneric();
        private bool _checking;

        //==========================================================
        // Constructors
        //==========================================================
        public UIScanQRView()
        {
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public override void Awake()
        {
            base.Awake();
            _camera = new WebCamTexture();
        }

        /// <summary>
        /// Decodes the camera's current frame. No frame is decoded while a scanned code is checked.
        /// </summary>
        public void Update()
        {
            if (_checking || !_camera.isPlaying)
            {
                return;
            }

            var pixels = _camera.GetPixels32();
            // Four bytes per pixel in r, g, b, a order match the RGBA32 format given to
            // RGBLuminanceSource; for example, a 640×480 frame yields 1,228,800 bytes.
            var bytes = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                bytes[i * 4] = pixels[i].r;
                bytes[i * 4 + 1] = pixels[i].g;
                bytes[i * 4 + 2] = pixels[i].b;
                bytes[i * 4 + 3] = pixels[i].a;
            }
            var result = _reader.Decode(new RGBLuminanceSource(bytes, _camera.width, _camera.height, RGBLuminanceSource.BitmapFormat.RGBA32));
            // Decode returns null when no code is found, and scanning simply tries again on the
            // next frame.
            if (result != null)
            {
                QRScanned(result.Text);
            }
        }

        //==========================================================
        // Methods
        //==========================================================
        private void QRScanned(string text)
        {
            // Empty text is ignored and scanning keeps running.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            UIManager.Instance.HideView<UIWrongCodeView>();
            UIManager.Instance.ShowView<UILoadingScreen>();

            // _checking pauses decoding so one code is not submitted again every frame while the
            // reply is pending, and CodeCheck clears it.
            _checking = true;
            EpisodeManager.Instance.ActivateKey(text, CodeCheck);
        }

        public override void Show(bool immediate = false)
        {
            // Only an animated show or hide also dismisses a visible wrong-code message; the
            // immediate Hide from UIView.Start skips it.
            if (!immediate)
            {
                UIManager.Instance.HideView<UIWrongCodeView>();
            }
            base.Show(immediate);
            _camera.Play();
        }

        public override void Hide(bool immediate = false)
        {
            if (!immediate)
            {
                UIManager.Instance.HideView<UIWrongCodeView>();
            }
            base.Hide(immediate);
            // The camera stops on hide, so the isPlaying check in Update halts decoding.
            _camera.Stop();
        }

        public void BackPressed()
        {
            UIManager.Instance.ShowView<UICodeChoiceView>();
            Hide();
        }

        private void CodeCheck(bool success)
        {
            _checking = false;
            UIManager.Instance.HideView<UILoadingScreen>();

            if (success)
            {
                var correctView = UIManager.Instance.ShowView<UICorrectCodeView>();
                correctView.ViewToHide = this;
            }
            else
            {
                UIManager.Instance.ShowView<UIWrongCodeView>();
            }
        }
        
    }
}
