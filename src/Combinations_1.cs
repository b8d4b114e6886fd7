using System;
using UnityEngine;

/// <summary>
/// Provides a container for all spreadsheet data.
/// 
/// <note type="note">
/// The asset data is stored as statically initialized ScriptableObject data.
/// </note> 
/// </summary>
[Serializable]
public class Combinations_1 : ScriptableObject
{
    /// <summary>
    /// Gets or sets an array of spreadsheet data rows.
    /// </summary>
    /// <value>
    /// The data array.
    /// </value>
    public Combinations_1Data[] dataArray;

    /// <summary>
    /// Gets or sets the name of the spreadsheet.
    /// </summary>
    /// <value>
    /// The name of the spreadsheet.
    /// </value>
    [SerializeField, HideInInspector]
    public string sheetName = string.Empty;

    /// <summary>
    /// Gets or sets the name of the worksheet.
    /// </summary>
    /// <value>
    /// The name of the worksheet.
    /// </value>
    [SerializeField, HideInInspector]
    public string worksheetName = string.Empty;

    // ------------------------------------------------------------------------
    // SheetName
    // ------------------------------------------------------------------------
    /// <summary>
    /// Gets or sets the name of the source spreadsheet.
    /// </summary>
    /// <value>
    /// The name of the source spreadsheet.
    /// </value>
    [ExposeProperty]
    public string SheetName
    {
        // The property and sheetName are the same storage; setting either changes both.
        get { return sheetName; }
        set { sheetName = value; }
    }

    // ------------------------------------------------------------------------
    // WorksheetName
    // ------------------------------------------------------------------------
    /// <summary>
    /// Gets or sets the name of the source worksheet.
    /// </summary>
    /// <value>
    /// The name of the source worksheet.
    /// </value>
    [ExposeProperty]
    public string WorksheetName
    {
        // Wraps worksheetName the same way; both start as empty strings.
        get { return worksheetName; }
        set { worksheetName = value; }
    }

    // ------------------------------------------------------------------------
    // OnEnable()
    // ------------------------------------------------------------------------
    /// <summary>
    /// This function is called when the scriptable object is loaded.
    /// </summary>
    void OnEnable()
    {
        // OnEnable runs when the asset is loaded or created, so readers can loop over dataArray
        // without a null check.
        if (dataArray == null)
        {
            // A zero-length array: Length is 0 and foreach does nothing.
            dataArray = new Combinations_1Data[0];
        }
    }
}
