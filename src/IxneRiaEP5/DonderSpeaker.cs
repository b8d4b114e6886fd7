/*
 * Plays speech-bubble lines for the Donder character: the text slides in, an optional voice clip
 * plays, then the bubble slides out and DonderCompleteEvent fires. A click picks the line by
 * priority: the orb line while an orb is primed, the shush line while SetShh or ScriptPlayer
 * reports busy, and otherwise the line last given to SetDonderScriptLine. SpeakDonderScriptLine
 * plays a given line at once instead. Both paths share the playing flag and playingRoutine, so a
 * click or Stop can end either one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZenroVio;

namespace IxneRiaEP5
{

    public class DonderSpeaker : MonoBehaviour
    {
        [SerializeField] Animator BubbleAnimator;
        [SerializeField] TextMeshProUGUI Textfield;
        [SerializeField] AudioSource VOSource;
        [SerializeField] DonderScript ShhScript;
        [SerializeField] DonderScript OrbScript;
        DonderScript currentLine = null;
        bool Busy = false;
        bool Paused = false;
        bool OrbActive = false;

        public static DonderSpeaker current;
        public System.Action DonderCompleteEvent;
        UnityEngine.Coroutine playingRoutine;
        bool playing = false;

        void Awake()
        {
            current = this;
            // Voice is muted when the PlayerPrefs key "mute" is 1. Pause and MuteToggle read it
            // again.
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
            
        }

        public void SetOrbActive(bool active)
        {
            OrbActive = active;
        }

        public void DonderClick()
        {
            // Clicks toggle: a click during a line ends it through Stop instead of restarting it.
            if (playing)
            {
                Stop();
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
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
            
        }

        public void MuteToggle()
        {
            VOSource.mute = PlayerPrefs.GetInt("mute") == 1;
        }

        public void Stop()
        {
            if (!playing) return;
            if (playingRoutine != null)
                StopCoroutine(playingRoutine);
            BubbleAnimator.Play("SlideOut");
            VOSource.Stop();
            playing = false;
            // The callback is cleared after it fires, so each subscription is called once, whether
            // the line ends early here or at the end of a coroutine.
            if (DonderCompleteEvent != null)
            {
                DonderCompleteEvent();
                DonderCompleteEvent = null;
            }
        }

        IEnumerator PlayLine()
        {
            //set text
            if (OrbActive)
            {
                Textfield.text = OrbScript.Line.Replace("$", System.Environment.NewLine);
            }
            else if (Busy || ScriptPlayer.current.IsBusy())
            {
                Textfield.text = ShhScript.Line.Replace("$", System.Environment.NewLine);
            }
            else
            {
                // Relies on SetDonderScriptLine having set currentLine before the first ordinary
                // click.
                Textfield.text = currentLine.Line.Replace("$", System.Environment.NewLine);
            }
            BubbleAnimator.Play("SlideIn");
            // Waits out the slide-in. The orb, shush and current choice below is made again after
            // this wait, using the flags as they are then.
            yield return new WaitForSeconds(0.2f);

            //prep vo
            if (OrbActive)
            {
                VOSource.clip = OrbScript.VO;
            }
            else if (Busy || ScriptPlayer.current.IsBusy())
            {
                VOSource.clip = ShhScript.VO;
            }
            else
            {
                VOSource.clip = currentLine.VO;
            }
            

            if (VOSource.clip != null)
            {
                VOSource.Play();
                //wait
                float timer = VOSource.clip.length;
                // The countdown advances only while not Paused, so pausing holds both the audio
                // and the timer. A 3 s clip paused for 1 s ends after 4 s of play time.
                while (timer > 0f)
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
                //no VO, just wait for 2 secs
                yield return new WaitForSeconds(2f);
            }

            //hide
            BubbleAnimator.Play("SlideOut");
            yield return new WaitForSeconds(0.2f);
            playing = false;
            if (DonderCompleteEvent != null)
            {
                DonderCompleteEvent();
                DonderCompleteEvent = null;
            }
        }

        #region DONDERSCRIPT

        public void SetDonderScriptLine(DonderScript line)
        {
            currentLine = line;
        }

        public void SpeakDonderScriptLine(DonderScript line)
        {
            // Cuts off any playing voice. InstantPlayLine also stops the routine that a click or
            // an earlier line started, and Stop ends this one.
            VOSource.Stop();
            playing = true;
            playingRoutine = StartCoroutine(InstantPlayLine(line));
        }

        IEnumerator InstantPlayLine(DonderScript line)
        {
            // StartCoroutine runs this body up to its first yield before returning, so
            // playingRoutine here still points to the previous routine. It is replaced with this
            // one only after this step.
            if (playingRoutine != null)
                StopCoroutine(playingRoutine);
            //set text
            Textfield.text = line.Line.Replace("$", System.Environment.NewLine);
            BubbleAnimator.Play("SlideIn");
            yield return new WaitForSeconds(0.2f);

            // Unity objects convert to bool, so a missing clip falls to the fixed 2 s wait, which
            // does not check Paused.
            if (line.VO)
            {
                //set and play VO
                VOSource.clip = line.VO;
                VOSource.Play();

                //wait
                float timer = line.VO.length;
                while (timer > 0f)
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
                //no vo, just wait 2 secs
                yield return new WaitForSeconds(2f);
            }

             //hide
            BubbleAnimator.Play("SlideOut");
            yield return new WaitForSeconds(0.2f);
            playing = false;
            if (DonderCompleteEvent != null)
            {
                DonderCompleteEvent();
                DonderCompleteEvent = null;
            }
        }
        #endregion
    }
}
