// Working replacement for LeanTween: eased tweens of transforms, canvas groups and values, and timed sequences, advanced once a frame by game time.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Only these five eases exist here, while LeanTween's own LeanTweenType has many more, so code
/// naming any other ease does not compile against this enum.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInCubic,
    easeInOutSine,
    easeSpring
}

public class LTDescr
{
    internal Object owner;
    internal float time, delay, passed, last;
    internal Action begin;
    internal Action<float> apply;
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    int loops = 1, cycles;
    bool pingPong, backwards, started, completeOnStart;
    Action onComplete;
    internal Action<float> onUpdate;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        curve = easeCurve;
        return this;
    }

    public LTDescr setEaseOutQuad() => setEase(LeanTweenType.easeOutQuad);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);

    // Forth and back for ever.
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        loops = -1;
        return this;
    }

    // Runs the tween this many times from its start (-1: for ever).
    public LTDescr setRepeat(int repeat)
    {
        loops = repeat;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    // The completion callback runs as each run starts instead of at the end.
    public LTDescr setOnCompleteOnStart(bool isOn)
    {
        completeOnStart = isOn;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    float Ease(float x)
    {
        if (curve != null)
        {
            return curve.Evaluate(x);
        }
        switch (ease)
        {
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - x) * (1f - x);
            case LeanTweenType.easeInCubic:
                return x * x * x;
            case LeanTweenType.easeInOutSine:
                return 0.5f * (1f - MathF.Cos(MathF.PI * x));
            case LeanTweenType.easeSpring:
                // Overshoots and settles on 1.
                return (MathF.Sin(x * MathF.PI * (0.2f + 2.5f * x * x * x)) * MathF.Pow(1f - x, 2.2f) + x) * (1f + 1.2f * (1f - x));
            default:
                return x;
        }
    }

    // One frame; true when the tween is over (finished, or its object destroyed).
    internal bool Step(float dt)
    {
        if (owner == null)
        {
            return true;
        }
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0)
            {
                return false;
            }
            dt = -delay;
        }
        if (!started)
        {
            started = true;
            begin?.Invoke();
            if (completeOnStart)
            {
                onComplete?.Invoke();
            }
        }
        passed += dt;
        float r = time > 0 ? Math.Min(passed / time, 1f) : 1f;
        apply?.Invoke(Ease(backwards ? 1f - r : r));
        if (r < 1f)
        {
            return false;
        }
        cycles++;
        if (loops >= 0 && cycles >= loops)
        {
            if (!completeOnStart)
            {
                onComplete?.Invoke();
            }
            return true;
        }
        passed = time > 0 ? Math.Min(passed - time, time) : 0;
        if (pingPong)
        {
            backwards = !backwards;
        }
        else
        {
            last = 0;
            if (completeOnStart)
            {
                onComplete?.Invoke();
            }
        }
        return false;
    }
}

public class LTSeq
{
    readonly List<(float at, Action act)> items = new List<(float, Action)>();
    float cursor, elapsed, scale = 1f;
    int next;

    // Waits this many seconds before what is appended next.
    public LTSeq append(float delay)
    {
        cursor += delay;
        return this;
    }

    public LTSeq append(Action callback)
    {
        items.Add((cursor, callback));
        return this;
    }

    // Speed of the sequence's clock (2 = twice as fast).
    public LTSeq setScale(float timeScale)
    {
        scale = timeScale;
        return this;
    }

    internal bool Step(float dt)
    {
        elapsed += dt * scale;
        while (next < items.Count && items[next].at <= elapsed)
        {
            items[next++].act?.Invoke();
        }
        return next >= items.Count && elapsed >= cursor;
    }
}

public static class LeanTween
{
    /// <summary>
    /// Tweens go into a list that grows without limit, while LeanTween itself keeps a fixed-size
    /// pool set up by LeanTween.init and logs an error when that pool is full.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static readonly List<LTSeq> sequences = new List<LTSeq>();

    [ModuleInitializer]
    internal static void Hook()
    {
        Host.Tick += Update;
        Host.Resetting += () =>
        {
            tweens.Clear();
            sequences.Clear();
        };
    }

    // Tweens and sequences started during this step begin in the next frame.
    static void Update()
    {
        float dt = Time.deltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (Run(() => t.Step(dt)))
            {
                tweens.Remove(t);
            }
        }
        foreach (var s in sequences.ToArray())
        {
            if (Run(() => s.Step(dt)))
            {
                sequences.Remove(s);
            }
        }
    }

    // A callback that throws is logged and its tween dropped, as the frame goes on.
    static bool Run(Func<bool> step)
    {
        try
        {
            return step();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return true;
        }
    }

    static LTDescr Add(Object owner, float time, Action begin, Action<float> apply)
    {
        var d = new LTDescr { owner = owner, time = time, begin = begin, apply = apply };
        tweens.Add(d);
        return d;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return Add(gameObject, time, () => from = tr.localScale, e => tr.localScale = Vector3.LerpUnclamped(from, to, e));
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time) => Move(gameObject, to, time, 0, false);
    public static LTDescr moveY(GameObject gameObject, float to, float time) => Move(gameObject, to, time, 1, false);
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => Move(gameObject, to, time, 0, true);
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Move(gameObject, to, time, 1, true);

    static LTDescr Move(GameObject gameObject, float to, float time, int axis, bool local)
    {
        Transform tr = gameObject.transform;
        float from = 0;
        return Add(gameObject, time, () => from = (local ? tr.localPosition : tr.position)[axis], e =>
        {
            Vector3 p = local ? tr.localPosition : tr.position;
            p[axis] = Mathf.LerpUnclamped(from, to, e);
            if (local)
            {
                tr.localPosition = p;
            }
            else
            {
                tr.position = p;
            }
        });
    }

    // Turns by the eased share of `add` degrees about the object's own axis, frame by frame, so tweens on other axes combine.
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        LTDescr d = null;
        d = Add(gameObject, time, null, e =>
        {
            tr.localRotation = tr.localRotation * Quaternion.AngleAxis((e - d.last) * add, axis);
            d.last = e;
        });
        return d;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0;
        return Add(canvasGroup, time, () => from = canvasGroup.alpha, e => canvasGroup.alpha = Mathf.LerpUnclamped(from, to, e));
    }

    // Hands the eased value to setOnUpdate's callback each frame.
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, null, e => d.onUpdate?.Invoke(Mathf.LerpUnclamped(from, to, e)));
        return d;
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) =>
        Add(gameObject, delayTime, null, null).setOnComplete(callback);

    public static LTSeq sequence(bool initSequence)
    {
        var s = new LTSeq();
        sequences.Add(s);
        return s;
    }
}
