// Stand-in for the LeanTween tweening library: the tweens src/ starts (value, move, moveLocal, scale,
// scaleX, alpha, delayedCall) and cancel. Tweens run over frames, advanced with Time.deltaTime by a hidden
// MonoBehaviour that is created on first use and survives scene loads. A tween whose target object is
// destroyed is dropped without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenDriver driver;

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, new Vector3(from, 0, 0), new Vector3(to, 0, 0), null, null);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    /// <summary>Moves a UI element's anchoredPosition3D.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(rectTrans.gameObject, time, Vector3.zero, to, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, Vector3.zero, to, () => t.localPosition, v => t.localPosition = v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, Vector3.zero, to, () => t.localScale, v => t.localScale = v);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, Vector3.zero, new Vector3(to, 0, 0), () => new Vector3(t.localScale.x, 0, 0),
            v => { Vector3 s = t.localScale; s.x = v.x; t.localScale = s; });
    }

    /// <summary>Fades the alpha of the UI graphic (Image, Text, RawImage) on the element.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        UnityEngine.UI.Graphic graphic = rectTrans.GetComponent<UnityEngine.UI.Graphic>();
        return Add(rectTrans.gameObject, time, Vector3.zero, new Vector3(to, 0, 0),
            () => new Vector3(graphic != null ? graphic.color.a : to, 0, 0),
            v => { if (graphic != null) { Color c = graphic.color; c.a = v.x; graphic.color = c; } });
    }

    /// <summary>Calls the action once after delayTime seconds.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, 0f, Vector3.zero, Vector3.zero, null, null).setDelay(delayTime).setOnComplete(callback);
    }

    /// <summary>Stops every tween on the object; their completion callbacks do not run.</summary>
    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(x => x.hasTarget && ReferenceEquals(x.target, gameObject));
    }

    static LTDescr Add(GameObject target, float time, Vector3 from, Vector3 to, Func<Vector3> getStart, Action<Vector3> apply)
    {
        if (driver == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTweenDriver>();
        }
        LTDescr d = new LTDescr { target = target, hasTarget = target is object, time = time, from = from, to = to, getStart = getStart, apply = apply };
        tweens.Add(d);
        return d;
    }

    /// <summary>Advances all tweens by dt; called once per frame by the driver.</summary>
    internal static void Update(float dt)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue; // cancelled by an earlier callback this frame
            bool done = d.hasTarget && d.target == null;
            if (!done)
                done = d.Advance(dt);
            if (done) tweens.Remove(d);
        }
    }
}

/// <summary>The hidden object's component that advances LeanTween every frame.</summary>
internal class LeanTweenDriver : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update(Time.deltaTime);
    }
}
