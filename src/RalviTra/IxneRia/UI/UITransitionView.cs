using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    /// <summary>
    /// Plays the transition animation and then starts Episode.
    /// </summary>
    public class UITransitionView : UIView
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private ThemeMusic _themeMusic;

        //==========================================================
        // Properties
        //==========================================================
        public Episode Episode
        {
            get; set;
        }

        //==========================================================
        // MonoBehaviour Methods
        //==========================================================
        public override void Awake()
        {
            base.Awake();
        }
        
        //==========================================================
        // Methods
        //==========================================================
        public override void Show(bool immediate = false)
        {
            base.Show(immediate);
            _themeMusic.FadeOut(0);
        }

        /// <summary>
        /// UIView runs this coroutine after Hide animations too, but a Hide ends by deactivating
        /// the view, which stops it before StartEpisode. With an immediate Show or no Animator it
        /// never runs, so the episode does not start.
        /// </summary>
        protected override IEnumerator WaitForAnimation()
        {
            yield return StartCoroutine(base.WaitForAnimation());
            EpisodeManager.Instance.StartEpisode(Episode);
        }
    }
}
