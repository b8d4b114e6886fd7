// Stand-in for the Unity engine's WebCamTexture (the device camera): while playing it shows the
// last frame the host handed it (Host.CameraFrame); before any frame it is 16x16 and black.
namespace UnityEngine
{
    public class WebCamTexture : Object
    {
        internal static Color32[] Pixels = new Color32[16 * 16];
        internal static int Width = 16, Height = 16;
        private bool _playing;

        public bool isPlaying => _playing;

        public int width => Width;

        public int height => Height;

        public void Play() => _playing = true;

        public void Stop() => _playing = false;

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();
    }
}
