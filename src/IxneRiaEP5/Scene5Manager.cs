namespace IxneRiaEP5 {
    using UnityEngine;
    using ZenroVio;

    /// <summary>
    /// The ip scene: starts the keypad, plays a hint for a wrong address and, for the right one,
    /// its line before moving on.
    /// </summary>
    public class Scene5Manager : MonoBehaviour
    {
        [Header("Keypad")]
        [SerializeField] private IPAdress Keypad;

        [Header("Script")]
        [SerializeField] private DialogueScript IncorrectScript;
        [SerializeField] private DialogueScript CorrectScript;

        private void Start()
        {
            Keypad.Reset();
        }

        public void IPAddressIncorrect()
        {
            ScriptPlayer.current.PlayDialogue(IncorrectScript, () => { });
        }

        public void IPAddressCorrect()
        {
            ScriptPlayer.current.PlayDialogue(CorrectScript, () => { GameMaster.current.NextScene(); });
        }
    }
}
