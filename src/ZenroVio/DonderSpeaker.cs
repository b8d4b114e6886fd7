/*
 * Shows a speech bubble with a voice line for the character Donder. A line stored by
 * SetDonderScriptLine plays when DonderClick is called, unless a line is already playing.
 * SpeakDonderScriptLine plays a given line at once. Both coroutines show the text, play the clip
 * or wait two seconds if there is no clip, slide the bubble out, clear the playing flag and fire
 * DonderCompleteEvent. The flags Paused and Busy are shared: Paused freezes playback, and Busy
 * swaps in the "shh" line. Awake publishes the instance in the static current.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class DonderSpeaker : MonoBehaviour
    {
        #region Properties

        [SerializeField] private Animator BubbleAnimator;
        [SerializeField] private TextMeshProUGUI Textfield;
        [SerializeField] private AudioSource VOSource;
        [SerializeField] private DonderScript ShhScript;

        private DonderScript currentLine;

        private bool Busy;
        private bool Paused = false;
        public static DonderSpeaker current;

        public UnityEvent DonderCompleteEvent;

        private Coroutine playingRoutine;
        private bool playing;
        #endregion

        #region Unity calls

        private void Awake()
        {
            current = this;

            // A missing "mute" key reads as 0, so audio starts unmuted.
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
        }
        #endregion

        #region Dialogue speaking

        public void DonderClick()
        {
            // Clicks are ignored while any line is playing; playing is cleared only at the end of
            // a line or by Stop.
            if (playing)
                return;
            if (currentLine == null)
            {
                Debug.LogWarning("Donder clicked without line.");
                return;
            }

            playing = true;
            playingRoutine = StartCoroutine(PlayLine());
        }

        public void SetShh(bool busy)
        {
            Busy = busy;
        }

        public void Pause(bool pause)
        {
            Paused = pause;
            //menu(this is called in both others menu and mute button) 
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
        }

        public void MuteToggle()
        {
            //mute button
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
        }

        public void Stop()
        {
            if(playing)
            {
                if (playingRoutine != null)
                    StopCoroutine(playingRoutine);

                BubbleAnimator.Play("SlideOut");

                VOSource.Stop();

                playing = false;
            }
        }

        private IEnumerator PlayLine()
        {
            // While this speaker or ScriptPlayer is busy, the shh line replaces the stored one.
            Textfield.text = (Busy || ScriptPlayer.current.IsBusy()) ? ShhScript.Line : currentLine.Line;
            BubbleAnimator.Play("SlideIn");

            yield return new WaitForSeconds(0.2f);

            if ((Busy || ScriptPlayer.current.IsBusy()) ? ShhScript.VO : currentLine.VO)
            {
                VOSource.clip = (Busy || ScriptPlayer.current.IsBusy()) ? ShhScript.VO : currentLine.VO;
                VOSource.Play();

                // The countdown only advances while not paused, so pausing extends the wait: a 3 s
                // clip paused for 1 s ends after 4 s of game time.
                float timer = VOSource.clip.length;

                while (timer > 0)
                {
                    if (Paused)
                    {
                        VOSource.Pause();
                    }
                    else
                    {
                        VOSource.UnPause();
                        timer -= Time.deltaTime;
                    }
                    yield return null;
                }
            }
            else
            {
                // A line without a clip stays up for 2 s, making the bubble about 2.4 s in total.
                yield return new WaitForSeconds(2);
            }

            BubbleAnimator.Play("SlideOut");

            yield return new WaitForSeconds(0.2f);

            playing = false;
            // Fires only when a line reaches its end; Stop clears playing without firing it.
            DonderCompleteEvent?.Invoke();
        }

        public void SetDonderScriptLine(DonderScript line)
        {
            currentLine = line;
        }

        /// <summary>
        /// Plays the given line at once and cuts off a clicked or earlier line; Stop ends it. The
        /// completion event fires just as it does for a clicked line.
        /// </summary>
        public void SpeakDonderScriptLine(DonderScript line)
        {
            VOSource.Stop();
            playing = true;
            playingRoutine = StartCoroutine(InstantPlayLine(line));
        }

        private IEnumerator InstantPlayLine(DonderScript line)
        {
            // StartCoroutine runs this body up to its first yield before returning, so
            // playingRoutine still holds the previous line's routine here, and that routine is
            // stopped.
            if (playingRoutine != null)
                StopCoroutine(playingRoutine);

            Textfield.text = line.Line;
            BubbleAnimator.Play("SlideIn");

            yield return new WaitForSeconds(0.2f);

            if (line.VO)
            {
                VOSource.clip = line.VO;
                VOSource.Play();

                float timer = line.VO.length;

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
            }
            else
            {
                yield return new WaitForSeconds(2);
            }

            BubbleAnimator.Play("SlideOut");

            yield return new WaitForSeconds(0.2f);

            playing = false;
            DonderCompleteEvent?.Invoke();
        }

        #endregion
    }
}
