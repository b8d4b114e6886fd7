/*
 * Registration form shown before an episode opens for unregistered players. On submit it requires
 * first name, last name and email. It then stores the entries as JSON in PlayerPrefs under
 * UIEpisodeRegister.RegisterSaveKey and sends them through ServerAPI. Finally it shows the
 * transition view with the held Episode, and disabling the view clears the form.
 */
using RalviTra.Library.Databases;
using RalviTra.Library.Net;
using UnityEngine;
using UnityEngine.UI;

namespace RalviTra.IxneRia.UI
{
    public class UIRegisterView : UIView
    {
        //==========================================================
        // Serialized Fields
        //==========================================================
        [SerializeField]
        private InputField _firstname;
        [SerializeField]
        private InputField _lastname;
        [SerializeField]
        private InputField _email;
        [SerializeField]
        private InputField _school;
        [SerializeField]
        private Toggle _optin;
        [SerializeField]
        private Text _error;

        //==========================================================
        // Constants
        //==========================================================
        private const string PrivacyUrl = "https://app-portal.example/src/Frontend/Files/userfiles/files/CC_Privacyverklaring.pdf";
        private const string TermsOfUseUrl = "https://app-portal.example/src/Frontend/Files/userfiles/files/CC_Gebruiksvoorwaarden.pdf";

        //==========================================================
        // Fields
        //==========================================================
        private ServerAPI _api;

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

            // The ServerAPI is built once at Awake with HTTPS and query-string arguments.
            _api = new ServerAPI(Protocol.Https, "app-portal.example/files", GetArgsEncoding.Query, false);
        }

        protected void OnDisable()
        {
            // Clearing on disable means every visit starts with an empty form, an unchecked opt-in
            // and no error text.
            _firstname.text = string.Empty;
            _lastname.text = string.Empty;
            _email.text = string.Empty;
            _school.text = string.Empty;
            _optin.isOn = false;
            _error.gameObject.SetActive(false);
        }

        //==========================================================
        // Methods
        //==========================================================
        public void BackPressed()
        {
            // Back returns to the episode list without saving anything.
            UIManager.Instance.ShowView<UIEpisodesView>();
            Hide();
        }

        public void TermsOfUsePressed()
        {
            Application.OpenURL(TermsOfUseUrl);
        }

        public void PrivacyPressed()
        {
            Application.OpenURL(PrivacyUrl);
        }

        public void StartEpisodePressed()
        {
            // Only these three fields are checked for emptiness, so school may stay blank and
            // whitespace-only text passes.
            if (string.IsNullOrEmpty(_firstname.text) ||
                string.IsNullOrEmpty(_lastname.text) ||
                string.IsNullOrEmpty(_email.text))
            {
                _error.text = "Fout: Je hebt nog niet alle vereiste gegevens ingevuld.";
                _error.gameObject.SetActive(true);
            }
            else
            {
                JsonRegister json = new JsonRegister { firstname = _firstname.text, lastname = _lastname.text, email = _email.text, school = _school.text, optin = _optin.isOn };
                // The key is saved before the server call, so the player counts as registered
                // locally whatever SaveFreeUser does, and from then on UIEpisodeRegister opens
                // episodes directly.
                PlayerPrefs.SetString(UIEpisodeRegister.RegisterSaveKey, JsonUtility.ToJson(json));

                _api.SaveFreeUser(json);

                var view = UIManager.Instance.ShowView<UITransitionView>();
                // The transition view starts this Episode once its show animation finishes.
                view.Episode = Episode;
                Hide();
            }
        }
    }
}
