using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Provides storage for a list of scene names, as well as functions to translate between the XML format used by AvA and the format used by Unity.
    /// </summary>
    public class SceneDatabase : ScriptableObject
    {
        /// <summary>
        /// The two lists are parallel: entry i of _XMLNames pairs with entry i of _unityNames, so
        /// they must stay the same length and in the same order. FormerlySerializedAs keeps values
        /// saved under the older field names.
        /// </summary>
        [FormerlySerializedAs("XMLNames")] [SerializeField] private List<string> _XMLNames = new List<string>();
        [FormerlySerializedAs("UnityNames")] [SerializeField] private List<string> _unityNames = new List<string>();

        //Translate from XML name to Unity name
        public string TranslateFromXMLToUnity(string xml)
        {
            // On a miss the error is logged and the empty string is returned, never null.
            var unity = string.Empty;

            // If a name is listed twice, IndexOf takes the first match.
            if (_XMLNames.Contains(xml))
            {
                //Find the index of the xml name
                var index = _XMLNames.IndexOf(xml);

                //Use that index to find the corresponding unity name
                unity = _unityNames[index];
            }
            else
            {
                Debug.LogError("Scene not found in SceneDatabase.");
            }

            return unity;
        }

        //Translate from Unity name to XML name
        public string TranslateFromUnityToXML(string unity)
        {
            var xml = string.Empty;

            // Same lookup in reverse; duplicates again resolve to the first match.
            if (_unityNames.Contains(unity))
            {
                //Find the index of the unity name
                var index = _unityNames.IndexOf(unity);

                //Use that index to find the corresponding XMLname
                xml = _XMLNames[index];
            }
            else
            {
                Debug.LogError("Scene not found in SceneDatabase.");
            }

            return xml;
        }

        /// <summary>
        /// Returns -1 when the name is not listed, without logging, unlike the translate methods.
        /// </summary>
        public int TranslateUnityToInt(string unity)
        {
            return _unityNames.FindIndex(x => x == unity);
        }

        //Get the index of the active scene in the list of Unity names
        public int GetItemNum()
        {
            // Returns -1 if the active scene is not in the list.
            return _unityNames.FindIndex(x => x == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// XML names must be integer strings; int.Parse throws otherwise, and an empty list throws
        /// on index 0. An entry "3" returns 3.
        /// </summary>
        public int GetFirstScene()
        {
            return int.Parse(_XMLNames[0]);
        }

        /// <summary>
        /// First and last follow list order, not numeric order.
        /// </summary>
        public int GetLastScene()
        {
            return int.Parse(_XMLNames[_XMLNames.Count - 1]);
        }

        public string GetFirstSceneName()
        {
            return _unityNames[0];
        }

        public string GetLastSceneName()
        {
            return _unityNames[_unityNames.Count - 1];
        }
    }
}
