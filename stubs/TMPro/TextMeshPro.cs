// Stand-in for TextMesh Pro (namespace TMPro): text components that hold the text the scripts set.
// Nothing is rendered.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
