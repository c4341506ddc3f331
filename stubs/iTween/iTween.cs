// Stand-in for the iTween tweening library: MoveBy and RotateTo driven by the Hashtable keys src/ passes
// ("x", "y", "z", "time", "delay", "easetype", "islocal", "space", "looptype"; keys in any case).
// Each tween is an iTween component on the moved object, advanced in its Update with Time.deltaTime and
// removed when done. Defaults: time 1 s, delay 0, easeOutExpo, no loop; MoveBy moves along the object's
// own axes unless "space" is world. When a tween starts, a running tween of the same kind on the object stops.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuint, easeOutQuint, easeOutQuad, easeInOutQuad, easeOutExpo }
    public enum LoopType { none, pingPong }

    enum Kind { MoveBy, RotateTo }

    Kind kind;
    Dictionary<string, object> args;
    float time = 1f, delay, elapsed, lastFraction;
    EaseType easeType = EaseType.easeOutExpo;
    LoopType loopType = LoopType.none;
    bool started, isLocal, worldSpace;
    Vector3 amount, rotateFrom, rotateTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Adds x/y/z to the object's position over time.</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.MoveBy);
    }

    /// <summary>Rotates the object to the Euler angles x/y/z (local with "islocal") over time; missing axes keep their angle.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.RotateTo);
    }

    static void Launch(GameObject target, Hashtable table, Kind kind)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in table)
            tween.args[e.Key.ToString()] = e.Value;
        tween.time = tween.Float("time", 1f);
        tween.delay = tween.Float("delay", 0f);
        tween.isLocal = tween.args.TryGetValue("islocal", out object local) && Convert.ToBoolean(local);
        tween.worldSpace = tween.args.TryGetValue("space", out object space) && string.Equals(space.ToString(), "world", StringComparison.OrdinalIgnoreCase);
        if (tween.args.TryGetValue("easetype", out object ease))
            tween.easeType = ease is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        if (tween.args.TryGetValue("looptype", out object loop))
            tween.loopType = loop is LoopType lt ? lt : (LoopType)Enum.Parse(typeof(LoopType), loop.ToString(), true);
        tween.amount = new Vector3(tween.Float("x", 0f), tween.Float("y", 0f), tween.Float("z", 0f));
    }

    float Float(string key, float fallback)
    {
        return args.TryGetValue(key, out object v) && v != null ? Convert.ToSingle(v) : fallback;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            Begin();
        }
        elapsed += dt;
        float t = time <= 0f ? 1f : elapsed / time;
        if (loopType == LoopType.pingPong) t = Mathf.PingPong(t, 1f);
        else t = Math.Min(1f, t);
        Apply(Ease(t));
        if (loopType == LoopType.none && t >= 1f) Destroy(this);
    }

    void Begin()
    {
        started = true;
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.started && other.kind == kind) Destroy(other);
        if (kind == Kind.RotateTo)
        {
            rotateFrom = isLocal ? transform.localEulerAngles : transform.eulerAngles;
            Vector3 goal = new Vector3(Float("x", rotateFrom.x), Float("y", rotateFrom.y), Float("z", rotateFrom.z));
            // Each axis turns the short way round.
            rotateTo = new Vector3(rotateFrom.x + Mathf.DeltaAngle(rotateFrom.x, goal.x),
                rotateFrom.y + Mathf.DeltaAngle(rotateFrom.y, goal.y), rotateFrom.z + Mathf.DeltaAngle(rotateFrom.z, goal.z));
        }
    }

    void Apply(float fraction)
    {
        if (kind == Kind.MoveBy)
        {
            Vector3 step = amount * (fraction - lastFraction);
            lastFraction = fraction;
            transform.position += worldSpace ? step : transform.rotation * step;
        }
        else
        {
            Vector3 euler = rotateFrom + (rotateTo - rotateFrom) * fraction;
            if (isLocal) transform.localEulerAngles = euler;
            else transform.eulerAngles = euler;
        }
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeInQuint: return Easing.InQuint(t);
            case EaseType.easeOutQuint: return Easing.OutQuint(t);
            case EaseType.easeOutQuad: return Easing.OutQuad(t);
            case EaseType.easeInOutQuad: return Easing.InOutQuad(t);
            case EaseType.easeOutExpo: return Easing.OutExpo(t);
            default: return t;
        }
    }
}
