/*
 * Combines two experiment items by looking up a spreadsheet row for their pair and carrying out
 * what that row says. Combine finds the row through GetDataLine, follows a single '>' redirect,
 * and then reads the lowercased Result text. A success or failure result picks an end scene, while
 * a plain item number spawns a new item from the directory and rearranges the two slots. It then
 * either plays a PNG sequence or schedules LoadCompleteScene, and passes the row's text and clip
 * to DonderSpeaker_2. Awake must run before any Combine, because it fills the static _data and
 * Instance, and _sceneToLoad carries the chosen scene from Combine to LoadCompleteScene.
 */
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using RalviTra.IxneRia.UI;

using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    /// <summary>
    /// Finds and shows item combinations using the excel
    /// </summary>
    public class ItemCombinations_2 : MonoBehaviour
    {
        //=========================================================================
        // MEMBERS
        //=========================================================================

        // PUBLIC
        public static ItemCombinations_2 Instance;
        public bool ExperimentUnlocked;

        [FormerlySerializedAs("CombinationSheet")]
        [SerializeField]
        private Combinations_2 _combinationSheet;

        [FormerlySerializedAs("ItemDirectory")]
        [SerializeField]
        private List<ExperimentItem> _itemDirectory = new List<ExperimentItem>();

        [FormerlySerializedAs("PNGSeqDirectory")]
        [SerializeField]
        private List<PNGSequence> _PNGSeqDirectory = new List<PNGSequence>();

        /// <summary>
        /// Parallel to _endscenesUnity: the index of a result key such as "succes" or "fail 2" in
        /// this list picks the Unity scene at the same index there. A key that is absent gives
        /// IndexOf -1, and the indexer then throws.
        /// </summary>
        [FormerlySerializedAs("endscenesXML")]
        [SerializeField]
        private List<string> _endscenesXML = new List<string>();

        [FormerlySerializedAs("endscenesUnity")]
        [SerializeField]
        private List<string> _endscenesUnity = new List<string>();

        // PRIVATE
        private static Combinations_2Data[] _data;
        /// <summary>
        /// An empty string means no scene change. Combine clears it on every call, and it is read
        /// later, either by LoadCompleteScene or by the PNG sequence.
        /// </summary>
        private string _sceneToLoad = string.Empty;


        //=========================================================================
        // METHODS
        //=========================================================================
        /// <summary>
        /// Sets instance.
        /// </summary>
        private void Awake()
        {
            // Assigned without checks, so the last ItemCombinations_2 to wake becomes the instance
            // and its sheet supplies the shared static _data.
            Instance = this;

            // Grab data.
            _data = _combinationSheet.dataArray;
        }


        /// <summary>
        /// Searches for a combination based on the first node
        /// </summary>
        public static void Combine(ExperimentItem A, ExperimentItem B)
        {
            Debug.Log("Combining " + A.ItemNum + " and " + B.ItemNum);
            GameObject newItem = null;

            // Get a combination
            Combinations_2Data data = GetDataLine(A.ItemNum, B.ItemNum);

            // empty the scene to load
            Instance._sceneToLoad = string.Empty;

            // If the found line is not empty
            if (data != null)
            {
                // Is the description a reroute? Get the new line
                if (data.Description.Length > 0 && data.Description[0] == '>')
                {
                    // A description such as ">3.7" reroutes to the row for 3 and 7 in either
                    // order. Only one reroute is followed, and the target pair must have a row
                    // because data is used right after.
                    string desc = data.Description.Substring(1);
                    int newItemA = int.Parse(desc.Split('.')[0]);
                    int newItemB = int.Parse(desc.Split('.')[1]);
                    data = GetDataLine(newItemA, newItemB);
                }

                // Both Action and Result are compared in lowercase, so the sheet's capitalisation
                // does not matter there.
                bool isPngActive = data.Action.ToLower() == "png sequence";

                Transform spawnTransform = A.transform;
                string resultTag = data.Result.ToLower();
                // Splitting on spaces gives "fail 2" → ["fail","2"] and "12 fail" → ["12","fail"],
                // while "succes" stays a single token.
                string[] resultArr = resultTag.Split(' ');

                // Is there an important naming difference between A and B?
                string destroyName = data.Destroy;
                // The first number of the row decides which item counts as first. For example, row
                // "5.3" with A=3 and B=5 makes firstItem B. Only the plain item branch uses
                // firstItem and secondItem; the success and failure branches destroy A or B by
                // argument order.
                int aNum = int.Parse(data.Combination.Split('.')[0]);
                // A redirect to a row naming neither item keeps the order of the row that was found.
                if (A.ItemNum != aNum && B.ItemNum != aNum)
                {
                    aNum = int.Parse(GetDataLine(A.ItemNum, B.ItemNum).Combination.Split('.')[0]);
                }
                ExperimentItem firstItem = A.ItemNum == aNum ? A : B;
                ExperimentItem secondItem = A.ItemNum == aNum ? B : A;
                GameObject tempItem = null;

                // Only an exact "succes" matches here. Success and both failure forms set
                // PlayerPrefs "restartExperiment" to 1.
                if (resultTag == "succes")
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);
                    Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf("succes")];

                    if (destroyName == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroyName == "Destroy A")
                    {
                        Destroy(A.gameObject);
                    }
                    else if (destroyName == "Destroy B")
                    {
                        Destroy(B.gameObject);
                    }
                }
                else if (resultArr[0] == "fail" || (resultArr.Length > 1 && resultArr[1] == "fail"))
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);

                    if (resultArr[0] == "fail")
                    {
                        // A "fail" token needs a number after it. Parsing normalises the number,
                        // so "fail 02" looks up "fail 2".
                        int failNum = int.Parse(resultArr[1]);
                        Debug.Log("Failure scene " + failNum);
                        Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf("fail " + failNum)];
                    }
                    else
                    {
                        // With the form "N fail", item N is spawned at A's position under A's
                        // parent, and no end scene is set. If the item is not found, the method
                        // returns before anything is destroyed, so A and B are left in place.
                        GameObject resultItem = Instance.GetItemFromDirectory(int.Parse(resultArr[0]));

                        if (resultItem == null)
                        {
                            Debug.LogError("Target combination item not found in the directory. " + resultArr[0]);
                            return;
                        }

                        newItem = Instantiate(resultItem, A.transform.position, A.transform.rotation);
                        newItem.transform.parent = A.transform.parent;
                    }

                    // tempItem records the surviving item, which is later passed to the PNG
                    // sequence; it stays null when both are destroyed.
                    if (destroyName == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroyName == "Destroy A")
                    {
                        Destroy(A.gameObject);
                        tempItem = B.gameObject;
                    }
                    else if (destroyName == "Destroy B")
                    {
                        Destroy(B.gameObject);
                        tempItem = A.gameObject;
                    }
                }
                else
                {
                    // Instantiate a new experiment item
                    int resultInt = int.Parse(new string(resultArr[0].Where(char.IsDigit).ToArray()));
                    // Only the digits of the first token are kept, so "12b" gives 12. A token with
                    // no digits makes int.Parse throw.
                    Debug.Log("Combine into item " + resultInt);
                    GameObject nextItem = Instance.GetItemFromDirectory(resultInt);
                    if (nextItem == null)
                    {
                        Debug.LogError("Target combination item not found in the directory. " + resultInt);
                        return;
                    }

                    newItem = Instantiate(nextItem, A.transform.position, A.transform.rotation);
                    newItem.transform.parent = A.transform.parent;

                    // Destroy both, put in A's place
                    if (destroyName == "Destroy Both")
                    {
                        // The new item takes A's slot and B's slot is emptied. For any destroy
                        // value other than the three names, the new item is spawned but given no
                        // slot.
                        newItem.GetComponent<ExperimentItem>().Slot = A.Slot;
                        A.Slot.SetItem(newItem);
                        B.Slot.SetItem(null);
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }

                    // Destroy A, put in B's place
                    else if (destroyName == "Destroy A")
                    {
                        // After the three SetItem calls, firstItem's slot holds the new item and
                        // secondItem's slot holds secondItem again. Both then move to their slots
                        // over 0.2 s, and the PNG sequence will spawn at the new item.
                        newItem.GetComponent<ExperimentItem>().Slot = firstItem.Slot;
                        spawnTransform = newItem.transform;
                        secondItem.Slot.SetItem(newItem);
                        firstItem.Slot.SetItem(newItem);
                        secondItem.Slot.SetItem(secondItem.gameObject);
                        secondItem.transform.DOMove(secondItem.Slot.transform.position, 0.2f);
                        newItem.transform.DOMove(newItem.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);
                        tempItem = secondItem.gameObject;
                        Destroy(firstItem.gameObject);

                        Debug.Log("Destroying A, otheritem: " + tempItem.name);
                    }

                    // Destroy B, put in A's place
                    else if (destroyName == "Destroy B")
                    {
                        // The new item takes secondItem's slot and firstItem goes back to its own.
                        // spawnTransform stays A's transform.
                        newItem.GetComponent<ExperimentItem>().Slot = secondItem.Slot;
                        secondItem.Slot.SetItem(newItem);
                        firstItem.Slot.SetItem(firstItem.gameObject);
                        firstItem.transform.DOMove(firstItem.Slot.transform.position, 0.2f);
                        newItem.transform.DOMove(newItem.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);
                        tempItem = firstItem.gameObject;
                        Destroy(secondItem.gameObject);

                        Debug.Log("Destroying B, otheritem: " + tempItem.name);
                    }
                }

                // The sequence is matched by the row's trimmed Combination text, such as "3.5".
                // When one is found, it receives the new item (or A), the scene name (possibly
                // empty) and the survivor, and no Invoke is scheduled here; with no match, no
                // scene load is started.
                if (isPngActive)
                {
                    Debug.Log("png loading scene: " + Instance._sceneToLoad);
                    GameObject png = Instance.GetSequenceFromDirectory(data.Combination);
                    if (png)
                    {
                        GameObject png2 = Instantiate(Instance.GetSequenceFromDirectory(data.Combination), spawnTransform.position, spawnTransform.rotation);
                        PNGSequence topLayer = png2.GetComponent<PNGSequence>();
                        topLayer.Play(newItem == null ? A.gameObject : newItem, Instance._sceneToLoad, tempItem);
                    }
                }
                else
                {
                    Debug.Log("loading scene: " + Instance._sceneToLoad);
                    // Exit to another scene.
                    if (Instance._sceneToLoad != string.Empty)
                    {
                        // _sceneToLoad is read when the 3 s Invoke fires, so another Combine
                        // within that time clears or replaces the scene that gets loaded.
                        Instance.Invoke("LoadCompleteScene", 3f);
                    }
                }

                // The clip in Bla is played only when the Donder text is non-empty, and that text
                // is shown only while GUIFunctions has an instance. Speak restarts the bubble's
                // visible timer.
                if (data.Donder != string.Empty)
                {
                    if (GUIFunctions.Instance)
                    {
                        DonderSpeaker_2.Speak(data.Donder);
                    }

                    if (data.Bla != string.Empty)
                    {
                        DonderSpeaker_2.SpeakClip(data.Bla);
                    }
                }

                Debug.Log("Combination found: " + data.Result);
            }
            else
            {
                // When no row matches, only B is moved back to its slot over 0.2 s and A is left
                // where it is.
                B.transform.DOMove(B.Slot.transform.position, 0.2f);
                Debug.Log("nothing found");
            }
        }

        /// <summary>
        /// Searches for the excel line matching the combination of both items, in either order.
        /// </summary>
        private static Combinations_2Data GetDataLine(int itemANum, int itemBNum)
        {
            // Which combination to search for
            string forwardSearch = string.Empty + itemANum + "." + itemBNum;
            // For items 3 and 5 this gives "3.5" and "5.3", so the pair matches in either order.
            // The scan trims spaces from every row it passes, changing them in the shared array,
            // and the first matching row wins when there are duplicates.
            string backwardSearch = string.Empty + itemBNum + "." + itemANum;

            // Go through the array
            for (int i = 0; i < _data.Length; i++)
            {
                // Trim away whitespace
                _data[i].Combination = _data[i].Combination.Trim(' ');

                // If the combination is the same
                if (_data[i].Combination == forwardSearch || _data[i].Combination == backwardSearch)
                {
                    return _data[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the Experiment item with the given ItemNum in the editor item directory.
        /// </summary>
        private GameObject GetItemFromDirectory(int itemnum)
        {
            // A linear scan where the first matching ItemNum wins. The caller instantiates the
            // returned object and does not use it directly.
            foreach (ExperimentItem node in _itemDirectory)
            {
                if (node.ItemNum == itemnum)
                {
                    return node.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts scene [_sceneToLoad]
        /// </summary>
        private void LoadCompleteScene()
        {
            RalviTra.IxneRia.UI.EpisodeManager.Instance.LoadScene(_sceneToLoad, false);
        }
        /// <summary>
        /// Returns the PNG sequence with the given name in the editor sequence directory.
        /// </summary>
        private GameObject GetSequenceFromDirectory(string combination)
        {
            // An exact string match against SequenceName that returns the first hit, or null when
            // none matches.
            foreach (PNGSequence node in _PNGSeqDirectory)
            {
                if (node.SequenceName == combination)
                {
                    return node.gameObject;
                }
            }

            return null;
        }
    }
}
