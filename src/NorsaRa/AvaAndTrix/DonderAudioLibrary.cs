using System.Collections.Generic;
using UnityEngine;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Donder's voice clips, looked up by the Filename column of the Donder sheets and the Bla
    /// column of the combination sheets.
    /// </summary>
    public class DonderAudioLibrary : ScriptableObject
    {
        /// <summary>
        /// _clips[i] is the clip for _names[i]; the two lists must be kept in step.
        /// </summary>
        [SerializeField] private List<string> _names = new List<string>();
        [SerializeField] private List<AudioClip> _clips = new List<AudioClip>();

        /// <summary>
        /// Returns null for an empty or unknown name. Duplicate names resolve to the first clip.
        /// </summary>
        public AudioClip GetAudioClip(string clipName)
        {
            if (string.IsNullOrEmpty(clipName) || !_names.Contains(clipName))
            {
                return null;
            }

            return _clips[_names.IndexOf(clipName)];
        }
    }
}
