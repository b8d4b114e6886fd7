// Stand-in for the Unity engine's audio: silent AudioClips with a length, and AudioSource play
// state that follows the clip's length in unscaled game time, and playOnAwake. Nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [NonSerialized] internal float lengthValue;

        public float length => lengthValue;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, lengthValue = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        [NonSerialized] private bool _playing, _paused;
        [NonSerialized] private float _oneShot;
        [NonSerialized] private double _scheduledEnd = double.MaxValue;

        public float volume = 1f;
        public bool mute;
        public bool playOnAwake;

        public float time { get; set; }

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                Stop();
            }
        }

        public bool isPlaying => (_playing && !_paused) || _oneShot > 0;

        public void Play()
        {
            // Unity logs a warning when Play is called on a disabled or inactive source; here the
            // call just returns.
            if (!gameObject.activeInHierarchy || !enabled) return;
            _playing = _clip != null;
            _paused = false;
        }

        public void Pause() => _paused = true;

        public void UnPause() => _paused = false;

        public void Stop()
        {
            _playing = _paused = false;
            time = 0;
            _scheduledEnd = double.MaxValue;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && gameObject.activeInHierarchy) _oneShot = Math.Max(_oneShot, clip.length);
        }

        public void SetScheduledEndTime(double time) => _scheduledEnd = time;

        internal override void EngineEnable()
        {
            if (playOnAwake) Play();
        }

        internal override void EngineDisable()
        {
            Stop();
            _oneShot = 0;
        }

        internal override void Tick()
        {
            _oneShot -= Time.FrameLength;
            if (!_playing || _paused) return;
            time += Time.FrameLength;
            // There is no loop setting as on Unity's AudioSource, so every clip stops once time
            // reaches its length.
            if (time >= _clip.length - 1e-5f || AudioSettings.dspTime >= _scheduledEnd - 1e-5) Stop();
        }
    }
}
