/*
 * Holds a Donder_2 row with the same six string columns as DonderData and Donder_1Data, each a
 * serialized private field wrapped in a plain get/set property.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores information about a single spreadsheet data row.
/// </summary>
[Serializable]
public class Donder_2Data
{
    /// <summary>
    /// Scene is a string, so a numeric scene must be parsed by the caller, and an unset row leaves
    /// it null.
    /// </summary>
    [SerializeField] private string scene;
    [SerializeField] private string wanneer;
    [SerializeField] private string filename;
    [SerializeField] private string timestamp;
    [SerializeField] private string text;
    [SerializeField] private string comment;

    [ExposeProperty]
    public string Scene 
    {
        get { return scene; }
        set { scene = value; }
    }

    [ExposeProperty]
    public string Wanneer
    {
        get { return wanneer; }
        set { wanneer = value; }
    }

    [ExposeProperty]
    public string Filename
    {
        get { return filename; }
        set { filename = value; }
    }

    [ExposeProperty]
    public string Timestamp
    {
        get { return timestamp; }
        set { timestamp = value; }
    }

    [ExposeProperty]
    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    /// <summary>
    /// No setter checks its input, and renaming a field loses stored values.
    /// </summary>
    [ExposeProperty]
    public string Comment
    {
        get { return comment; }
        set { comment = value; }
    }
}
