/*
 * Implements an on-screen keypad for typing an address. Input appends one key character to a
 * buffer, shows it, and plays a sound chosen by that key's position in keys. Enter compares the
 * buffer with RequiredIP. On a match it notifies the scene, stops the cursor blink and swaps the
 * sad and happy objects. On a mismatch it clears the buffer and runs a coroutine that chains three
 * sounds before reporting the failure. Reset starts the blink coroutine whose handle Enter later
 * stops.
 */
namespace IxneRiaEP5 {

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.Events;

    public class IPAdress : MonoBehaviour
    {
        [SerializeField] private TextMeshPro IPField;
        [SerializeField] private string RequiredIP;
        [SerializeField] private Scene5Manager scene;
        [SerializeField] private GameObject BadIPObj;
        [SerializeField] private float BlinkyTime = 1;
        [SerializeField] private List<AudioClipGroup> Nrs = new();
        [SerializeField] private AudioSource Audio;
        [SerializeField] private AudioClipGroup Go;
        [SerializeField] private AudioClip Error;
        [SerializeField] private AudioClipGroup Oei;
        [SerializeField] private GameObject NonkelSad;
        [SerializeField] private GameObject NonkelHappy;

        /// <summary>
        /// The index of a character here selects its sound group in Nrs, so "7" uses Nrs[7] and "."
        /// uses Nrs[10]; Nrs is ordered the same way.
        /// </summary>
        private List<string> keys = new() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "." };

        private string input = string.Empty;
        private bool blinky = true;
        private Coroutine blinkyIterator;

        public void Input(string c)
        {
            // Input is capped at 30 characters. Further key presses are ignored, with no sound.
            if (input.Length >= 30)
                return;
            input += c;
            IPField.text = input;
            // Setting blinky false means the next blink tick flips it to true and redraws with the
            // cursor shown.
            blinky = false;
            Audio.PlayOneShot(Nrs[keys.IndexOf(c)].Random());
        }

        public void Enter()
        {
            Audio.PlayOneShot(Go.Random());
            if (input == RequiredIP)
            {
                scene.IPAddressCorrect();
                StopCoroutine(blinkyIterator);
                NonkelSad.SetActive(false);
                NonkelHappy.SetActive(true);
                IPField.text = $"https://www.safebox.example";
            }
            else
            {
                BadIPObj.SetActive(true);
                IPField.text = string.Empty;
                input = string.Empty;
                blinky = false;
                // The sequence first waits for the Go clip started above to finish, so the sounds
                // do not overlap.
                StartCoroutine(ErrorAudioSequence());
            }
        }

        private IEnumerator ErrorAudioSequence()
        {
            // This polls every frame while anything is playing on this AudioSource, including key
            // clicks typed during the wait.
            while (Audio.isPlaying)
                yield return null;
            Audio.PlayOneShot(Error);
            while (Audio.isPlaying)
                yield return null;
            Audio.PlayOneShot(Oei.Random());
            while (Audio.isPlaying)
                yield return null;
            // Only the first failed attempt reports IPAddressIncorrect to the scene. Later
            // failures still play the sounds but send nothing.
            if (!errorConsumed)
                scene.IPAddressIncorrect();
            errorConsumed = true;
        }

        private bool errorConsumed = false;

        public void Reset()
        {
            input = string.Empty;
            IPField.text = string.Empty;
            // Each call starts another blink coroutine, and only the most recent handle is kept
            // for Enter to stop.
            blinkyIterator = StartCoroutine(blinkyDisplay());
        }

        private IEnumerator blinkyDisplay()
        {
            while (true)
            {
                yield return new WaitForSeconds(BlinkyTime);
                blinky = !blinky;
                // The text toggles between input with and without a trailing "|" every BlinkyTime
                // seconds, so the default of 1 gives a two-second cycle.
                IPField.text = input + (blinky ? "|" : string.Empty);
            }
        }

    }

    [Serializable]
    public class AudioClipGroup
    {
        public List<AudioClip> Clips;

        public AudioClip Random()
        {
            // The int overload of Range excludes its upper bound, so the index falls in
            // 0..Count-1.
            return Clips[UnityEngine.Random.Range(0, Clips.Count)];
        }
    }
}
