// Stand-in for the LeanTween tweening library: the calls the game makes (move, moveLocal, moveY/Z,
// moveLocalX/Y, scale, rotate, rotateLocal, rotateAround(Local), alpha, textAlpha, value) with
// delay, ease, loops, ping-pong, from values, onUpdate/onComplete, pause and cancel. Tweens run
// for real: a hidden object kept across scene loads advances them every frame in scaled time
// (Time.deltaTime) and writes the value to the target. A tween whose target GameObject was
// destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine,
    easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc,
    easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, easeShake, punch, once, clamp, pingPong
}

/// <summary>One running tween; the setters return it so calls can be chained.</summary>
public class LTDescr
{
    internal enum Kind
    {
        Move, MoveLocal, MoveY, MoveZ, MoveLocalX, MoveLocalY, MoveAnchored, Scale, RotateLocal,
        RotateAround, RotateAroundLocal, Alpha, GraphicAlpha, TextAlpha, Value
    }

    static int lastId;

    internal Kind kind;
    internal GameObject target;
    internal Transform trans;
    internal Vector3 from, to, axis;
    internal bool hasFrom, started, paused, done;
    internal float time, delay, passed;
    internal Quaternion startRotation;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal LeanTweenType loopType = LeanTweenType.once;
    internal int loopCount = 1;      // passes left; a negative count loops forever
    internal int direction = 1;
    internal Action onComplete;
    internal Action<float> onUpdate;

    public int uniqueId { get; private set; }

    internal LTDescr(Kind kind, GameObject target, Vector3 to, float time)
    {
        this.kind = kind;
        this.target = target;
        this.trans = target != null ? target.transform : null;
        this.to = to;
        this.time = time;
        uniqueId = ++lastId;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
    /// <summary>
    /// Only the alpha of the color is kept and red, green and blue are ignored, while LeanTween's
    /// setFromColor stores the whole color.
    /// </summary>
    public LTDescr setFromColor(Color color) { from = new Vector3(color.a, 0f, 0f); hasFrom = true; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    public LTDescr setLoopPingPong()
    {
        loopType = LeanTweenType.pingPong;
        if (loopCount == 1) loopCount = -1;
        return this;
    }

    public LTDescr setLoopClamp()
    {
        loopType = LeanTweenType.clamp;
        if (loopCount == 1) loopCount = -1;
        return this;
    }

    /// <summary>Number of passes; for ping-pong each way counts as one pass. -1 loops forever.</summary>
    public LTDescr setLoopCount(int count)
    {
        if (loopType == LeanTweenType.once && count != 1) loopType = LeanTweenType.clamp;
        loopCount = count == 0 ? -1 : count;
        return this;
    }

    public LTDescr setRepeat(int count) { return setLoopCount(count); }

    public LTDescr pause() { paused = true; return this; }
    public LTDescr cancel() { done = true; return this; }

    /// <summary>Clears the settings (ease, delay, loops, from, callbacks); a stopped tween stays stopped.</summary>
    public LTDescr reset()
    {
        ease = LeanTweenType.linear;
        loopType = LeanTweenType.once;
        loopCount = direction = 1;
        delay = passed = 0f;
        hasFrom = started = paused = false;
        onComplete = null;
        onUpdate = null;
        return this;
    }

    // Returns false once the tween is over and must be dropped.
    internal bool Advance(float dt)
    {
        if (done) return false;
        if (target == null) { done = true; return false; }
        if (paused) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return true;
            dt = -delay;
            delay = 0f;
        }
        if (!started) Begin();
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        Apply(Ease(direction > 0 ? ratio : 1f - ratio));
        if (done) return false;   // canceled by an onUpdate
        if (ratio < 1f) return true;

        if (loopType != LeanTweenType.once && loopCount != 1)
        {
            if (loopCount > 0) loopCount--;
            passed = time > 0f ? passed - time : 0f;
            if (loopType == LeanTweenType.pingPong) direction = -direction;
            return true;
        }
        done = true;
        if (onComplete != null) onComplete();
        return false;
    }

    void Begin()
    {
        started = true;
        if (kind == Kind.RotateAround) startRotation = trans.rotation;
        if (kind == Kind.RotateAroundLocal) startRotation = trans.localRotation;
        if (hasFrom) return;
        switch (kind)
        {
            case Kind.Move: from = trans.position; break;
            case Kind.MoveLocal: from = trans.localPosition; break;
            case Kind.MoveY: from.x = trans.position.y; break;
            case Kind.MoveZ: from.x = trans.position.z; break;
            case Kind.MoveLocalX: from.x = trans.localPosition.x; break;
            case Kind.MoveLocalY: from.x = trans.localPosition.y; break;
            case Kind.MoveAnchored: from = ((RectTransform)trans).anchoredPosition3D; break;
            case Kind.Scale: from = trans.localScale; break;
            case Kind.RotateLocal: from = trans.localEulerAngles; break;
            case Kind.Alpha: from.x = LeanTween.GetAlpha(target); break;
            case Kind.GraphicAlpha: from.x = LeanTween.GetGraphicAlpha(target); break;
            case Kind.TextAlpha: from.x = LeanTween.GetTextAlpha(target); break;
        }
    }

    void Apply(float e)
    {
        Vector3 v = from + (to - from) * e;
        Vector3 p;
        switch (kind)
        {
            case Kind.Move: trans.position = v; break;
            case Kind.MoveLocal: trans.localPosition = v; break;
            case Kind.MoveY: p = trans.position; p.y = v.x; trans.position = p; break;
            case Kind.MoveZ: p = trans.position; p.z = v.x; trans.position = p; break;
            case Kind.MoveLocalX: p = trans.localPosition; p.x = v.x; trans.localPosition = p; break;
            case Kind.MoveLocalY: p = trans.localPosition; p.y = v.x; trans.localPosition = p; break;
            case Kind.MoveAnchored: ((RectTransform)trans).anchoredPosition3D = v; break;
            case Kind.Scale: trans.localScale = v; break;
            case Kind.RotateLocal: trans.localEulerAngles = v; break;
            case Kind.RotateAround: trans.rotation = Quaternion.AngleAxis(v.x, axis) * startRotation; break;
            case Kind.RotateAroundLocal: trans.localRotation = startRotation * Quaternion.AngleAxis(v.x, axis); break;
            case Kind.Alpha: LeanTween.SetAlpha(target, v.x); break;
            case Kind.GraphicAlpha: LeanTween.SetGraphicAlpha(target, v.x); break;
            case Kind.TextAlpha: LeanTween.SetTextAlpha(target, v.x); break;
        }
        if (onUpdate != null) onUpdate(v.x);
    }

    float Ease(float t)
    {
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
        const float c4 = 2f * Mathf.PI / 3f, c5 = 2f * Mathf.PI / 4.5f;
        // Each ease is a formula here; LeanTween itself takes punch and easeShake from fixed
        // animation curves, so those two only approximate its motion.
        switch (ease)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeInQuart: return Mathf.Pow(t, 4f);
            case LeanTweenType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
            case LeanTweenType.easeInQuint: return Mathf.Pow(t, 5f);
            case LeanTweenType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
            case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - Mathf.Pow(-2f * t + 2f, 5f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return c3 * t * t * t - c1 * t * t;
            case LeanTweenType.easeOutBack: return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeInOutBack:
                return t < 0.5f
                    ? (Mathf.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2)) / 2f
                    : (Mathf.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
            case LeanTweenType.easeInElastic:
                if (t <= 0f || t >= 1f) return t;
                return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * c4);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * c4) + 1f;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f
                    ? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * c5)) / 2f
                    : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * c5) / 2f + 1f;
            // Overshoots and settles on the end value.
            case LeanTweenType.easeSpring: return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * Mathf.Pow(1f - t, 2.2f);
            // Out to the full amount, back through the start to the opposite side, and home again.
            case LeanTweenType.easeShake: return Mathf.Sin(t * 2f * Mathf.PI);
            // A quick hit to the full amount that dies away and ends where it started.
            case LeanTweenType.punch: return Mathf.Sin(t * 4f * Mathf.PI) * (1f - t);
            default: return t;
        }
    }

    static float BounceOut(float t)
    {
        const float n1 = 7.5625f, d1 = 2.75f;
        if (t < 1f / d1) return n1 * t * t;
        if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
        if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
        t -= 2.625f / d1;
        return n1 * t * t + 0.984375f;
    }
}

/// <summary>Starts tweens; all of them are advanced by one hidden object.</summary>
public static class LeanTween
{
    /// <summary>
    /// An unbounded list: LeanTween keeps a fixed number of tween slots (400 unless init sets
    /// another) and reports when they run out, which never happens in this stub.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    // --- moves ---
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.Move, gameObject, to, time); }
    /// <summary>Moves a UI element's anchored position.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) { return Add(LTDescr.Kind.MoveAnchored, rectTrans.gameObject, to, time); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.MoveLocal, gameObject, to, time); }
    public static LTDescr moveY(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.MoveY, gameObject, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveZ(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.MoveZ, gameObject, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.MoveLocalX, gameObject, new Vector3(to, 0f, 0f), time); }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, gameObject, new Vector3(to, 0f, 0f), time); }

    // --- scale and rotation ---
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, gameObject, to, time); }
    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, rectTrans.gameObject, to, time); }
    /// <summary>Tweens the local euler angles to the given ones.</summary>
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { return Add(LTDescr.Kind.RotateLocal, gameObject, to, time); }
    /// <summary>Turns a UI element by the given angle (degrees) about its own z axis.</summary>
    public static LTDescr rotate(RectTransform rectTrans, float angle, float time) { return rotateAroundLocal(rectTrans.gameObject, Vector3.forward, angle, time); }
    /// <summary>Turns the object by the given degrees about a world-space axis.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr d = Add(LTDescr.Kind.RotateAround, gameObject, new Vector3(add, 0f, 0f), time);
        d.axis = axis;
        return d;
    }
    public static LTDescr rotateAround(RectTransform rectTrans, Vector3 axis, float add, float time) { return rotateAround(rectTrans.gameObject, axis, add, time); }
    /// <summary>Turns the object by the given degrees about an axis of its own (local) frame.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        LTDescr d = Add(LTDescr.Kind.RotateAroundLocal, gameObject, new Vector3(add, 0f, 0f), time);
        d.axis = axis;
        return d;
    }

    // --- alpha ---
    /// <summary>Fades the object and its children: UI graphics, canvas groups and renderers' materials.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time) { return Add(LTDescr.Kind.Alpha, gameObject, new Vector3(to, 0f, 0f), time); }
    /// <summary>Fades the UI graphic (Image...) on that element, or its CanvasGroup when it has no graphic.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return Add(LTDescr.Kind.GraphicAlpha, rectTrans.gameObject, new Vector3(to, 0f, 0f), time); }
    /// <summary>Fades the Text on that element.</summary>
    public static LTDescr textAlpha(RectTransform rectTrans, float to, float time) { return Add(LTDescr.Kind.TextAlpha, rectTrans.gameObject, new Vector3(to, 0f, 0f), time); }

    // --- plain values ---
    /// <summary>Tweens a number from one value to another; setOnUpdate receives it each frame.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(LTDescr.Kind.Value, gameObject, new Vector3(to, 0f, 0f), time).setFrom(new Vector3(from, 0f, 0f));
    }

    // --- control ---
    /// <summary>Stops the tween of that id on that object without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject, int uniqueId)
    {
        foreach (LTDescr d in tweens)
            if (d.uniqueId == uniqueId && d.target == gameObject) d.done = true;
    }

    /// <summary>Stops every tween on that object without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject) { tweens.ForEach(d => d.done |= d.target == gameObject); }

    static LTDescr Add(LTDescr.Kind kind, GameObject target, Vector3 to, float time)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr(kind, target, to, time);
        tweens.Add(d);
        return d;
    }

    internal static void Update(float dt)
    {
        // onComplete may start new tweens; they wait for the next frame.
        LTDescr[] now = tweens.ToArray();
        foreach (LTDescr d in now)
            if (!d.Advance(dt)) tweens.Remove(d);
    }

    // --- alpha helpers ---
    internal static float GetAlpha(GameObject go)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) return g.color.a;
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg != null) return cg.alpha;
        Renderer r = go.GetComponent<Renderer>();
        return r != null ? r.material.color.a : 1f;
    }

    internal static void SetAlpha(GameObject go, float a)
    {
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            foreach (Graphic g in t.gameObject.GetComponents<Graphic>()) { Color c = g.color; c.a = a; g.color = c; }
            foreach (CanvasGroup cg in t.gameObject.GetComponents<CanvasGroup>()) cg.alpha = a;
            foreach (Renderer r in t.gameObject.GetComponents<Renderer>()) { Color c = r.material.color; c.a = a; r.material.color = c; }
        }
    }

    internal static float GetGraphicAlpha(GameObject go)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) return g.color.a;
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        return cg != null ? cg.alpha : 1f;
    }

    internal static void SetGraphicAlpha(GameObject go, float a)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) { Color c = g.color; c.a = a; g.color = c; return; }
        CanvasGroup cg = go.GetComponent<CanvasGroup>();
        if (cg != null) cg.alpha = a;
    }

    internal static float GetTextAlpha(GameObject go)
    {
        Text t = go.GetComponent<Text>();
        return t != null ? t.color.a : 1f;
    }

    internal static void SetTextAlpha(GameObject go, float a)
    {
        Text t = go.GetComponent<Text>();
        if (t != null) { Color c = t.color; c.a = a; t.color = c; }
    }
}

/// <summary>The hidden object's component: advances every tween once a frame.</summary>
public class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update(Time.deltaTime);
    }
}
