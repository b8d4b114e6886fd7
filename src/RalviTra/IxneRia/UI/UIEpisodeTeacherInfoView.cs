/*
 * Scrollable info page whose slider mirrors the scroll view's vertical position, with a back
 * action that returns to the episode list and an action that opens a web page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIEpisodeTeacherInfoView : UIView
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private ScrollRect _scrollview;
        [SerializeField]
        private Slider _scrollbar;

        //==========================================================
        // Constructors
        //==========================================================
        public UIEpisodeTeacherInfoView()
        {
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public override void Awake()
        {
            base.Awake();
        }

        public void OnEnable()
        {
            // Each time the view is enabled it scrolls back to the top, because 1 is the top for a
            // vertical normalized position.
            _scrollview.verticalNormalizedPosition = 1;
        }

        public void Update()
        {
            // The value is copied every frame so the slider follows dragging and inertia of the
            // scroll view.
            _scrollbar.value = _scrollview.verticalNormalizedPosition;
        }

        //==========================================================
        // Methods
        //==========================================================
        public void BackPressed()
        {
            // The episode list is shown before this view hides, so both transitions run together.
            UIManager.Instance.ShowView<UIEpisodesView>();
            Hide();
        }

        public void WebsiteClicked()
        {
            Application.OpenURL("https://app-portal.example/handleidingen");
        }
    }
}
