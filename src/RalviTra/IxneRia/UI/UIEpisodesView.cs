/*
 * Episode list screen that reactivates every registered episode entry each time it is shown, and
 * resets the horizontal scroll to the start only on its first show. Its buttons lead to the code
 * choice view or the teacher info view, or quit the application.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIEpisodesView : UIView
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private List<UIEpisode> _episodes;
        [SerializeField]
        private GameObject _quitButton;
        [SerializeField]
        private ScrollRect _scrollRect;

        //==========================================================
        // Fields
        //==========================================================
        private bool _inited;

        //==========================================================
        // Constructors
        //==========================================================
        public UIEpisodesView()
        {
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public override void Awake()
        {
            base.Awake();
            // The quit button is switched on once at Awake, and nothing in this class hides it
            // again.
            _quitButton.SetActive(true);
        }

        //==========================================================
        // Methods
        //==========================================================
        public override void Show(bool immediate = false)
        {
            for (int i = 0; i < _episodes.Count; i++)
            {
                UIEpisode episode = _episodes[i];
                // Entries are switched on before base.Show so the list is complete when the show
                // transition starts.
                episode.gameObject.SetActive(true);
            }

            base.Show(immediate);

            // _inited keeps later shows at the scroll position the player left, so only the first
            // show jumps to the left end (0).
            if (!_inited)
            {
                _scrollRect.horizontalNormalizedPosition = 0;
                _inited = true;
            }
        }

        public void CodePressed()
        {
            var view = UIManager.Instance.ShowView<UICodeChoiceView>();
            view.ViewToShow = this;

            Hide();
        }

        public void TeacherInfoPressed()
        {
            UIManager.Instance.ShowView<UIEpisodeTeacherInfoView>();
            // HideView finds the first UIEpisodesView that UIManager holds, not necessarily this
            // instance.
            UIManager.Instance.HideView<UIEpisodesView>();
        }

        public void ExitButtonPressed()
        {
            Application.Quit();
        }
    }
}
