/*
 * Resolves what happens when one experiment item is dropped on another, using the rows of a data
 * sheet. Combine finds the row for the two item numbers in either order and follows a redirect
 * named in its Description. It then acts on the row's Result: "succes" picks an end scene, "fail
 * N" picks a failure scene, "<item> fail" spawns an item and fails, and any other result spawns
 * the combined item. The Destroy column decides which inputs are removed and how slots are handed
 * over. Afterwards either a PNG sequence takes over, or the chosen scene loads three seconds
 * later. Combine is static but works through Instance, so Awake must have run first.
 */
using System.Collections.Generic;
using System.Linq;
using RalviTra.IxneRia.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace NorsaRa.AvaAndTrix
{
    public class ItemCombinations_3 : MonoBehaviour
    {
        public static ItemCombinations_3 Instance;
        
        /// <summary>
        /// Read by ExperimentItem.OnMouseDown to allow dragging, and set by
        /// ExceptionExperimentScene.StartExperiment.
        /// </summary>
        public bool ExperimentUnlocked = false;
        
        [FormerlySerializedAs("AnimSheet")] [SerializeField] private Animations _animSheet;
        
        /// <summary>
        /// Shared static table from the sheet; GetDataLine trims each row's Combination in place.
        /// </summary>
        private static AnimationsData[] _data;
        
        [FormerlySerializedAs("ItemDirectory")] [SerializeField] private List<ExperimentItem> _itemDirectory = new List<ExperimentItem>();
        [FormerlySerializedAs("PNGSeqDirectory")] [SerializeField] private List<PNGSequence> _PNGSeqDirectory = new List<PNGSequence>(); 
        
        /// <summary>
        /// Paired by index with _endscenesUnity: the position of a key such as "succes" or "fail 2"
        /// here picks the scene name at the same position there. A missing key gives IndexOf -1,
        /// and the list indexer then throws.
        /// </summary>
        [FormerlySerializedAs("endscenesXML")] [SerializeField] private List<string> _endscenesXML = new List<string>(); 
        [FormerlySerializedAs("endscenesUnity")] [SerializeField] private List<string> _endscenesUnity = new List<string>(); 
        
        /// <summary>
        /// Cleared at the start of each Combine, then read later by LoadCompleteScene or passed to
        /// a PNG sequence.
        /// </summary>
        private string _sceneToLoad = string.Empty;

        void Awake()
        {
            Instance = this;
            _data = _animSheet.dataArray;
        }
        /// <summary>
        /// ExperimentItem.OnMouseUp passes the item dropped on as A and the dragged item as B.
        /// </summary>
        public static void Combine(ExperimentItem A, ExperimentItem B)
        {
            Debug.Log("Combining " + A.ItemNum + " and " + B.ItemNum);
            GameObject combinedItem = null;
            AnimationsData dataLine = GetDataLine(A.ItemNum, B.ItemNum);
            // Clearing stops a row without an end scene from loading the scene of an earlier
            // combination.
            Instance._sceneToLoad = string.Empty;

            if (dataLine != null)
            {
                //check if FROM
                if (dataLine.Description.Length > 0 && dataLine.Description[0] == '>')
                {
                    // A Description such as ">3.7" redirects to the row for items 3 and 7; only
                    // one redirect is followed.
                    var fromValue = dataLine.Description.Substring(1);
                    dataLine = GetDataLine(
                        int.Parse(fromValue.Split('.')[0]), 
                        int.Parse(fromValue.Split('.')[1])
                        );
                }
                
                var lineAction = dataLine.Action.ToLower();
                // The action is compared lower-cased, so any capitalisation of "png sequence"
                // matches.
                var playPNGSequence = lineAction == "png sequence";
                
                var spawnTransform = A.transform;
                var result = dataLine.Result.ToLower();
                // The result splits into words: "fail 2" becomes ["fail","2"] and "12 fail"
                // becomes ["12","fail"].
                var resultCommands = result.Split(' ');
                var destroy = dataLine.Destroy;
                // find where which item is item A or is item B in the line
                var containsItem1 = int.Parse(dataLine.Combination.Split('.')[0]);
                // A redirect to a row naming neither item keeps the order of the row that was found.
                if (A.ItemNum != containsItem1 && B.ItemNum != containsItem1)
                {
                    // Takes the order from the row found for the dropped pair itself.
                    containsItem1 = int.Parse(GetDataLine(A.ItemNum, B.ItemNum).Combination.Split('.')[0]);
                }
                var firstItem = A.ItemNum == containsItem1 ? A : B;
                var secondItem = (A.ItemNum == containsItem1) ? B : A;
                GameObject otherItem = null;
                
                // Must be the whole result, spelled as written, to count as a success.
                if (result == "succes")
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);
                    Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf("succes")];
                    if (destroy == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if (destroy == "Destroy A")
                    {
                        Destroy(A.gameObject);
                    }
                    else if (destroy == "Destroy B")
                    {
                        Destroy(B.gameObject);
                    }
                    
                }
                else if(resultCommands[0] == "fail" || (resultCommands.Length > 1 && resultCommands[1] == "fail"))
                {
                    PlayerPrefs.SetInt("restartExperiment", 1);
                    if (resultCommands[0] == "fail")
                    {
                        // "fail 2" looks up the key "fail 2" in _endscenesXML.
                        int failureNum = int.Parse(resultCommands[1]);
                        
                        Debug.Log("Failure scene " + failureNum);
                        Instance._sceneToLoad = Instance._endscenesUnity[Instance._endscenesXML.IndexOf("fail " + failureNum)];
                    }
                    else
                    {
                        
                        // For "12 fail", item 12 is spawned at A's position and parent and the
                        // experiment still counts as failed; the new item gets no slot here.
                        GameObject combinationItem = Instance.GetItemFromDirectory(int.Parse(resultCommands[0])); 
                        if (combinationItem == null)
                        {
                            Debug.LogError("Target combination item not found in the directory. " + resultCommands[0]);
                            return;
                        }
                        combinedItem = Instantiate(combinationItem, A.transform.position, A.transform.rotation);
                        combinedItem.transform.parent = A.transform.parent;
                    }

                    if (destroy == "Destroy Both")
                    {
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if(destroy == "Destroy A")
                    {
                        Destroy(A.gameObject);
                        // otherItem is the surviving input, handed to the PNG sequence.
                        otherItem = B.gameObject;
                    }
                    else if (destroy == "Destroy B")
                    {
                        Destroy(B.gameObject);
                        otherItem = A.gameObject;
                    }
                }
                else
                {
                    // Keeps only digits and joins them: "item12" gives 12, and a result with no
                    // digits makes int.Parse throw FormatException.
                    int combinationNum = int.Parse(new string(resultCommands[0].Where(char.IsDigit).ToArray()));
                    
                    Debug.Log("Combine into item " + combinationNum);
                    GameObject prefabItem = Instance.GetItemFromDirectory(combinationNum); 
                    if (prefabItem == null)
                    {
                        Debug.LogError("Target combination item not found in the directory. " + combinationNum);
                        return;
                    }
                    combinedItem = Instantiate(prefabItem, A.transform.position, A.transform.rotation);
                    combinedItem.transform.parent = A.transform.parent;

                    
                    
                    if (destroy == "Destroy Both")
                    {
                        // The new item takes A's slot and B's slot is emptied, showing its
                        // placeholder.
                        combinedItem.GetComponent<ExperimentItem>().Slot = A.Slot;
                        A.Slot.SetItem(combinedItem);
                        B.Slot.SetItem(null);
                        
                        Destroy(A.gameObject);
                        Destroy(B.gameObject);
                    }
                    else if(destroy == "Destroy A")
                    {
                        combinedItem.GetComponent<ExperimentItem>().Slot = firstItem.Slot;
                        spawnTransform = combinedItem.transform;
                
                        // After these three calls firstItem's slot holds the combined item and
                        // secondItem keeps its own; both placeholders end hidden.
                        secondItem.Slot.SetItem(combinedItem);
                        firstItem.Slot.SetItem(combinedItem);
                        secondItem.Slot.SetItem(secondItem.gameObject);
                        
                        // Both pieces tween into their slots over 0.2 seconds, which also returns
                        // a dragged secondItem from where it was dropped.
                        secondItem.transform.DOMove(secondItem.Slot.transform.position, 0.2f);
                        combinedItem.transform.DOMove(
                            combinedItem.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);
                        
                        otherItem = secondItem.gameObject;
                        Destroy(firstItem.gameObject);
                        Debug.Log("Destroying A, otheritem: " + otherItem.name);
                    }
                    else if (destroy == "Destroy B")
                    {
                        // The mirror of the case above: the new item takes secondItem's slot and
                        // firstItem keeps its own.
                        combinedItem.GetComponent<ExperimentItem>().Slot = secondItem.Slot;

                        secondItem.Slot.SetItem(combinedItem);
                        firstItem.Slot.SetItem(firstItem.gameObject);
                        
                        firstItem.transform.DOMove(firstItem.Slot.transform.position, 0.2f);
                        combinedItem.transform.DOMove(
                        	combinedItem.GetComponent<ExperimentItem>().Slot.transform.position, 0.2f);
                        
                        otherItem = firstItem.gameObject;
                        Destroy(secondItem.gameObject);
                        Debug.Log("Destroying B("+secondItem.name+"), otheritem: " + otherItem.name);
                    }
                }
                
                
                if (playPNGSequence)
                {
                    // Sequences are matched by the row's trimmed Combination, such as "4.9". If
                    // none matches, nothing plays and no scene is scheduled, because the else
                    // branch is skipped.
                    GameObject sequence = Instance.GetSequenceFromDirectory(dataLine.Combination);
                    if(sequence)
                    {
                        var sequenceObj = Instantiate(Instance.GetSequenceFromDirectory(dataLine.Combination), spawnTransform.position, spawnTransform.rotation);
                        // The sequence receives the combined item (or A if none was made), the
                        // scene to load, and the survivor, so loading the scene is then up to the
                        // sequence.
                        sequenceObj.GetComponent<PNGSequence>().Play(combinedItem == null ? A.gameObject : combinedItem, Instance._sceneToLoad, otherItem);
                    }
                }
                else if(Instance._sceneToLoad != string.Empty)
                {
                    // Invoked by method name on Instance, loading the chosen scene after three
                    // seconds.
                    Instance.Invoke("LoadCompleteScene", 3);
                }
                
                if(dataLine.Donder != string.Empty)
                {
                    // The text line is spoken only if a GUIFunctions instance exists, but the clip
                    // in Bla plays whenever both columns are non-empty.
                    if (GUIFunctions.Instance)
                    {
                        DonderSpeaker_3.Speak(dataLine.Donder);
                    }

                    if (dataLine.Bla != string.Empty)
                    {
                        DonderSpeaker_3.SpeakClip(dataLine.Bla);
                    }
                }
                Debug.Log("Combination found: " + dataLine.Result);
            }
            else
            {
                // No row for this pair: the dragged item tweens back into its slot.
                B.transform.DOMove(B.Slot.transform.position, 0.2f);
                Debug.Log("nothing found");
            } 
        }

        private static AnimationsData GetDataLine(int itemANum, int itemBNum)
        {
            // Both orders are built, so items 3 and 7 match a row written "3.7" or "7.3"; the
            // first matching row wins.
            string combinationA = string.Empty+itemANum+"." +itemBNum;
            string combinationB = string.Empty+itemBNum+"." +itemANum;
            for (int l = 0; l < _data.Length; l++)
            {
                // Trims in place, changing the shared table for later lookups.
                _data[l].Combination = _data[l].Combination.Trim(' ');
                if ((_data[l].Combination == combinationA)
                    || (_data[l].Combination == combinationB))
                {
                    return _data[l];
                }
            }
            return null;
        }

        private GameObject GetItemFromDirectory(int itemnum)
        {
            // Returns the first directory entry with the number; callers instantiate it rather
            // than moving it.
            foreach(var item in _itemDirectory)
            {
                if(item.ItemNum == itemnum)
                {
                    return item.gameObject;
                }
            }

            return null;
        }

        private void LoadCompleteScene()
        {
            // Passes false as the second argument to EpisodeManager.LoadScene, with the scene
            // chosen by the last Combine.
            EpisodeManager.Instance.LoadScene(_sceneToLoad, false);
        }
        
        private GameObject GetSequenceFromDirectory(string combination)
        {
            foreach(var item in _PNGSeqDirectory)
            {
                // Needs an exact match between SequenceName and the combination string, so "4.9"
                // does not match a sequence named "9.4".
                if(item.SequenceName == combination)
                {
                    return item.gameObject;
                }
            }

            return null;
        }
    }
}
