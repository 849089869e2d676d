// Stand-in for the LeanTween tween library (package not available here): tweens run on the engine's frames (Host.Frame).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only four ease types exist in this stub, whereas LeanTween itself offers many more, such as
/// quad, cubic, elastic and bounce curves.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInSine,
    easeOutSine,
    easeInOutSine
}

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal bool done;
    internal float from;
    internal float to;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool pingPong;
    internal bool backwards;
    internal LeanTweenType ease;
    internal Func<float> startValue;
    internal Action<float> onUpdate;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType pEase)
    {
        ease = pEase;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    public LTDescr setOnComplete(Action pOnComplete)
    {
        onComplete = pOnComplete;
        return this;
    }

    public LTDescr setDelay(float pDelay)
    {
        delay = pDelay;
        return this;
    }

    internal float Value(float pRatio)
    {
        switch (ease)
        {
            case LeanTweenType.easeInSine: return LeanTween.easeInSine(from, to, pRatio);
            case LeanTweenType.easeOutSine: return LeanTween.easeOutSine(from, to, pRatio);
            case LeanTweenType.easeInOutSine: return LeanTween.easeInOutSine(from, to, pRatio);
            default: return from + (to - from) * pRatio;
        }
    }

    // Advances the tween by pDelta seconds; returns true when it has finished.
    internal bool Step(float pDelta)
    {
        passed += pDelta;
        if (passed < delay)
        {
            return false;
        }
        if (!started)
        {
            started = true;
            if (startValue != null)
            {
                from = startValue();
            }
        }
        float ratio = time > 0f ? Math.Min((passed - delay) / time, 1f) : 1f;
        if (onUpdate != null)
        {
            onUpdate(Value(backwards ? 1f - ratio : ratio));
        }
        if (ratio < 1f)
        {
            return false;
        }
        if (pingPong)
        {
            backwards = !backwards;
            passed = delay;
            return false;
        }
        return true;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastFrame;

    public static LTDescr value(GameObject pTarget, Action<float> pOnUpdate, float pFrom, float pTo, float pTime)
    {
        return Add(pTarget, pFrom, pTo, pTime, pOnUpdate);
    }

    public static LTDescr delayedCall(float pDelay, Action pCallback)
    {
        return Add(null, 0f, 0f, pDelay, null).setOnComplete(pCallback);
    }

    public static LTDescr delayedCall(GameObject pTarget, float pDelay, Action pCallback)
    {
        return Add(pTarget, 0f, 0f, pDelay, null).setOnComplete(pCallback);
    }

    public static LTDescr moveY(RectTransform pRect, float pTo, float pTime)
    {
        LTDescr tween = Add(pRect.gameObject, 0f, pTo, pTime, pValue =>
        {
            Vector2 position = pRect.anchoredPosition;
            position.y = pValue;
            pRect.anchoredPosition = position;
        });
        tween.startValue = () => pRect.anchoredPosition.y;
        return tween;
    }

    public static LTDescr moveLocalX(GameObject pTarget, float pTo, float pTime)
    {
        Transform transform = pTarget.transform;
        LTDescr tween = Add(pTarget, 0f, pTo, pTime, pValue =>
        {
            Vector3 position = transform.localPosition;
            position.x = pValue;
            transform.localPosition = position;
        });
        tween.startValue = () => transform.localPosition.x;
        return tween;
    }

    public static LTDescr rotateAroundLocal(GameObject pTarget, Vector3 pAxis, float pAdd, float pTime)
    {
        Transform transform = pTarget.transform;
        float turned = 0f;
        return Add(pTarget, 0f, pAdd, pTime, pValue =>
        {
            transform.localEulerAngles += pAxis * (pValue - turned);
            turned = pValue;
        });
    }

    public static void cancel(GameObject pTarget)
    {
        foreach (LTDescr tween in tweens)
        {
            if (tween.hasTarget && ReferenceEquals(tween.target, pTarget))
            {
                tween.done = true;
            }
        }
        tweens.RemoveAll(pTween => pTween.done);
    }

    public static void cancelAll()
    {
        foreach (LTDescr tween in tweens)
        {
            tween.done = true;
        }
        tweens.Clear();
    }

    public static float easeInSine(float pStart, float pEnd, float pValue)
    {
        return pStart + (pEnd - pStart) * (1f - (float)Math.Cos(pValue * Math.PI / 2d));
    }

    public static float easeOutSine(float pStart, float pEnd, float pValue)
    {
        return pStart + (pEnd - pStart) * (float)Math.Sin(pValue * Math.PI / 2d);
    }

    public static float easeInOutSine(float pStart, float pEnd, float pValue)
    {
        return pStart + (pEnd - pStart) * (1f - (float)Math.Cos(pValue * Math.PI)) / 2f;
    }

    public static float easeInBounce(float pStart, float pEnd, float pValue)
    {
        return pStart + (pEnd - pStart) * (1f - BounceOut(1f - pValue));
    }

    // Bounce that falls onto 1: a parabola followed by three smaller hops.
    private static float BounceOut(float pValue)
    {
        const float k = 7.5625f;
        const float d = 2.75f;
        if (pValue < 1f / d)
        {
            return k * pValue * pValue;
        }
        if (pValue < 2f / d)
        {
            pValue -= 1.5f / d;
            return k * pValue * pValue + 0.75f;
        }
        if (pValue < 2.5f / d)
        {
            pValue -= 2.25f / d;
            return k * pValue * pValue + 0.9375f;
        }
        pValue -= 2.625f / d;
        return k * pValue * pValue + 0.984375f;
    }

    private static LTDescr Add(GameObject pTarget, float pFrom, float pTo, float pTime, Action<float> pOnUpdate)
    {
        // The engine's frame counter going back means Host.Reset ran: old tweens and the Frame handler are gone.
        if (Host.frameCount < lastFrame)
        {
            cancelAll();
        }
        lastFrame = Host.frameCount;
        Host.Frame -= OnFrame;
        Host.Frame += OnFrame;
        LTDescr tween = new LTDescr { target = pTarget, hasTarget = pTarget != null, from = pFrom, to = pTo, time = pTime, onUpdate = pOnUpdate };
        tweens.Add(tween);
        return tween;
    }

    private static void OnFrame()
    {
        lastFrame = Host.frameCount;
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tween.done)
            {
                continue;
            }
            if (tween.hasTarget && tween.target == null)
            {
                tween.done = true;
                continue;
            }
            try
            {
                if (tween.Step(Time.deltaTime))
                {
                    tween.done = true;
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
            catch (Exception e)
            {
                tween.done = true;
                Debug.LogException(e);
            }
        }
        tweens.RemoveAll(pTween => pTween.done);
    }
}
