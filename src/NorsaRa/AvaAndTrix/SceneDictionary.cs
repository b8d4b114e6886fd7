/*
 * Serializable pair linking a spreadsheet number to a scene asset reference.
 */
using UnityEngine;

namespace NorsaRa.AvaAndTrix {
    [System.Serializable]
    public struct SceneDictionary { 
        [SerializeField] public int SpreadsheetNum;
        [SerializeField] public Object scene;
    }
}
