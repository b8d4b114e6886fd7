/*
 * Info panel for one episode that can play a preview clip. While the clip plays, the theme music
 * fades down to 0.05 and Update hides the play button. When the clip ends or the panel is
 * disabled, the theme fades back in. Panels without a source only play the Show animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
  public class UIEpisodeInfo : MonoBehaviour
  {
    #region Properties

    public string EpisodeId
    {
      get
      {
        return _episodeId;
      }
    }

    #endregion Properties

    #region Components

    [SerializeField]
    private string _episodeId;

    [SerializeField]
    private AudioSource _source;

    [SerializeField]
    private Slider _progressSlider;

    [SerializeField]
    private GameObject _playButton;

    [SerializeField]
    private ThemeMusic _themeMusic;

    #endregion Components

    #region Privates

    private Animator _animator;

    /// <summary>
    /// Set when playback starts so Update can notice the moment the source stops by itself.
    /// </summary>
    private bool _isSourcePlaying = false;

    #endregion Privates

    public void Awake()
    {
      _animator = GetComponent<Animator>();
    }

    public void OnEnable()
    {
      _animator.Play("Show");

      if(_source == null)
      {
        return;
      }
      _themeMusic.FadeOut(0.05f);
      _source.Play();
      _isSourcePlaying = true;
    }

    public void OnDisable()
    {
      if(_source == null)
      {
        return;
      }
      _themeMusic.FadeIn();
      _isSourcePlaying = false;
      _source.Stop();
    }

    public void PlayClicked()
    {
      if(_source == null)
      {
        return;
      }
      _themeMusic.FadeOut(0.05f);
      _source.Play();
      _isSourcePlaying = true;
    }

    public void Update()
    {
      if(!_isSourcePlaying)
      {
        return;
      }

      // Polls the source every frame. Once it stops, the flag drops and Update does nothing until
      // PlayClicked sets it again.
      _isSourcePlaying = _source.isPlaying;
      _playButton.SetActive(!_isSourcePlaying);

      if(_isSourcePlaying)
      {
        return;
      }
      _themeMusic.FadeIn();
    }
  }
}
