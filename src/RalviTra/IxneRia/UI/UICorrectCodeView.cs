/*
 * Success screen that waits two seconds, then shows the episode list and closes itself, the
 * code-choice screen and the view handed in as ViewToHide.
 */
using System.Collections;

using UnityEngine;

namespace RalviTra.IxneRia.UI
{
  public class UICorrectCodeView : UIView
  {
    public UIView ViewToHide { get; set;}

    public override void Show(bool immediate = false)
    {
      base.Show(immediate);
      // Stops a pending wait, so showing the screen twice does not run the follow-up twice.
      StopAllCoroutines();
      StartCoroutine(Continue());
    }

    IEnumerator Continue()
    {
      yield return new WaitForSeconds(2f);

      UIManager.Instance.ShowView<UIEpisodesView>();
      UIManager.Instance.HideView<UICodeChoiceView>();
      Hide();
      if(ViewToHide != null)
      {
        ViewToHide.Hide();
        ViewToHide = null;
      }
    }
  }
}
