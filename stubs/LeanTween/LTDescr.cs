// Stand-in for LeanTween's LTDescr: one running tween and its fluent settings. A tween interpolates a
// Vector3 (value tweens use x) from a start read when its delay ends to an end value, and is advanced
// each frame by LeanTween's driver.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal Func<Vector3> getStart;
    internal Action<Vector3> apply;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal bool started;
    LeanTweenType ease = LeanTweenType.linear;
    Action<float> onUpdate;
    Action<object> onComplete;
    bool onCompleteOnStart;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete == null ? null : new Action<object>(_ => onComplete()); return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { this.onComplete = onComplete; return this; }
    /// <summary>With true, the completion callback runs when the tween starts (after its delay) instead of at its end.</summary>
    public LTDescr setOnCompleteOnStart(bool onCompleteOnStart) { this.onCompleteOnStart = onCompleteOnStart; return this; }

    /// <summary>Advances by dt seconds; returns true when the tween has finished.</summary>
    internal bool Advance(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            started = true;
            if (getStart != null) from = getStart();
            if (onCompleteOnStart && onComplete != null) onComplete(null);
        }
        passed += dt;
        float t = time <= 0f ? 1f : Math.Min(1f, passed / time);
        float e = Ease(ease, t);
        Vector3 v = from + (to - from) * e;
        if (apply != null) apply(v);
        if (onUpdate != null) onUpdate(v.x);
        if (t < 1f) return false;
        if (!onCompleteOnStart && onComplete != null) onComplete(null);
        return true;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return Easing.OutQuad(t);
            case LeanTweenType.easeOutCubic: return Easing.OutCubic(t);
            case LeanTweenType.easeOutQuart: return Easing.OutQuart(t);
            case LeanTweenType.easeInQuart: return Easing.InQuart(t);
            case LeanTweenType.easeInSine: return Easing.InSine(t);
            case LeanTweenType.easeOutSine: return Easing.OutSine(t);
            case LeanTweenType.easeInOutSine: return Easing.InOutSine(t);
            case LeanTweenType.easeOutCirc: return Easing.OutCirc(t);
            case LeanTweenType.easeOutBack: return Easing.OutBack(t);
            case LeanTweenType.easeOutElastic: return Easing.OutElastic(t);
            default: return t;
        }
    }
}
