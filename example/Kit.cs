/*
 * Builds, in code, what a scene file would hold. Obj and Ui make plain or UI objects under an
 * optional parent. Add and Set take name, value pairs two at a time and hand each pair to
 * Host.Set. Button, Animate, Clip, Silence and Asset build widgets, animators, clips, silent audio
 * and ScriptableObjects from these.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>What a scene file would hold, made in code: objects, fields, wired buttons, clips, silent audio.</summary>
public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent with false keeps the local position, rotation and scale.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        // The RectTransform is given at creation, so the object never has a plain Transform.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields, given as name, value pairs.</summary>
    public static T Add<T>(this GameObject go, params object[] fields) where T : Component
    {
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        // Fields are read in pairs: an odd count throws IndexOutOfRangeException at fields[i + 1],
        // and a name that is not a string throws InvalidCastException.
        for (int i = 0; i < fields.Length; i += 2) Host.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    public static T Set<T>(this T target, params object[] fields)
    {
        // Returns the target so it can be chained after Add, as in Add<T>(...).Set(...).
        for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var go = Ui(name, parent, active);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // With a null handler the button has no listener, so the caller wires its own, as the IP
        // keys and the retry button do.
        if (onClick != null) Host.Wire(button.onClick, onClick);
        return button;
    }

    public static T Text<T>(string name, Transform parent, bool active = true) where T : Component => Ui(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Mono audio at 44100 samples per second; 0.3 s gives 13230 samples, and the int cast
    /// truncates any fraction.
    /// </summary>
    public static AudioClip Silence(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static Animator Animate(GameObject go, params AnimationClip[] clips)
    {
        // Goes through Add, so an Animator already on the object is kept and only its controller
        // is replaced.
        var animator = go.Add<Animator>();
        animator.runtimeAnimatorController = Host.Controller(clips);
        return animator;
    }

    public static AnimationClip Clip(string name, float length, params (float, string)[] events) => Host.Clip(name, length, events);

    public static T Asset<T>(string name, params object[] fields) where T : ScriptableObject
    {
        // Sets the asset's name before the field pairs are applied through Set.
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset.Set(fields);
    }

    public static List<T> List<T>(params T[] items) => new List<T>(items);
}
