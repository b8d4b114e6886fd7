/*
 * Screen where the user chooses between typing a code and scanning a QR code. The back button
 * shows only when EpisodeManager reports content. Going back shows ViewToShow if a caller set it,
 * and otherwise the episode list.
 */
using UnityEngine;

namespace RalviTra.IxneRia.UI
{
  public class UICodeChoiceView : UIView
  {
    #region Properties

    public UIView ViewToShow { get;set;}

    #endregion Properties

    #region Components

    [SerializeField]
    private GameObject _backButton;

    #endregion Components

    public override void Awake()
    {
      base.Awake();
    }

    public override void Show(bool immediate = false)
    {
      _backButton.SetActive(EpisodeManager.Instance.HasContent);
      base.Show(immediate);
    }

    public void BackPressed()
    {
      if(ViewToShow != null)
      {
        ViewToShow.Show();
        // Cleared so the next back press falls back to the episode list unless a caller sets it
        // again.
        ViewToShow = null;
      }
      else
      {
        UIManager.Instance.ShowView<UIEpisodesView>();
      }
      Hide();
    }

    public void SoundPressed()
    {

    }

    public void CodePressed()
    {
      UIManager.Instance.ShowView<UIEnterCodeView>();
    }

    public void QRPressed()
    {
      UIManager.Instance.ShowView<UIScanQRView>();
    }
  }
}
