namespace IxneRiaEP5 {
    using UnityEngine;
    using ZenroVio;

    /// <summary>
    /// A speaker in a shot: the script actor it plays and the side of it where the dialogue panel
    /// opens.
    /// </summary>
    public class ScriptActor : MonoBehaviour
    {
        public enum PivotDirection { centre, right, left }

        public ScriptLine.ScriptActor Actor;
        public PivotDirection Direction;
    }
}
