namespace IxneRiaEP5 {
    using System;
    using System.Collections;
    using System.Linq;
    using UnityEngine;
    using ZenroVio;

    /// <summary>
    /// Plays one voiced dialogue at a time. Each line shows in the dialogue prompt at the speaker of
    /// the shot up at its timestamp; the callback runs once the voice-over ends.
    /// </summary>
    public class ScriptPlayer : MonoBehaviour
    {
        [SerializeField] private AudioSource VOSource;

        public static ScriptPlayer current;

        private IEnumerator currentPlayingScript;

        private void Awake()
        {
            current = this;
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
        }

        /// <summary>
        /// A new dialogue stops the one playing without running its callback.
        /// </summary>
        public void PlayDialogue(DialogueScript script, Action onComplete)
        {
            if (currentPlayingScript != null)
                StopCoroutine(currentPlayingScript);
            currentPlayingScript = PlayScript(script, onComplete);
            StartCoroutine(currentPlayingScript);
        }

        public bool IsBusy()
        {
            return VOSource.isPlaying;
        }

        private IEnumerator PlayScript(DialogueScript script, Action onComplete)
        {
            VOSource.clip = script.VO;
            VOSource.Play();
            for (int i = 0; i < script.ScriptLines.Count; i++)
            {
                ScriptLine line = script.ScriptLines[i];
                // Each line waits for its timestamp, the first from the start, so it shows at the
                // speaker of the shot that is up then, also when the caller switches shots right
                // after PlayDialogue.
                yield return new WaitForSeconds(line.Timestamp - (i == 0 ? 0f : script.ScriptLines[i - 1].Timestamp));

                if (line.Line != string.Empty)
                {
                    // Null when the shot has no such speaker; the prompt then shows nothing.
                    ScriptActor actor = FindObjectsOfType<ScriptActor>().FirstOrDefault(a => a.Actor == line.Actor);
                    DialoguePrompt.current.ShowText(line.Line, actor);
                }
            }

            while (VOSource.isPlaying)
                yield return null;

            currentPlayingScript = null;
            onComplete();
        }
    }
}
