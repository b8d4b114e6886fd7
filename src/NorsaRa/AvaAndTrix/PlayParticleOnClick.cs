/*
 * Plays the assigned particle system on click; stopping it first restarts an effect that is
 * already playing.
 */
using UnityEngine;

namespace NorsaRa.AvaAndTrix {
    public class PlayParticleOnClick : MonoBehaviour {

        [SerializeField]
        private ParticleSystem _particle;

        public void OnMouseDown() {
            PlayParticle();
        }

        public void PlayParticle() {
            if(_particle == null) {
                return;
            }
            _particle.Stop();
            _particle.Play();
        }
    }
}
