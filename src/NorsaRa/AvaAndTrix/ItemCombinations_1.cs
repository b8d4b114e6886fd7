/*
 * Decides what happens when two experiment items are combined, using rows from a combination sheet
 * keyed by item-number pairs such as "3.7". Combine finds the row, following a '>' redirect once.
 * Based on the row's Result it loads an end scene, spawns a result item into the inventory slots,
 * or does both, and it destroys inputs according to the row's Destroy rule. It then either plays a
 * PNG sequence or schedules the scene load, and triggers speech lines. Awake must run before any
 * Combine, because it sets the static Instance and row array that the static methods read.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Serialization;
using DG.Tweening;
using RalviTra.IxneRia.UI;

namespace NorsaRa.AvaAndTrix
{
    public class ItemCombinations_1 : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static Combine reaches every serialized list and the scene field
        /// through it.
        /// </summary>
        public static ItemCombinations_1 Instance;
        public bool ExperimentUnlocked;
        [FormerlySerializedAs("CombinationSheet")] [SerializeField]
        private Combinations_1 _combinationSheet;

        [FormerlySerializedAs("ItemDirectory")] [SerializeField]
        private List<ExperimentItem> _itemDirectory = new List<ExperimentItem>();
        
        [FormerlySerializedAs("PNGSeqDirectory")] [SerializeField]
        private List<PNGSequence> _PNGSeqDirectory = new List<PNGSequence>();

        /// <summary>
        /// Parallel to _endscenesUnity: the index of a key such as "succes" or "fail 2" here gives
        /// the Unity scene name at the same index there.
        /// </summary>
        [FormerlySerializedAs("endscenesXML")] [SerializeField]
        private List<string> _endscenesXML = new List<string>();
        [FormerlySerializedAs("endscenesUnity")] [SerializeField]
        private List<string> _endscenesUnity = new List<string>();

        /// <summary>
        /// Static copy of the sheet's rows, shared by all calls; GetDataLine trims entries in place
        /// as it scans.
        /// </summary>
        private static Combinations_1Data[] data;
        /// <summary>
        /// Cleared at the start of every Combine, then read by LoadCompleteScene or handed to a PNG
        /// sequence.
        /// </summary>
        private string _sceneToLoad = string.Empty;

        private void Awake()
        {
            Instance = this;
            data = _combinationSheet.dataArray;
        }

        /// <summary>
        /// If no row matches, B is tweened back to its slot and nothing else happens. Otherwise the
        /// row drives scene choice, spawning, destruction, animation and speech, in that order.
        /// </summary>
        public static void Combine(ExperimentItem A, ExperimentItem B)
        {
            Debug.Log($"Combining {A.ItemNum} and {B.ItemNum}");
            GameObject outObject = null;

            var dataLine = GetDataLine(A.ItemNum, B.ItemNum);

            Instance._sceneToLoad = string.Empty;

            if (dataLine != null)
            {
                // A Description such as ">4.9" redirects to the row for items 4 and 9. Only one
                // hop is followed, and from then on the redirected row's Action, Result, Destroy
                // and speech fields are used.
                if (dataLine.Description.Length > 0 && dataLine.Description[0] == '>')
                {
                    var refCombination = dataLine.Description.Substring(1);

                    dataLine = GetDataLine(int.Parse(refCombination.Split('.')[0]),
                        int.Parse(refCombination.Split('.')[1]));
                }

                var action = dataLine.Action.ToLower();
                var hasSequence = action == "png sequence";

                Transform outTransform = A.transform;

                var result = dataLine.Result.ToLower();
                var resultArray = result.Split(' ');

                var destroyRule = dataLine.Destroy;

                // The first number of the row's Combination decides which argument counts as
                // "first". For row "7.3" with A=3 and B=7, firstItem is B.
                var combinationA = int.Parse(dataLine.Combination.Split('.')[0]);
                // A redirect to a row naming neither item keeps the order of the row that was found.
                if (A.ItemNum != combinationA && B.ItemNum != combinationA)
                {
                    combinationA = int.Parse(GetDataLine(A.ItemNum, B.ItemNum).Combination.Split('.')[0]);
                }
                
                ExperimentItem firstItem = A.ItemNum == combinationA ? A : B;
                ExperimentItem secondItem = A.ItemNum == combinationA ? B : A;

                GameObject otherItem = null;

                // "succes" is matched exactly as spelled, because the same key is looked up in
                // _endscenesXML.
                if (result == "succes")
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);
                    Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf("succes")];
                    
                    if (destroyRule == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroyRule == "Destroy A")
                    {
                        Destroy(A.gameObject);
                    }
                    else if (destroyRule == "Destroy B")
                    {
                        Destroy(B.gameObject);
                    }
                    
                }
                else if (resultArray[0] == "fail" || resultArray.Length > 1 && resultArray[1] == "fail")
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);
                    if (resultArray[0] == "fail")
                    {
                        var id = int.Parse(resultArray[1]);
                        Debug.Log($"Failure scene {id}");
                        Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf($"fail {id}")];
                    }
                    else
                    {

                        var itemFromDirectory = Instance.GetItemFromDirectory(int.Parse(resultArray[0]));
                        if (itemFromDirectory == null)
                        {
                            Debug.LogError(
                                "Target combination item not found in the directory. " + resultArray[0]);
                            return;
                        }

                        outObject = Instantiate(itemFromDirectory, A.transform.position, A.transform.rotation);
                        outObject.transform.parent = A.transform.parent;
                    }

                    // In this branch, "A" and "B" in the rule mean the caller's arguments.
                    // otherItem records the survivor so the PNG sequence can receive it.
                    if (destroyRule == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroyRule == "Destroy A")
                    {
                        Destroy(A.gameObject);
                        otherItem = B.gameObject;
                    }
                    else if (destroyRule == "Destroy B")
                    {
                        Destroy(B.gameObject);
                        otherItem = A.gameObject;
                    }
                }
                else
                {
                    // Extract numbers
                    var itemNum = int.Parse(new string(resultArray[0].Where(c => char.IsDigit(c)).ToArray()));
                    // Digits were stripped out of the first token above, so a Result of "12b"
                    // combines into item 12.
                    Debug.Log($"Combine into item {itemNum}");

                    var itemFromDirectory = Instance.GetItemFromDirectory(itemNum);
                    if (itemFromDirectory == null)
                    {
                        Debug.LogError(
                            "Target combination item not found in the directory. " + itemNum);
                        return;
                    }

                    // The directory entry is instantiated as a new object at A's position, under
                    // A's parent.
                    outObject = Instantiate(itemFromDirectory, A.transform.position, A.transform.rotation);
                    outObject.transform.parent = A.transform.parent;
                    
                    // The new object takes A's slot, and B's slot is emptied before both inputs
                    // are destroyed.
                    if (destroyRule == "Destroy Both")
                    {
                        outObject.GetComponent<ExperimentItem>().Slot = A.Slot;
                        A.Slot.SetItem(outObject);
                        B.Slot.SetItem(null);

                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroyRule == "Destroy A")
                    {
                        outObject.GetComponent<ExperimentItem>().Slot = firstItem.Slot;
                        // The PNG sequence is later spawned at the new object instead of at A.
                        outTransform = outObject.transform;
                        secondItem.Slot.SetItem(outObject);
                        // The destroyed item's slot receives the new object and the survivor keeps
                        // its own. Both then tween to their slots over 0.2 s.
                        firstItem.Slot.SetItem(outObject);
                        secondItem.Slot.SetItem(secondItem.gameObject);
                        
                        secondItem.transform.DOMove(secondItem.Slot.transform.position, 0.2f);
                        outObject.transform.DOMove(outObject.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);

                        otherItem = secondItem.gameObject;
                        
                        Destroy(firstItem.gameObject);
                        Debug.Log($"Destroying A, otheritem: {otherItem.name}");
                    }
                    else if (destroyRule == "Destroy B")
                    {
                        // The new object takes the second item's slot, while the first item is
                        // reassigned to and tweened back to its own slot. outTransform stays on A
                        // here.
                        outObject.GetComponent<ExperimentItem>().Slot = secondItem.Slot;
                        secondItem.Slot.SetItem(outObject);
                        firstItem.Slot.SetItem(firstItem.gameObject);
                        
                        
                        firstItem.transform.DOMove(firstItem.Slot.transform.position, 0.2f);
                        outObject.transform.DOMove(outObject.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);

                        otherItem = firstItem.gameObject;

                        Destroy(secondItem.gameObject);
                        Debug.Log($"Destroying B, otheritem: {otherItem.name}");
                    }
                }

                // A sequence is looked up by the row's Combination string, for example "3.7", and
                // must match SequenceName exactly. If none is found, no scene load is scheduled on
                // this path.
                if (hasSequence)
                {
                    Debug.Log($"png loading scene: {Instance._sceneToLoad}");
                    var sequenceFromDirectory = Instance.GetSequenceFromDirectory(dataLine.Combination);
                    if (sequenceFromDirectory)
                    {
                        var obj = Instantiate(Instance.GetSequenceFromDirectory(dataLine.Combination), outTransform.position,
                            outTransform.rotation);
                        // Play receives the spawned object, or A when nothing was spawned,
                        // together with the pending scene name and the surviving item.
                        obj.GetComponent<PNGSequence>().Play(outObject == null ? A.gameObject : outObject,
                            Instance._sceneToLoad, otherItem);
                    }
                }
                else
                {
                    Debug.Log($"loading scene: {Instance._sceneToLoad}");
                    if (Instance._sceneToLoad != string.Empty)
                    {
                        // Invoke takes the method name as a string, so renaming LoadCompleteScene
                        // would silently stop the delayed scene load. The 3 s delay lets the
                        // combination play out first.
                        Instance.Invoke("LoadCompleteScene", 3f);
                    }
                }

                // The Bla clip only plays when Donder is non-empty, but it does not need
                // GUIFunctions.Instance.
                if (dataLine.Donder != string.Empty)
                {
                    if (GUIFunctions.Instance)
                    {
                        DonderSpeaker_1.Speak(dataLine.Donder);
                    }

                    if (dataLine.Bla != string.Empty)
                    {
                        DonderSpeaker_1.SpeakClip(dataLine.Bla);
                    }
                }

                Debug.Log($"Combination found: {dataLine.Result}");
            }
            else
            {
                B.transform.DOMove(B.Slot.transform.position, 0.2f);
                Debug.Log($"nothing found");
            }
        }

        /// <summary>
        /// Tries both orders, so items 3 and 7 match a row written as either "3.7" or "7.3". Rows
        /// are checked in array order and the first match wins, with null returned when none
        /// matches.
        /// </summary>
        static Combinations_1Data GetDataLine(int itemANum, int itemBNum)
        {
            var compareA = string.Empty + itemANum + "." + itemBNum;
            var compareB = string.Empty + itemBNum + "." + itemANum;

            for (var i = 0; i < data.Length; i++)
            {
                // Surrounding spaces are trimmed from each row visited, updating the shared array,
                // so later lookups and the sequence name comparison see trimmed values.
                data[i].Combination = data[i].Combination.Trim(' ');

                if (data[i].Combination == compareA || data[i].Combination == compareB)
                {
                    return data[i];
                }
            }

            return null;
        }

        /// <summary>
        /// A linear scan that returns the first directory entry with the given number, or null.
        /// Combine instantiates the result.
        /// </summary>
        private GameObject GetItemFromDirectory(int itemnum)
        {
            foreach (var item in _itemDirectory)
            {
                if (item.ItemNum == itemnum)
                {
                    return item.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Called by name through Invoke, and loads whatever _sceneToLoad holds when it runs.
        /// </summary>
        void LoadCompleteScene()
        {
            EpisodeManager.Instance.LoadScene(_sceneToLoad, false);
        }

        /// <summary>
        /// Returns the first sequence whose SequenceName equals the combination string, or null
        /// when no name matches.
        /// </summary>
        private GameObject GetSequenceFromDirectory(string combination)
        {
            foreach (var item in _PNGSeqDirectory)
            {
                if (item.SequenceName == combination)
                {
                    return item.gameObject;
                }
            }

            return null;
        }
    }
}
