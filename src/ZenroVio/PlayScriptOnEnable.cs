/*
 * Plays the assigned dialogue each time the object is enabled, passing OnCompleteEvent to the
 * script player as its completion event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ZenroVio
{
    public class PlayScriptOnEnable : MonoBehaviour
    {
        [SerializeField]
        private DialogueScript script;

        [SerializeField]
        private UnityEvent OnCompleteEvent = new UnityEvent();

        private void OnEnable()
        {
            ScriptPlayer.current.PlayDialogue(this.script, this.OnCompleteEvent);
        }
    }
}
