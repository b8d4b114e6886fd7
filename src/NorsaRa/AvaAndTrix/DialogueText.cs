using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// The speech bubble GUIFunctions shows for a dialogue line: the text on the speaker's
    /// background, removed once the line's time is up.
    /// </summary>
    public class DialogueText : MonoBehaviour
    {
        [SerializeField] private Text _text;
        [SerializeField] private Image _background;

        /// <summary>
        /// Lines wrap at the last space before characterCutoff characters; a longer word stays
        /// whole.
        /// </summary>
        public void Init(string text, float duration, Sprite background, int characterCutoff)
        {
            _background.sprite = background;
            _text.text = Wrap(text, characterCutoff);
            Destroy(gameObject, duration);
        }

        private static string Wrap(string text, int characterCutoff)
        {
            var result = new StringBuilder();
            foreach (var paragraph in text.Split('\n'))
            {
                var line = new StringBuilder();
                foreach (var word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > characterCutoff)
                    {
                        result.Append(line).Append('\n');
                        line.Clear();
                    }
                    if (line.Length > 0)
                    {
                        line.Append(' ');
                    }
                    line.Append(word);
                }
                result.Append(line).Append('\n');
            }
            return result.ToString(0, result.Length - 1);
        }
    }
}
