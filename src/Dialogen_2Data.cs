/*
 * Holds one Dialogen_2 row as twelve strings. Each is a private field serialized by Unity and
 * exposed through a get/set property with no other behaviour, and Dialogen_2 keeps the rows in its
 * dataArray.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores information about a single spreadsheet data row.
/// </summary>
[Serializable]
public class Dialogen_2Data
{
    /// <summary>
    /// Scene is stored as a string, as in Dialogen_1Data, so any numeric use needs parsing by the
    /// caller.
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
    /// The columns after comment differ from those in Dialogen_1Data, so rows of the two types
    /// cannot be swapped for each other even though their first eight fields match.
    /// </summary>
    [SerializeField] private string bruitage;
    [SerializeField] private string muziek;
    [SerializeField] private string bruitageopachtergrondambient;
    [SerializeField] private string bla;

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
    public string Bruitage
    {
        get { return bruitage; }
        set { bruitage = value; }
    }

    [ExposeProperty]
    public string Muziek
    {
        get { return muziek; }
        set { muziek = value; }
    }

    [ExposeProperty]
    public string Bruitageopachtergrondambient
    {
        get { return bruitageopachtergrondambient; }
        set { bruitageopachtergrondambient = value; }
    }

    /// <summary>
    /// Every setter, this one included, stores its value as given, and renaming a field loses saved
    /// data unless FormerlySerializedAs maps it.
    /// </summary>
    [ExposeProperty]
    public string Bla
    {
        get { return bla; }
        set { bla = value; }
    }
}
