// Stand-in for the iTween animation library: each tween is an iTween component added to the
// object it animates, so it runs in that object's Update over game time (Time.deltaTime) and
// pauses while the object is inactive. Callbacks are called by name through SendMessage. Only the
// tweens, keys and ease types the game uses are here.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInOutSine,
        easeOutExpo,
        easeInBack,
        easeOutBack,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce
    }

    private enum Kind
    {
        Value,
        Move,
        Scale,
        ShakeRotation
    }

    // Every tween not yet finished or stopped, for Stop and Count.
    private static readonly List<iTween> s_running = new List<iTween>();

    private Kind m_kind;

    private Hashtable m_args;

    private float m_time = 1f;

    private float m_delay;

    private float m_elapsed;

    private EaseType m_easeType = EaseType.easeOutExpo;

    private bool m_started;

    private bool m_done;

    private float m_fromValue;

    private float m_toValue;

    private Vector3 m_from;

    private Vector3 m_to;

    private readonly System.Random m_random = new System.Random();

    //---------------------------------------------------------------------------------------------
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // Tweens a float from "from" to "to" and hands each value to "onupdate".
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Value);
        tween.m_fromValue = tween.GetFloat("from", 0f);
        tween.m_toValue = tween.GetFloat("to", 0f);
    }

    // Moves the world position to the given "x", "y", "z"; the start is taken when the tween
    // begins, after its delay.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    // Jumps to the given "x", "y", "z" at once and moves back to where the object was.
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Move);
        tween.m_to = target.transform.position;
        tween.m_from = tween.Override(tween.m_to);
        tween.m_started = true;
        target.transform.position = tween.m_from;
    }

    // Jumps to the local scale given by "x", "y", "z" at once and scales back to the current one.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Scale);
        tween.m_to = target.transform.localScale;
        tween.m_from = tween.Override(tween.m_to);
        tween.m_started = true;
        target.transform.localScale = tween.m_from;
    }

    // Shakes the local rotation by up to "x", "y", "z" degrees, fading out over the time, then
    // restores it.
    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.ShakeRotation);
        tween.m_to = new Vector3(tween.GetFloat("x", 0f), tween.GetFloat("y", 0f), tween.GetFloat("z", 0f));
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in s_running.ToArray())
        {
            if (tween.gameObject == target)
            {
                tween.Finish();
            }
        }
    }

    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (iTween tween in s_running)
        {
            if (tween.gameObject == target)
            {
                count++;
            }
        }
        return count;
    }

    //---------------------------------------------------------------------------------------------
    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        // Keys are matched without regard to case ("easeType" works as "easetype").
        Hashtable cleaned = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            cleaned[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }

        // A new move, scale or shake replaces the one of the same kind on the object; value
        // tweens run side by side.
        if (kind != Kind.Value)
        {
            foreach (iTween running in s_running.ToArray())
            {
                if (running.gameObject == target && running.m_kind == kind)
                {
                    running.Finish();
                }
            }
        }

        iTween tween = target.AddComponent<iTween>();
        tween.m_kind = kind;
        tween.m_args = cleaned;
        tween.m_time = tween.GetFloat("time", 1f);
        tween.m_delay = tween.GetFloat("delay", 0f);
        if (cleaned.ContainsKey("easetype"))
        {
            object easeType = cleaned["easetype"];
            tween.m_easeType = easeType is EaseType ? (EaseType)easeType : (EaseType)Enum.Parse(typeof(EaseType), easeType.ToString(), true);
        }
        s_running.Add(tween);
        return tween;
    }

    private void Update()
    {
        if (m_done)
        {
            return;
        }

        if (m_delay > 0f)
        {
            m_delay -= Time.deltaTime;
            return;
        }

        if (!m_started)
        {
            m_started = true;
            if (m_kind == Kind.Move)
            {
                m_from = transform.position;
                m_to = Override(m_from);
            }
            else if (m_kind == Kind.ShakeRotation)
            {
                m_from = transform.localEulerAngles;
            }
        }

        m_elapsed += Time.deltaTime;
        float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
        float p = Ease(m_easeType, t);

        object value = null;
        switch (m_kind)
        {
            case Kind.Value:
                value = m_fromValue + (m_toValue - m_fromValue) * p;
                break;
            case Kind.Move:
                transform.position = m_from + (m_to - m_from) * p;
                break;
            case Kind.Scale:
                transform.localScale = m_from + (m_to - m_from) * p;
                break;
            case Kind.ShakeRotation:
                if (t < 1f)
                {
                    float fade = 1f - t;
                    transform.localEulerAngles = m_from + new Vector3(m_to.x * Noise(), m_to.y * Noise(), m_to.z * Noise()) * fade;
                }
                else
                {
                    transform.localEulerAngles = m_from;
                }
                break;
        }

        Call("onupdate", "onupdatetarget", value);

        // The update callback may have stopped this tween.
        if (m_done || t < 1f)
        {
            return;
        }

        Finish();
        Call("oncomplete", "oncompletetarget", null);
    }

    private void Finish()
    {
        m_done = true;
        s_running.Remove(this);
        Destroy(this);
    }

    private void Call(string methodKey, string targetKey, object parameter)
    {
        string method = m_args[methodKey] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        GameObject target = m_args[targetKey] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
    }

    // The value of the key as a float (the game passes ints, floats and doubles).
    private float GetFloat(string key, float defaultValue)
    {
        object value = m_args[key];
        return value == null ? defaultValue : Convert.ToSingle(value);
    }

    // The vector with its x, y, z replaced by the keys given.
    private Vector3 Override(Vector3 vector)
    {
        return new Vector3(GetFloat("x", vector.x), GetFloat("y", vector.y), GetFloat("z", vector.z));
    }

    private float Noise()
    {
        return (float)(m_random.NextDouble() * 2.0 - 1.0);
    }

    //---------------------------------------------------------------------------------------------
    // Share of the way from start to end at time share t (0 to 1); Back and Bounce overshoot.
    private static float Ease(EaseType easeType, float t)
    {
        const float back = 1.70158f;
        switch (easeType)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return 1f - Mathf.Pow(1f - t, 3f);
            case EaseType.easeInQuart:
                return t * t * t * t;
            case EaseType.easeOutQuart:
                return 1f - Mathf.Pow(1f - t, 4f);
            case EaseType.easeInOutQuart:
                return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
            case EaseType.easeInOutSine:
                return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack:
                float u = t - 1f;
                return 1f + u * u * ((back + 1f) * u + back);
            case EaseType.easeInBounce:
                return 1f - OutBounce(1f - t);
            case EaseType.easeOutBounce:
                return OutBounce(t);
            case EaseType.easeInOutBounce:
                return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
            default:
                return t;
        }
    }

    // A ball dropped at 0 landing at 1 with three ever smaller bounces.
    private static float OutBounce(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f)
        {
            return k * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
