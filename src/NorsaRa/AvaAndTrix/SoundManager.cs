using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix {
    /// <summary>
    /// Provides access to sound functionality, like ambient level suppression and ambient noise.
    /// </summary>
public class SoundManager : MonoBehaviour {

    /// <summary>
    /// A dictionary of name-resource pairs
    /// </summary>
    [SerializeField] private List<string> _names;
    /// <summary>
    /// _clips[i] is the clip for _names[i]; the two lists must be kept in step.
    /// </summary>
    [SerializeField] private List<AudioClip> _clips;

    /// <summary>
    /// The audio source used by the sound manager
    /// </summary>
    [SerializeField] private AudioSource _source;

    /// <summary>
    /// Also controls whether a scene load stops and restarts the ambient source.
    /// </summary>
    [SerializeField] private bool _playAmbientOnAwake = true;
    /// <summary>
    /// Base ambient volume; suppression goals are fractions of it.
    /// </summary>
    [SerializeField] private float _ambientLevel = 1.0f;

    /// <summary>
    /// Seconds to fade down after a suppression starts and back up after it ends.
    /// </summary>
    [SerializeField] private float _suppressionTransitionDuration = 0.2f;

    [SerializeField] private AudioSource _ambientSource;

    /// <summary>
    /// Static helpers such as SuppressAmbient go through this and need it set.
    /// </summary>
    public static SoundManager _instance;

    /// <summary>
    /// Suppression window written by SuppressAmbient and read every frame by Update.
    /// </summary>
    private float _suppressionStartTime;
    private float _suppressionEndTime;
    private float _suppressionGoal;
	private void Awake ()
	{
	    if (_instance != null)
	    {
	        // A later instance removes this component, so only the first remains as _instance.
	        DestroyImmediate(this);

	        return;
	    }

	    _instance = this;
    }

    private void Start()
    {
        // Removed again in OnDestroy so a destroyed manager gets no more callbacks.
        SceneManager.sceneLoaded += SceneLoaded;

        // SceneInfo.Instance is set in its Awake, which runs before any Start in the scene.
        _ambientSource.clip = SceneInfo.Instance.AmbientClip;
        _ambientSource.volume = _ambientLevel;
        if (_playAmbientOnAwake)
        {
            _ambientSource.Play();
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    /// <summary>
    /// sceneLoaded fires after the new scene's Awake calls, so SceneInfo.Instance already points at
    /// the new scene's object.
    /// </summary>
    private void SceneLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
    {
        if (_playAmbientOnAwake)
        {
            _ambientSource.Stop();
        }

        _ambientSource.clip = SceneInfo.Instance.AmbientClip;
        // Volume returns to the base level here; a suppression window still open keeps being
        // applied by Update.
        _ambientSource.volume = _ambientLevel;

        if (_playAmbientOnAwake)
        {
            _ambientSource.Play();
        }
    }

    /// <summary>
    /// Fade down, hold, fade up, then hold the base level. Example: level 1, goal 0.3, start 10
    /// s, duration 1, transition 0.2: volume is 0.65 at 10.1 s, 0.3 from 10.2 to 11 s, 0.65 at 11.1
    /// s, and 1 from 11.2 s.
    /// </summary>
    private void Update()
    {
        if (Time.time < _suppressionEndTime)
        {
            if (Time.time < _suppressionStartTime + _suppressionTransitionDuration)
            {
                // Mathf.Lerp clamps t to 0..1.
                var lerp = (Time.time - _suppressionStartTime) / _suppressionTransitionDuration;

                _ambientSource.volume = Mathf.Lerp(_ambientLevel, _suppressionGoal, lerp);
            }
            else
            {
                _ambientSource.volume = _suppressionGoal;
            }
        }
        else if (Time.time < _suppressionEndTime + _suppressionTransitionDuration)
        {
            var lerp = (Time.time - _suppressionEndTime) / _suppressionTransitionDuration;

            _ambientSource.volume = Mathf.Lerp(_suppressionGoal, _ambientLevel, lerp);
        }
        else
        {
            _ambientSource.volume = _ambientLevel;
        }
    }
    
    /// <summary>
    /// amount scales the base level, so 0.5 halves it. A new call restarts the window from now.
    /// Needs a SoundManager to have run Awake.
    /// </summary>
    public static void SuppressAmbient(float duration, float amount)
    {
        _instance._suppressionStartTime = Time.time;
        _instance._suppressionEndTime = Time.time + duration;

        // The goal is fixed at call time from the current _ambientLevel.
        _instance._suppressionGoal = _instance._ambientLevel * amount;
    }

    /// <summary>
    /// Plays a piece of audio
    /// </summary>
    public void PlaySound(string sound) {
        // Unknown names are ignored without a log.
        if (_names.Contains(sound))
        {
            // One shared source, so a new sound cuts off the one playing.
            _source.clip = GetClip(sound);
            _source.Play();
        }
	}

    /// <summary>
    /// Gets the audioclip associated with the name.
    /// Returns null if the name was not found.
    /// </summary>
    public AudioClip GetClip(string name)
    {
        // Duplicate names resolve to the first clip.
        if (!_names.Contains(name))
        {
            return null;
        }

        return _clips[_names.IndexOf(name)];
    }
}
}
