// Replacement for iTween (the global class iTween): scale, rotate, move, punch, shake and fade
// tweens that really change their GameObject over frames in scaled time, with the Hashtable keys
// the scripts pass (time, delay, easetype, looptype, oncomplete sent by name to oncompletetarget or
// the target, scale, rotation, z). A new tween of the same kind on an object replaces the old one;
// a punch or shake replaced goes back to its rest first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween
{
    private GameObject _target;
    private string _kind;
    private float _time = 1f, _delay, _elapsed;
    private string _ease = "easeoutexpo";
    private bool _loop, _begun, _done, _raw;
    private string _onComplete;
    private GameObject _onCompleteTarget;
    private Action _begin;
    private Action<float> _apply;

    private static List<iTween> _tweens = new List<iTween>();

    static iTween()
    {
        Engine.FrameUpdate += Update;
    }

    internal static void Clear() => _tweens = new List<iTween>();

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>The apply action gets the eased progress, or the plain one for punches and shakes (raw).</summary>
    private static void Add(GameObject target, string kind, Hashtable args, Action begin, Action<float> apply, bool raw = false)
    {
        foreach (var old in _tweens.Where(t => t._target == target && t._kind == kind && !t._done))
        {
            // A punch or shake cut short first returns to where it began, so the new one starts from rest.
            if (old._raw && old._begun) old._apply(1);
            old._done = true;
        }
        var tween = new iTween { _target = target, _kind = kind, _begin = begin, _apply = apply, _raw = raw };
        if (args["time"] != null) tween._time = Convert.ToSingle(args["time"]);
        if (args["delay"] != null) tween._delay = Convert.ToSingle(args["delay"]);
        if (args["easetype"] != null) tween._ease = args["easetype"].ToString().ToLowerInvariant();
        tween._loop = (args["looptype"] as string) == "loop";
        tween._onComplete = args["oncomplete"] as string;
        tween._onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        _tweens.Add(tween);
    }

    private float Eased(float t)
    {
        switch (_ease)
        {
            case "linear": return t;
            case "easeinoutcubic": return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
            default: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
        }
    }

    private static void Update()
    {
        foreach (var t in _tweens.ToList())
        {
            if (!t._target) t._done = true;
            if (t._done) continue;
            t._elapsed += Time.deltaTime;
            if (t._elapsed < t._delay) continue;
            if (!t._begun)
            {
                t._begun = true;
                t._begin();
            }
            float p = t._time <= 0 ? 1 : Math.Min(1, (t._elapsed - t._delay) / t._time);
            t._apply(t._raw ? p : t.Eased(p));
            if (p < 1) continue;
            if (t._loop)
            {
                t._elapsed = t._delay;
                continue;
            }
            t._done = true;
            if (t._onComplete != null && t._onCompleteTarget)
                foreach (var mb in t._onCompleteTarget.GetComponents<MonoBehaviour>()) Engine.Call(mb, t._onComplete);
        }
        _tweens.RemoveAll(t => t._done);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 start = default, end = (Vector3)args["scale"];
        Add(target, "scale", args, () => start = target.transform.localScale, p => target.transform.localScale = Vector3.LerpUnclamped(start, end, p));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Vector3 start = default, end = (Vector3)args["rotation"];
        Add(target, "rotate", args, () => start = target.transform.eulerAngles, p => target.transform.eulerAngles = Vector3.LerpUnclamped(start, end, p));
    }

    public static void MoveAdd(GameObject target, Vector3 amount, float time)
    {
        Vector3 start = default;
        Add(target, "move", Hash("time", time), () => start = target.transform.position, p => target.transform.position = start + amount * p);
    }

    public static void PunchRotation(GameObject target, Vector3 amount, float time) => PunchRotation(target, Hash("amount", amount, "time", time));

    /// <summary>Swings the rotation out by the amount and back, dying out, ending where it began.</summary>
    public static void PunchRotation(GameObject target, Hashtable args)
    {
        var amount = args["amount"] is Vector3 v ? v : new Vector3(0, 0, args["z"] != null ? Convert.ToSingle(args["z"]) : 0);
        Vector3 start = default;
        Add(target, "punchrotation", args, () => start = target.transform.localEulerAngles,
            p => target.transform.localEulerAngles = start + amount * ((1 - p) * Mathf.Sin(p * 2 * Mathf.PI)), true);
    }

    /// <summary>Shakes the rotation at random within the amount, less and less, ending where it began.</summary>
    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        Vector3 start = default;
        Add(target, "shakerotation", Hash("time", time), () => start = target.transform.localEulerAngles,
            p => target.transform.localEulerAngles = p >= 1 ? start : start + new Vector3(
                UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)) * (1 - p), true);
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        var renderers = target.GetComponentsInChildren<SpriteRenderer>(true);
        float[] start = null;
        Add(target, "fade", Hash("time", time), () => start = renderers.Select(r => r.color.a).ToArray(),
            p => SetAlpha(renderers, i => start[i] + (alpha - start[i]) * p));
    }

    /// <summary>Starts at the given alpha and fades back to the alpha the renderers had.</summary>
    public static void FadeFrom(GameObject target, float alpha, float time)
    {
        var renderers = target.GetComponentsInChildren<SpriteRenderer>(true);
        var end = renderers.Select(r => r.color.a).ToArray();
        SetAlpha(renderers, i => alpha);
        Add(target, "fade", Hash("time", time), () => { }, p => SetAlpha(renderers, i => alpha + (end[i] - alpha) * p));
    }

    private static void SetAlpha(SpriteRenderer[] renderers, Func<int, float> alpha)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            var c = renderers[i].color;
            renderers[i].color = new Color(c.r, c.g, c.b, alpha(i));
        }
    }
}
