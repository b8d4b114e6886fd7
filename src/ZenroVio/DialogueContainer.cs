/*
 * Shows one spoken line in a dialogue panel: Initialize picks the speaker's avatar, sets the text
 * and slides the panel in. The slide methods play the panel's follow-up Animator states, and
 * Destroy removes the panel.
 */
using UnityEngine;
using TMPro;

namespace ZenroVio
{
    public class DialogueContainer : MonoBehaviour
    {
        #region Properties

        [SerializeField] private GameObject AvatarAva;
        [SerializeField] private GameObject AvatarTrix;
        [SerializeField] private GameObject AvatarDonder;
        [SerializeField] private GameObject AvatarVogel;
        [SerializeField] private GameObject AvatarSamen;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Animator anim;

        #endregion

        #region Initialize

        public void Initialize(ScriptLine script)
        {
            // Each avatar is active only when it matches the line's actor, so at most one shows;
            // an actor outside these five shows none.
            AvatarAva.SetActive(script.Actor == ScriptLine.ScriptActor.Ava);
            AvatarTrix.SetActive(script.Actor == ScriptLine.ScriptActor.Trix);
            AvatarDonder.SetActive(script.Actor == ScriptLine.ScriptActor.Donder);
            AvatarVogel.SetActive(script.Actor == ScriptLine.ScriptActor.Mamavogel);
            AvatarSamen.SetActive(script.Actor == ScriptLine.ScriptActor.Samen);
            text.text = script.Line;
            anim.Play("SlideIn");
        }

        #endregion

        #region Slide

        public void ToSecondary()
        {
            anim.Play("ToSecondary");
        }

        public void SlideOut()
        {
            anim.Play("SlideOut");
        }

        public void SlideOutFromPrimary()
        {
            anim.Play("SlideOutFromPrimary");
        }

        /// <summary>
        /// The call with an argument resolves to Unity's static Object.Destroy, not back to this
        /// parameterless method.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        #endregion
    }
}
