using System.Collections.Generic;
using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// The dialogue audio of an appisode, looked up by the Filename column of its dialogue sheet.
    /// </summary>
    public class DialogueDatabase : ScriptableObject
    {
        /// <summary>
        /// _clips[i] is the clip for _names[i]; the two lists must be kept in step.
        /// </summary>
        [SerializeField] private List<string> _names = new List<string>();
        [SerializeField] private List<AudioClip> _clips = new List<AudioClip>();

        /// <summary>
        /// Returns null for an empty or unknown name. Duplicate names resolve to the first clip.
        /// </summary>
        public AudioClip GetAudioClip(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !_names.Contains(fileName))
            {
                return null;
            }

            return _clips[_names.IndexOf(fileName)];
        }
    }
}
