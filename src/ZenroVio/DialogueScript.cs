/*
 * Holds a voice-over clip with its timed subtitle lines, so ScriptPlayer can play the clip and
 * show each line's text when its timestamp is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenroVio
{
    [CreateAssetMenu(fileName = "DialogueScript", menuName = "SO/DialogueScript")]
    public class DialogueScript : ScriptableObject
    {
        public AudioClip VO;
        public List<ScriptLine> ScriptLines = new List<ScriptLine>();
    }

    [Serializable]
    public class ScriptLine
    {
        public enum ScriptActor { Ava, Trix, Donder, Samen, Mamavogel, Geen, Niño}
        
        /// <summary>
        /// Seconds from the start of the VO clip; playback only uses the gap to the previous line's
        /// timestamp.
        /// </summary>
        public float Timestamp;
        public ScriptActor Actor;
        public string Line;
        
        public ScriptLine(float time, ScriptActor actor, string line)
        {
            Timestamp = time;
            Actor = actor;
            Line = line;
        }

        public ScriptLine()
        {
        }
    }
}
