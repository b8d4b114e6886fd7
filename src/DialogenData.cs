/*
 * Holds one Dialogen row: an int scene plus seven string columns, each a private serialized field
 * wrapped in a plain get/set property. Dialogen stores these rows in its dataArray.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores information about a single spreadsheet data row.
/// </summary>
[Serializable]
public class DialogenData
{
    /// <summary>
    /// Unlike in Dialogen_1Data and Dialogen_2Data, scene is an int here, so a newly made row reads
    /// 0 rather than null and compares as a number.
    /// </summary>
    [SerializeField] private int scene;
    [SerializeField] private string actor;
    [SerializeField] private string trigger;
    [SerializeField] private string frame;
    [SerializeField] private string filename;
    [SerializeField] private string timestamp;
    [SerializeField] private string text;
    [SerializeField] private string comment;

    [ExposeProperty]
    public int Scene 
    {
        get { return scene; }
        set { scene = value; }
    }

    [ExposeProperty]
    public string Actor
    {
        get { return actor; }
        set { actor = value; }
    }

    [ExposeProperty]
    public string Trigger
    {
        get { return trigger; }
        set { trigger = value; }
    }

    [ExposeProperty]
    public string Frame
    {
        get { return frame; }
        set { frame = value; }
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
    /// Renaming any field here loses its saved value in existing assets, since Unity keys
    /// serialized data by field name.
    /// </summary>
    [ExposeProperty]
    public string Comment
    {
        get { return comment; }
        set { comment = value; }
    }
}
