/*
 * Tile for one episode, chosen by the serialized id, whose controls reflect that episode's state
 * each time the tile is enabled. Download starts the episode's download and listens for
 * DownloadDoneEvent. The handler unsubscribes, refreshes the tile and shows a popup on failure.
 * Info and Open pass the episode on to other views.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
  public class UIEpisode : MonoBehaviour
  {
    [SerializeField]
    private GameObject _downloadButton;

    [SerializeField]
    private Button _openButton;

    [SerializeField]
    private GameObject _locked;

    [SerializeField]
    private GameObject _downloading;

    [SerializeField]
    private string _episodeId;


    protected string EpisodeId
    {
      get
      {
        return _episodeId;
      }
    }

    public void OnDestroy()
    {
      var episode = EpisodeManager.Instance.GetEpisode(_episodeId);
      episode.DownloadDoneEvent -= EpisodeDownloadDone;
    }

    public void Awake()
    {

    }

    public void OnEnable()
    {
      var episode = EpisodeManager.Instance.GetEpisode(_episodeId);
      // The download, progress and open controls appear only for released episodes, while the
      // locked marker ignores Released.
      _downloadButton.SetActive(episode.State == Episode.EpisodeState.DownloadNeeded && episode.Released);
      _downloading.SetActive(episode.State == Episode.EpisodeState.Downloading && episode.Released);
      _openButton.interactable = episode.State == Episode.EpisodeState.Available && episode.Released;
      if(_locked != null)
      {
        _locked.SetActive(episode.State == Episode.EpisodeState.Locked);
      }

      // Deactivating the tile for an unavailable episode also runs OnDisable, which removes the
      // handler.
      gameObject.SetActive(episode.State != Episode.EpisodeState.Unavailable);

      if(episode.State == Episode.EpisodeState.Downloading)
      {
        // Removing first stops the handler from being added twice, since DownloadPressed and the
        // handler both call OnEnable again.
        episode.DownloadDoneEvent -= EpisodeDownloadDone;
        episode.DownloadDoneEvent += EpisodeDownloadDone;
      }
    }

    public void OnDisable()
    {
      var episode = EpisodeManager.Instance.GetEpisode(_episodeId);
      episode.DownloadDoneEvent -= EpisodeDownloadDone;
    }

    public void InfoPressed()
    {
      var view = UIManager.Instance.ShowView<UIEpisodeInfoView>();
      view.ShowEpisode(EpisodeManager.Instance.GetEpisode(_episodeId));
      UIManager.Instance.HideView<UIEpisodesView>();
    }

    public void DownloadPressed()
    {
      var episode = EpisodeManager.Instance.GetEpisode(_episodeId);
      episode.DownloadDoneEvent += EpisodeDownloadDone;
      episode.Download();
      // Refreshes the controls. If the episode is now Downloading, OnEnable's remove-then-add
      // still leaves one subscription.
      OnEnable();
    }

    private void EpisodeDownloadDone(Episode sender, Episode.DownloadDoneArgs eventArgs)
    {
      sender.DownloadDoneEvent -= EpisodeDownloadDone;
      OnEnable();
      if(!eventArgs.Success)
      {
        var view = UIManager.Instance.ShowView<UIPopupView>();
        view.Message = "OEPS!\n\nEr ging iets fout bij het downloaden.\nControleer je internetverbinding en probeer later opnieuw.";
      }
    }

    public virtual void OpenPressed()
    {
      var episode = EpisodeManager.Instance.GetEpisode(_episodeId);
      var view = UIManager.Instance.ShowView<UITransitionView>();
      view.Episode = episode;
    }
  }
}
