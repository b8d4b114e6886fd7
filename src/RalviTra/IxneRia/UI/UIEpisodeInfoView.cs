/*
 * Info screen holding one UIEpisodeInfo panel per episode. ShowEpisode enables only the panel
 * whose id matches, so that panel's OnEnable starts its preview. Code entry is opened with this
 * screen as ViewToShow, so its back button returns here.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
  public class UIEpisodeInfoView : UIView
  {
    #region Components

    [SerializeField]
    private List<UIEpisodeInfo> _episodes;
    #endregion Components

    #region Methods

    public void ShowEpisode(Episode episode)
    {
      for(int i=0;i<_episodes.Count;++i)
      {
        var ep = _episodes[i];
        ep.gameObject.SetActive(ep.EpisodeId == episode.Id);
      }
    }

    public void BackPressed()
    {
      UIManager.Instance.ShowView<UIEpisodesView>();
      Hide();
    }

    public void CodePressed()
    {
      var view = UIManager.Instance.ShowView<UICodeChoiceView>();
      view.ViewToShow = this;
      Hide();
    }

    #endregion Methods
  }
}
