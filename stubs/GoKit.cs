// Stand-in for the GoKit tween library (Go, GoTweenConfig, GoEaseType, GoLoopType): a small
// working replacement. Tweens advance every frame by scaled time from a hidden updater object,
// set the tweened values, honour delay and iterations (PingPong, -1 = forever) and call
// onComplete after the last one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GoEaseType
{
    Linear, SineIn, SineOut, SineInOut, CubicInOut, ExpoIn, ExpoOut,
    BackIn, BackOut, BackEaseIn, BackEaseOut, ElasticOut, Punch
}

public enum GoLoopType { RestartFromBeginning, PingPong }

public class GoTweenConfig
{
    internal readonly List<Action<object, float, bool>> properties = new List<Action<object, float, bool>>();
    internal Action<object> complete;
    internal GoEaseType ease = GoEaseType.Linear;
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loop;

    private GoTweenConfig Vector(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 end, bool isRelative)
    {
        Vector3 start = Vector3.zero;
        properties.Add((target, t, begin) =>
        {
            Transform tr = (Transform)target;
            if (begin) start = get(tr);
            Vector3 goal = isRelative ? start + end : end;
            set(tr, start + (goal - start) * t);
        });
        return this;
    }

    public GoTweenConfig scale(float end, bool isRelative = false) { return scale(new Vector3(end, end, end), isRelative); }
    public GoTweenConfig scale(Vector3 end, bool isRelative = false) { return Vector(t => t.localScale, (t, v) => t.localScale = v, end, isRelative); }
    public GoTweenConfig position(Vector3 end, bool isRelative = false) { return Vector(t => t.position, (t, v) => t.position = v, end, isRelative); }
    public GoTweenConfig localPosition(Vector3 end, bool isRelative = false) { return Vector(t => t.localPosition, (t, v) => t.localPosition = v, end, isRelative); }
    public GoTweenConfig localEulerAngles(Vector3 end, bool isRelative = false) { return Vector(t => t.localEulerAngles, (t, v) => t.localEulerAngles = v, end, isRelative); }

    public GoTweenConfig anchoredPosition(Vector2 end, bool isRelative = false)
    {
        return Vector(t => ((RectTransform)t).anchoredPosition, (t, v) => ((RectTransform)t).anchoredPosition = v, end, isRelative);
    }

    public GoTweenConfig colorProp(string propertyName, Color end, bool isRelative = false)
    {
        Color start = new Color();
        properties.Add((target, t, begin) =>
        {
            System.Reflection.PropertyInfo p = target.GetType().GetProperty(propertyName);
            if (begin) start = (Color)p.GetValue(target);
            p.SetValue(target, Color.Lerp(start, end, t));
        });
        return this;
    }

    public GoTweenConfig onComplete(Action<object> onComplete) { complete = onComplete; return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { ease = easeType; return this; }
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig setIterations(int count, GoLoopType loopType) { iterations = count; loop = loopType; return this; }
}

public class GoTween
{
    internal object target;
    internal float duration, elapsed;
    internal int iteration;
    internal bool begun, killed;
    internal GoTweenConfig config;

    internal static float Ease(GoEaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case GoEaseType.SineIn: return 1 - (float)Math.Cos(t * Math.PI / 2);
            case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.SineInOut: return (float)(1 - Math.Cos(t * Math.PI)) / 2;
            case GoEaseType.CubicInOut: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            case GoEaseType.ExpoIn: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
            case GoEaseType.ExpoOut: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case GoEaseType.BackIn:
            case GoEaseType.BackEaseIn: return t * t * ((s + 1) * t - s);
            case GoEaseType.BackOut:
            case GoEaseType.BackEaseOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            case GoEaseType.ElasticOut: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            case GoEaseType.Punch: return (float)(Math.Sin(t * Math.PI * 3) * (1 - t));
            default: return t;
        }
    }

    /// <summary>Moves the tween on by dt; returns true once its last iteration has ended.</summary>
    internal bool Advance(float dt)
    {
        elapsed += dt;
        if (elapsed < config.delay) return false;
        float into = elapsed - config.delay - iteration * duration;
        bool ended = false;
        while (into >= duration && !ended)
        {
            iteration++;
            into -= duration;
            ended = config.iterations >= 0 && iteration >= config.iterations;
        }
        float t = ended ? 1 : duration <= 0 ? 1 : into / duration;
        bool backwards = config.loop == GoLoopType.PingPong && (ended ? iteration - 1 : iteration) % 2 == 1;
        if (backwards) t = 1 - t;
        foreach (Action<object, float, bool> p in config.properties) p(target, Ease(config.ease, t), !begun);
        begun = true;
        return ended;
    }
}

public class Go : MonoBehaviour
{
    private static Go instance;
    private static readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (instance == null)
        {
            tweens.Clear();
            GameObject host = new GameObject("GoKit");
            DontDestroyOnLoad(host);
            instance = host.AddComponent<Go>();
        }
        GoTween tween = new GoTween { target = target, duration = duration, config = config };
        tweens.Add(tween);
        return tween;
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (GoTween t in tweens.Where(t => t.target == target).ToList()) { t.killed = true; tweens.Remove(t); }
    }

    void Update()
    {
        foreach (GoTween t in tweens.ToList())
        {
            if (t.killed) continue;
            if (t.target is UnityEngine.Object o && o == null) { tweens.Remove(t); continue; }
            if (!t.Advance(Time.deltaTime)) continue;
            tweens.Remove(t);
            if (t.config.complete != null) t.config.complete(t);
        }
    }
}
