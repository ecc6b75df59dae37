// Stand-in for iTween: a component on the tweened object that moves, turns or scales its transform over
// simulated time and then sends "oncomplete" to "oncompletetarget" (or to the object itself).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic
    }

    public enum LoopType
    {
        none,
        pingPong
    }

    private string kind; // the key of the target value: "position", "rotation" or "scale"
    private Hashtable args;
    private bool started, local;
    private Vector3 from, to;
    private float time, delay, elapsed;
    private EaseType ease;
    private LoopType loop;

    // Keys are kept in lower case, so "easeType" and "easetype" are the same.
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[((string)args[i]).ToLower()] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "position", args); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotation", args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }

    // One step toward the rotation per call, a deltaTime / time share of the way.
    public static void RotateUpdate(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        bool local = Get(args, "islocal", false);
        Quaternion now = local ? t.localRotation : t.rotation;
        Quaternion goal = Quaternion.Euler(Goal(args, "rotation", now.eulerAngles));
        Quaternion step = Quaternion.Slerp(now, goal, Time.deltaTime / Get(args, "time", 1f));
        if (local)
            t.localRotation = step;
        else
            t.rotation = step;
    }

    // A new tween replaces the object's running tween of the same kind.
    private static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.kind == kind)
            {
                old.enabled = false;
                Destroy(old);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.delay = Get(args, "delay", 0f);
        // An ease or loop type given as its name in a string, which iTween accepts, is not
        // converted here, because Convert.ChangeType throws when asked to turn a string into an
        // enum.
        tween.ease = Get(args, "easetype", EaseType.linear);
        tween.loop = Get(args, "looptype", LoopType.none);
        tween.local = Get(args, "islocal", false);
    }

    private static T Get<T>(Hashtable args, string key, T fallback)
    {
        object value = args[key];
        if (value == null)
            return fallback;
        return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
    }

    // The target value: the Vector3 under key, else the current one, with "x", "y", "z" applied.
    private static Vector3 Goal(Hashtable args, string key, Vector3 current)
    {
        Vector3 goal = Get(args, key, current);
        goal.x = Get(args, "x", goal.x);
        goal.y = Get(args, "y", goal.y);
        goal.z = Get(args, "z", goal.z);
        return goal;
    }

    private Vector3 Current()
    {
        if (kind == "position")
            return local ? transform.localPosition : transform.position;
        if (kind == "rotation")
            return local ? transform.localEulerAngles : transform.eulerAngles;
        return transform.localScale;
    }

    private void Apply(float e)
    {
        if (kind == "position")
        {
            Vector3 p = Vector3.Lerp(from, to, e);
            if (local)
                transform.localPosition = p;
            else
                transform.position = p;
        }
        else if (kind == "rotation")
        {
            Quaternion q = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), e);
            if (local)
                transform.localRotation = q;
            else
                transform.rotation = q;
        }
        else
        {
            transform.localScale = Vector3.Lerp(from, to, e);
        }
    }

    private float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
            default: return t;
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (!started)
        {
            if (elapsed < delay)
                return;
            started = true;
            elapsed -= delay;
            from = Current();
            to = Goal(args, kind, from);
            float speed = Get(args, "speed", 0f);
            time = speed > 0 ? Vector3.Distance(from, to) / speed : Get(args, "time", 1f);
        }
        if (elapsed < time)
        {
            Apply(Ease(elapsed / time));
            return;
        }
        Apply(1);
        if (loop != LoopType.none)
        {
            elapsed = 0;
            if (loop == LoopType.pingPong)
            {
                Vector3 back = from;
                from = to;
                to = back;
            }
            return;
        }
        enabled = false;
        Destroy(this);
        string message = Get<string>(args, "oncomplete", null);
        if (message == null)
            return;
        GameObject receiver = Get(args, "oncompletetarget", gameObject);
        // SendMessage here requires a receiver, so a target without that method logs an error;
        // iTween sends with DontRequireReceiver.
        receiver.SendMessage(message, args["oncompleteparams"]);
    }
}
