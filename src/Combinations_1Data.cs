/*
 * Holds one row of a Combinations_1 sheet as seven strings. Unity serializes the private fields,
 * and each public property only returns or replaces its field, so the row has no logic of its own.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores information about a single spreadsheet data row.
/// </summary>
[Serializable]
public class Combinations_1Data
{
    /// <summary>
    /// Field names are the serialized keys, so renaming one makes rows already saved in assets lose
    /// that column unless FormerlySerializedAs maps the old name.
    /// </summary>
    [SerializeField] private string combination;
    [SerializeField] private string description;
    [SerializeField] private string action;
    [SerializeField] private string result;
    [SerializeField] private string destroy;
    [SerializeField] private string donder;
    [SerializeField] private string bla;

    [ExposeProperty]
    public string Combination 
    {
        get { return combination; }
        set { combination = value; }
    }

    [ExposeProperty]
    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    [ExposeProperty]
    public string Action
    {
        get { return action; }
        set { action = value; }
    }

    [ExposeProperty]
    public string Result
    {
        get { return result; }
        set { result = value; }
    }

    [ExposeProperty]
    public string Destroy
    {
        get { return destroy; }
        set { destroy = value; }
    }

    [ExposeProperty]
    public string Donder
    {
        get { return donder; }
        set { donder = value; }
    }

    /// <summary>
    /// A row made with new starts with every field null until it is set or loaded.
    /// </summary>
    [ExposeProperty]
    public string Bla
    {
        get { return bla; }
        set { bla = value; }
    }
}
