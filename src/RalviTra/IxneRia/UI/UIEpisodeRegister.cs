/*
 * Episode button that sends unregistered players to the registration form before the episode
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIEpisodeRegister : UIEpisode
    {
        //==========================================================
        // Constants Definitions
        //==========================================================
        public const string RegisterSaveKey = "episode_register";

        //==========================================================
        // Constructors
        //==========================================================
        public UIEpisodeRegister()
        {
        }

        //==========================================================
        // Methods
        //==========================================================
        public override void OpenPressed()
        {
            // Only the key's presence matters, and UIRegisterView stores it on a successful
            // submit, so afterwards every press falls through to base.OpenPressed.
            if (!PlayerPrefs.HasKey(RegisterSaveKey))
            {
                var episode = EpisodeManager.Instance.GetEpisode(EpisodeId);
                var view = UIManager.Instance.ShowView<UIRegisterView>();
                // The register view keeps this episode and passes it on to the transition view
                // once the form is sent.
                view.Episode = episode;
                UIManager.Instance.HideView<UIEpisodesView>();
                return;
            }
            base.OpenPressed();
        }
    }
}
