/*
 * Shows one speech panel at a time for a script actor. The panel is moved to the actor, given that
 * actor's background sprite and pivot side, and faded in. Showing tracks whether a panel is up. A
 * new ShowText first fades the old panel out and waits until FadeOutComplete or StopDialogue
 * clears Showing, then fills in the new one. The single active instance is reached through
 * current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using ZenroVio;

namespace IxneRiaEP5
{
    public class DialoguePrompt : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] Image BackgroundSPRen;
        [SerializeField] TextMeshProUGUI TextField;
        [SerializeField] RectTransform Panel;
        [SerializeField] Animator FadeAnimator;

        [Header("Settings")]
        [SerializeField] Sprite DonderBg;
        [SerializeField] Sprite AvaBg;
        [SerializeField] Sprite TrixBg;
        [SerializeField] Sprite NinoBg;
        [SerializeField] Sprite MiscBg;

        IEnumerator coroutine;
        bool Showing = false;

        public static DialoguePrompt current;

        void Awake()
        {
            current = this;
        }

        public void ShowText(string text, ScriptActor actor)
        {
            // Only the newest request survives: the running coroutine, which may still be waiting
            // on a fade-out, is stopped before the new one starts.
            if (Showing)
                StopCoroutine(coroutine);
            coroutine = ShowTextCoroutine(text, actor);
            StartCoroutine(coroutine);
        }

        IEnumerator ShowTextCoroutine(string text, ScriptActor actor)
        {
            // A null actor ends the coroutine before any change, leaving a showing panel as it is.
            if (actor == null) yield break;

            //if showing, hide
            if (Showing)
			{
                FadeAnimator.Play("FadeOut");
                // Loops one frame at a time until FadeOutComplete or StopDialogue clears Showing.
                while (Showing)
                    yield return null;
            }
                

            //starting a new one
            Showing = true;

            //set pivot
            Vector2 pivot = new Vector2();
            // Pivot x picks which side of the actor the panel grows from. Right uses x 0, so the
            // panel's left edge sits on the actor and the panel extends rightward; left uses x 1.
            // Any other direction leaves the pivot at (0,0).
            switch (actor.Direction)
            {
                case ScriptActor.PivotDirection.centre: pivot = new Vector2(0.5f, 0.5f); break;
                case ScriptActor.PivotDirection.right: pivot = new Vector2(0, 0.5f); break;
                case ScriptActor.PivotDirection.left: pivot = new Vector2(1f, 0.5f); break;
            }
            Panel.pivot = pivot;

            //set sprite
            switch (actor.Actor)
            {
                // Actors not listed keep whatever sprite the previous line set.
                case ScriptLine.ScriptActor.Ava: BackgroundSPRen.sprite = AvaBg; break;
                case ScriptLine.ScriptActor.Donder: BackgroundSPRen.sprite = DonderBg; break;
                case ScriptLine.ScriptActor.Niño: BackgroundSPRen.sprite = NinoBg; break;
                case ScriptLine.ScriptActor.Trix: BackgroundSPRen.sprite = TrixBg; break;
                case ScriptLine.ScriptActor.Samen: BackgroundSPRen.sprite = MiscBg; break;
            }

            //set text
            TextField.text = text.Replace("$", System.Environment.NewLine);

            //set position
            Panel.position = actor.transform.position;

            FadeAnimator.Play("FadeIn");
            yield return null;
        }

        public void StopDialogue()
        {
            // Clearing Showing here at once means a later ShowText skips its own fade-out wait.
            if (!Showing)
                return;

            StopCoroutine(coroutine);
            FadeAnimator.Play("FadeOut");
            Showing = false;
        }

        void FadeOutComplete()
        {
            // Clears Showing, which ends the wait in ShowTextCoroutine after its FadeOut.
            Showing = false;
        }
    }

}
