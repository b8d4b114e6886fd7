/*
 * Plays a DialogueScript by starting its VO clip, spawning subtitle bubbles in step with the line
 * timestamps and invoking a completion event when the clip ends. The single instance is reached
 * through current, and starting a new dialogue stops the one that is running. Bubbles rotate
 * through two slots, primary and secondary, and the older ones slide out. Pause and mute are
 * passed on to the DonderSpeaker reference, and mute persists in the mute PlayerPrefs key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroVio
{
    public class ScriptPlayer : MonoBehaviour
    {
        [SerializeField] private AudioSource VOSource;
        [SerializeField] private GameObject DialogueBubblePrefab;
        [SerializeField] private Transform DialogueParent;
        [SerializeField] private GameObject SkipDialogueBtn;

        [SerializeField] private DonderSpeaker Donder;

        [Header("Mute UI")]
        [SerializeField] private Image ToggleImage;
        [SerializeField] private Sprite MuteSprite;
        [SerializeField] private Sprite UnmuteSprite;

        public static ScriptPlayer current;

        /// <summary>
        /// Kept as the IEnumerator so StopCoroutine can halt exactly this script run.
        /// </summary>
        private IEnumerator currentPlayingScript;

        private bool Paused;

        private DialogueContainer primary;
        private DialogueContainer secondary;

        private UnityEvent CompleteEvent;

        private void Awake()
        {
            current = this;
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
            // The mute key is 1 when muted; the toggle shows MuteSprite while sound is on.
            ToggleImage.sprite = PlayerPrefs.GetInt("mute") == 0 ? MuteSprite : UnmuteSprite;

            SkipDialogueBtn.SetActive(false);
        }

        public void PlayDialogue(DialogueScript script, UnityEvent completeEvent)
        {
            if(currentPlayingScript != null)
            {
                StopCoroutine(currentPlayingScript);
            }
            currentPlayingScript = PlayScript(script, completeEvent);
            StartCoroutine(currentPlayingScript);
        }

        public void StopDialogue()
        {
            if (currentPlayingScript != null)
            {
                StopCoroutine(currentPlayingScript);
            }
            if (primary)
            {
                primary.Destroy();
            }
            if (secondary)
            {
                secondary.Destroy();
            }
            VOSource.Stop();
            Paused = false;
        }

        [ContextMenu("End dialogue")]
        /// <summary>
        /// Stops Dialogue and already invokes the complete event
        /// </summary>
        public void EndDialogue()
        {
            StopDialogue();
            // CompleteEvent is the one stored by the last PlayScript start, so a dialogue must
            // have been started before this is called.
            CompleteEvent.Invoke();
            SkipDialogueBtn.SetActive(false);
        }

        public void PauseScript(bool pause)
        {
            Paused = pause;
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
            Donder.Pause(pause);
        }

        public bool IsBusy()
        {
            // Reflects only whether the VO clip is playing; a paused clip counts as not busy.
            return VOSource.isPlaying;
        }

        private IEnumerator PlayScript(DialogueScript script, UnityEvent completeEvent)
        {
            int curLineNum = 0;
            float timer;
            CompleteEvent = completeEvent;
            SkipDialogueBtn.SetActive(true);

            VOSource.clip = script.VO;
            VOSource.Play();
            while (curLineNum < script.ScriptLines.Count)
            {
                ScriptLine curLine = script.ScriptLines[curLineNum];

                // The first line shows as soon as the clip starts, and each later one waits the
                // gap to the previous timestamp: timestamps 0, 2.5 and 6 give waits of 2.5 and 3.5
                // seconds.
                if(curLineNum != 0)
                {
                    timer = curLine.Timestamp - script.ScriptLines[curLineNum - 1].Timestamp;
                    while(timer > 0)
                    {
                        if (Paused)
                        {
                            VOSource.Pause();
                        }
                        else
                        {
                            // The countdown only runs while not paused, so the bubbles stay
                            // aligned with the paused audio.
                            timer -= Time.deltaTime;
                            VOSource.UnPause();
                        }
                        yield return null;
                    }
                }

                while (Paused)
                {
                    VOSource.Pause();
                    yield return null;
                }
                VOSource.UnPause();

                // Lines with empty text still use up their time gap but show no bubble.
                if (curLine.Line != string.Empty)
                {
                    Debug.Log("Line:'" + curLine.Line + "'");
                    // The older bubble slides out and the current primary moves down to secondary
                    // before a new primary is created.
                    if (secondary != null)
                    {
                        secondary.SlideOut();
                    }
                    if (primary != null)
                    {
                        primary.ToSecondary();
                        secondary = primary;
                    }
                    primary = Instantiate(DialogueBubblePrefab, DialogueParent).GetComponent<DialogueContainer>();
                    primary.Initialize(curLine);
                }
                curLineNum++;
            }

            // Waits out the audio after the last timestamp: a 10 second clip whose last line is at
            // 6 waits 4 more seconds.
            timer = script.VO.length - script.ScriptLines[script.ScriptLines.Count - 1].Timestamp;
            while (timer > 0)
            {
                if (Paused)
                {
                    VOSource.Pause();
                }
                else
                {
                    timer -= Time.deltaTime;
                    VOSource.UnPause();
                }
                yield return null;
            }
            // A script with one shown line leaves no secondary bubble, and one with none no primary.
            if (primary != null)
            {
                primary.SlideOutFromPrimary();
            }
            if (secondary != null)
            {
                secondary.SlideOut();
            }

            SkipDialogueBtn.SetActive(false);

            yield return new WaitForSeconds(1f);

            completeEvent.Invoke();
            yield return null;
        }

        public void MuteToggle()
        {
            // Flips the stored flag between 0 and 1, then updates the icon, the VO source and
            // Donder from it.
            PlayerPrefs.SetInt("mute", (PlayerPrefs.GetInt("mute") == 0) ? 1 : 0);
            ToggleImage.sprite = PlayerPrefs.GetInt("mute") == 0 ? MuteSprite : UnmuteSprite;
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
            Donder.MuteToggle();
        }
    }
}
