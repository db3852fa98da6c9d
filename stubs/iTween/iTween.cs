// Stands in for the iTween tweening plugin: a small replacement that tweens over game time.
// Each tween is an iTween component on the target object; it runs in Update while the object is
// active and ends with it. Only the keys the game passes are read.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad, easeOutCubic }

    string kind;
    Hashtable args;
    float time, delay, elapsed;
    EaseType easeType;
    bool started, stopped;
    Vector3 fromVector;
    float fromVolume, fromPitch, rotated;
    AudioSource audioSource;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // A trailing odd argument is dropped without notice here, while the plugin logs an error
        // for an odd count and returns no table.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>
    /// Warms up the plugin for the object; nothing needs preparing here.
    /// </summary>
    public static void Init(GameObject target)
    {
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            tween.Dispose();
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale");
    }

    public static void RotateAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate");
    }

    public static void AudioTo(GameObject target, float volume, float pitch, float time)
    {
        Launch(target, Hash("volume", volume, "pitch", pitch, "time", time), "audio");
    }

    static void Launch(GameObject target, Hashtable args, string kind)
    {
        Hashtable table = new Hashtable();
        foreach (DictionaryEntry entry in args)
            table[entry.Key.ToString().ToLower()] = entry.Value;

        // As in the plugin, a new tween of the same kind (values aside) replaces the running one.
        if (kind != "value")
            foreach (iTween running in target.GetComponents<iTween>())
                if (running.kind == kind)
                    running.Dispose();

        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = table;
        tween.time = table.Contains("time") ? Number(table["time"]) : 1f;
        if (table.Contains("speed"))
            tween.time = Math.Abs(Number(table["z"])) / Number(table["speed"]);
        tween.delay = table.Contains("delay") ? Number(table["delay"]) : 0f;
        // With no easetype this runs linear, while the plugin defaults to easeOutExpo, and an
        // easetype given as a name string fails this cast where the plugin would parse it.
        tween.easeType = table.Contains("easetype") ? (EaseType)table["easetype"] : EaseType.linear;
    }

    static float Number(object value)
    {
        return Convert.ToSingle(value);
    }

    void Dispose()
    {
        stopped = true;
        Destroy(this);
    }

    void Update()
    {
        if (stopped)
            return;

        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;

        if (!started)
        {
            started = true;
            fromVector = transform.localScale;
            if (kind == "audio")
            {
                audioSource = GetComponent<AudioSource>();
                fromVolume = audioSource.volume;
                fromPitch = audioSource.pitch;
            }
        }

        float t = time > 0f ? Mathf.Min((elapsed - delay) / time, 1f) : 1f;
        float eased = Ease(t);

        switch (kind)
        {
            case "value":
                float value = Lerp(Number(args["from"]), Number(args["to"]), eased);
                if (!Send("onupdate", value))
                    return;
                break;
            case "scale":
                transform.localScale = fromVector + ((Vector3)args["scale"] - fromVector) * eased;
                break;
            case "rotate":
                float angle = Number(args["z"]) * eased;
                transform.Rotate(new Vector3(0f, 0f, angle - rotated));
                rotated = angle;
                break;
            case "audio":
                audioSource.volume = Lerp(fromVolume, Number(args["volume"]), eased);
                audioSource.pitch = Lerp(fromPitch, Number(args["pitch"]), eased);
                break;
        }

        if (t >= 1f && !stopped)
        {
            Dispose();
            Send("oncomplete", null);
        }
    }

    /// <summary>
    /// Sends the named callback to its target (this object by default); a destroyed target ends the
    /// tween.
    /// </summary>
    bool Send(string callback, object value)
    {
        if (!args.Contains(callback))
            return true;

        GameObject target = args.Contains(callback + "target") ? (GameObject)args[callback + "target"] : gameObject;
        if (target == null)
        {
            Dispose();
            return false;
        }

        if (value == null)
            target.SendMessage((string)args[callback]);
        else
            target.SendMessage((string)args[callback], value);
        return !stopped;
    }

    static float Lerp(float from, float to, float t)
    {
        return from + (to - from) * t;
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeOutCubic:
                return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            default:
                return t;
        }
    }
}
