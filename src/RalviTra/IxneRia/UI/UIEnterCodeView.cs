/*
 * Code entry screen. OkPressed shows a loading screen and asks EpisodeManager to activate the
 * typed key. KeyCheck receives the result, removes the loading screen, and shows either the
 * wrong-code view or the success view, which is told to hide this screen later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
  public class UIEnterCodeView : UIView
  {
    [SerializeField]
    private InputField _inputText;

    public override void Awake()
    {
      base.Awake();
    }

    public override void Show(bool immediate = false)
    {
      _inputText.text = string.Empty;
      base.Show(immediate);
    }

    public override void Hide(bool immediate = false)
    {
      // An immediate hide leaves the wrong-code view as it is; an animated hide closes it too.
      if(!immediate)
      {
        UIManager.Instance.HideView<UIWrongCodeView>();
      }
      base.Hide(immediate);
    }

    public void BackPressed()
    {
      Hide();
    }

    public void SoundPressed()
    {

    }

    public void OkPressed()
    {
      UIManager.Instance.HideView<UIWrongCodeView>();
      UIManager.Instance.ShowView<UILoadingScreen>();
      EpisodeManager.Instance.ActivateKey(_inputText.text, KeyCheck);
    }

    private void KeyCheck(bool success)
    {
      UIManager.Instance.HideView<UILoadingScreen>();

      if(success)
      {
        var view = UIManager.Instance.ShowView<UICorrectCodeView>();
        view.ViewToHide = this;
      }
      else
      {
        UIManager.Instance.ShowView<UIWrongCodeView>();
      }
    }

    public void InputChanged(string input)
    {

    }
  }
}
