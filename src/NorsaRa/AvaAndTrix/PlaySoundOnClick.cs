using UnityEngine;
using System.Collections.Generic;

namespace NorsaRa.AvaAndTrix {
    /// <summary>
    /// Class attached to an object to cause a sound to play whenever the 
    /// object is called from OnMouseDown()
    /// </summary>
    public class PlaySoundOnClick : MonoBehaviour {

        [SerializeField]
        private List<AudioClip> _sounds;

        [SerializeField]
        private AudioSource _audioSource;

        private int _soundCounter;

        public virtual void OnMouseDown() {
            PlayNextSound();
        }

        public void PlayNextSound() {

            if(_audioSource == null) {
                return;
            }

            // The counter advances before playing, so the first click plays index 1. With 3 clips
            // the order is 1, 2, 0, 1. An empty list throws.
            _soundCounter++;
            if(_soundCounter >= _sounds.Count) {
                _soundCounter = 0;
            }

            // A null slot plays nothing but still uses up a turn.
            if(_sounds[_soundCounter] != null) {
                _audioSource.Stop();
                _audioSource.PlayOneShot(_sounds[_soundCounter]);
            }
        }
    }
}
