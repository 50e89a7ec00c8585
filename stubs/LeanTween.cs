// Stand-in for the LeanTween tween library: scale, move, moveLocal and moveLocalY tweens that run
// frame by frame (Host.Frame) and end on their target; easeOutBounce and easeInBack, linear otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { linear, easeOutBounce, easeInBack }

public class LTDescr
{
    private static int s_nLastId;
    public readonly int id = ++s_nLastId;
    internal Vector3 from, to;
    internal Action<Vector3> set;
    internal float duration, elapsed;
    internal LeanTweenType ease;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    internal float Eased(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
            case LeanTweenType.easeInBack:
                return t * t * (2.70158f * t - 1.70158f);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(Vector3 from, Vector3 to, float time, Action<Vector3> set)
    {
        LTDescr tween = new LTDescr { from = from, to = to, duration = time, set = set };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go.transform.localScale, to, time, v => go.transform.localScale = v);
    public static LTDescr move(GameObject go, Vector3 to, float time) => Add(go.transform.position, to, time, v => go.transform.position = v);
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go.transform.localPosition, to, time, v => go.transform.localPosition = v);

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        Vector3 from = go.transform.localPosition;
        // LeanTween's moveLocalY changes only y, whereas this stub writes x and z as they were at
        // the call on every step, undoing any other change to them during the tween.
        return Add(from, new Vector3(from.x, to, from.z), time, v => go.transform.localPosition = v);
    }

    public static void cancel(int id) => tweens.RemoveAll(tween => tween.id == id);

    internal static void Update(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            tween.elapsed += deltaTime;
            float t = Math.Min(1f, tween.elapsed / tween.duration);
            tween.set(Vector3.Lerp(tween.from, tween.to, t >= 1f ? 1f : tween.Eased(t)));
            if (t >= 1f) tweens.Remove(tween);
        }
    }
}
