/*
 * One row of a Dialogen_1 sheet, with fourteen string columns including scene. Each column is a
 * private field that Unity serializes, plus a property that only gets or sets it. Dialogen_1 keeps
 * an array of these rows.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores information about a single spreadsheet data row.
/// </summary>
[Serializable]
public class Dialogen_1Data
{
    /// <summary>
    /// Scene is text here, not an int as in DialogenData, so code that needs a number has to parse
    /// it and handle a null or non-numeric value itself.
    /// </summary>
    [SerializeField] private string scene;
    [SerializeField] private string actor;
    [SerializeField] private string trigger;
    [SerializeField] private string frame;
    [SerializeField] private string filename;
    [SerializeField] private string timestamp;
    [SerializeField] private string text;
    [SerializeField] private string comment;
    /// <summary>
    /// The numbered columns, such as comment2, bruitage2 and bruitage3, are separate fields with no
    /// link to their unnumbered counterparts, and nothing copies or merges them.
    /// </summary>
    [SerializeField] private string comment2;
    [SerializeField] private string bruitage;
    [SerializeField] private string bruitage2;
    [SerializeField] private string codemuziek1;
    [SerializeField] private string bruitage3;
    [SerializeField] private string experimenten;

    /// <summary>
    /// The properties do no trimming, parsing or null checks.
    /// </summary>
    [ExposeProperty]
    public string Scene 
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

    [ExposeProperty]
    public string Comment
    {
        get { return comment; }
        set { comment = value; }
    }

    [ExposeProperty]
    public string Comment2
    {
        get { return comment2; }
        set { comment2 = value; }
    }

    [ExposeProperty]
    public string Bruitage
    {
        get { return bruitage; }
        set { bruitage = value; }
    }

    [ExposeProperty]
    public string Bruitage2
    {
        get { return bruitage2; }
        set { bruitage2 = value; }
    }

    [ExposeProperty]
    public string Codemuziek1
    {
        get { return codemuziek1; }
        set { codemuziek1 = value; }
    }

    [ExposeProperty]
    public string Bruitage3
    {
        get { return bruitage3; }
        set { bruitage3 = value; }
    }

    /// <summary>
    /// Unity saves these by field name, so renaming experimenten or any other field drops its
    /// stored value unless FormerlySerializedAs keeps the old name.
    /// </summary>
    [ExposeProperty]
    public string Experimenten
    {
        get { return experimenten; }
        set { experimenten = value; }
    }
}
