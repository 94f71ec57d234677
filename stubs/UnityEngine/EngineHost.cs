// Stand-in for Unity's player loop (engine not available here): the host runs frames with EngineHost.Frame and isolates runs with EngineHost.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public static class EngineHost
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<(MonoBehaviour target, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
    static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
    static readonly Dictionary<(Type, string), MethodInfo> messageCache = new();
    static bool inFrame, endPhase;
    static double fixedAccum;

    // True inside a frame until its WaitForEndOfFrame phase.
    internal static bool BeforeEndOfFrame => inFrame && !endPhase;

    // One frame: Input edges, Start, FixedUpdate steps, Update, coroutines, Invoke, animations,
    // LateUpdate, OnGUI, WaitForEndOfFrame coroutines, then the frame's Destroy calls and scene load.
    public static void Frame(float deltaTime = 1f / 60f)
    {
        if (inFrame)
            throw new InvalidOperationException("EngineHost.Frame called inside a frame");
        inFrame = true;
        endPhase = false;
        try
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            float frameDelta = Time.deltaTime;
            // Unity limits the time fed to fixed steps with Time.maximumDeltaTime; this loop has
            // no such cap and runs every pending step. A frame with deltaTime 1 at fixedDeltaTime
            // 0.02 sends FixedUpdate 50 times.
            for (fixedAccum += frameDelta; Time.fixedDeltaTime > 0 && fixedAccum + 1e-6 >= Time.fixedDeltaTime; fixedAccum -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            SendAll("Update");
            RunCoroutines(false);
            foreach (var i in invokes.Where(i => i.at <= Time.timeD + 1e-5).OrderBy(i => i.at).ToArray())
            {
                if (invokes.Remove(i) && !i.target.destroyed)
                    Call(i.target, FindMethod(i.target.GetType(), i.method), null);
            }
            foreach (Animation a in Animation.all.ToArray())
                a.Tick(Time.deltaTime);
            SendAll("LateUpdate");
            GUI.Labels.Clear();
            SendAll("OnGUI");
            endPhase = true;
            RunCoroutines(true);
            // Unity completes Destroy calls after the Update loop and before rendering, so before
            // WaitForEndOfFrame coroutines resume. Here they are completed only after those
            // coroutines have run.
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                if (pendingDestroy[i].at <= Time.timeD + 1e-5)
                {
                    Object o = pendingDestroy[i].obj;
                    pendingDestroy.RemoveAt(i--);
                    DestroyNow(o, true);
                }
            }
            SceneManagement.SceneManager.FinishLoad();
        }
        finally
        {
            inFrame = false;
        }
    }

    public static void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
            Frame(deltaTime);
    }

    // Runs frames until done() is true or maxFrames have run; returns done(). It waits about 1 ms of
    // real time between frames so that background work (HTTP, sockets, threads) can progress.
    public static bool RunUntil(Func<bool> done, int maxFrames = 2000, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            if (i > 0)
                Thread.Sleep(1);
            Frame(deltaTime);
        }
        return done();
    }

    // The application's end: OnApplicationQuit on every live behaviour, then every object is destroyed (OnDisable, OnDestroy).
    public static void Quit()
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
        {
            if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
                Send(mb, "OnApplicationQuit");
        }
        foreach (GameObject go in objects.Where(o => o.transform.parentT == null).ToArray())
            DestroyNow(go, true);
    }

    // Forgets every object (sending no messages) and resets Time, Input, GUI, Debug, Application,
    // Screen, SystemInfo, Profiler, SceneManager and the other host-set records.
    public static void Reset()
    {
        foreach (GameObject go in objects)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
        }
        objects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        invokes.Clear();
        pendingDestroy.Clear();
        fixedAccum = 0;
        Time.ResetState();
        Input.ResetState();
        GUI.ResetState();
        Debug.ResetState();
        Application.ResetState();
        Screen.ResetState();
        SystemInfo.ResetState();
        Profiling.Profiler.ResetState();
        SceneManagement.SceneManager.ResetState();
        AndroidJavaObject.ResetState();
        Handheld.Movies.Clear();
        AssetBundle.loaded.Clear();
        Animation.all.Clear();
        RenderTexture.active = null;
        EventSystems.EventSystem.current = null;
    }

    static void SendAll(string message)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
        {
            if (mb.live && mb.started && !mb.destroyed)
                Send(mb, message);
        }
    }

    static void RunCoroutines(bool endOfFrame)
    {
        foreach (Coroutine c in coroutines.ToArray())
        {
            if (c.Ready(endOfFrame))
                c.Step();
        }
        coroutines.RemoveAll(c => c.done);
    }

    // Sends OnEnable / OnDisable (and a first Awake) below t after its active state may have changed.
    internal static void RefreshTree(Transform t)
    {
        foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
            mb.UpdateState();
        foreach (Transform child in t.children.ToArray())
            RefreshTree(child);
    }

    // A method of the type or its bases (any visibility) with this name: one taking value when value
    // is given, else one without parameters.
    internal static MethodInfo FindMethod(Type type, string name, object value = null)
    {
        if (value == null && messageCache.TryGetValue((type, name), out MethodInfo cached))
            return cached;
        MethodInfo none = null, one = null;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.IsGenericMethodDefinition)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                    none ??= m;
                else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    one ??= m;
            }
        }
        if (value != null)
            return one ?? none;
        return messageCache[(type, name)] = none ?? one;
    }

    // Sends a message without argument; a returned IEnumerator (e.g. IEnumerator Start) runs as a coroutine.
    internal static void Send(MonoBehaviour mb, string message)
    {
        MethodInfo m = FindMethod(mb.GetType(), message);
        if (m != null && m.GetParameters().Length == 0 && Call(mb, m, null) is IEnumerator routine && !mb.destroyed)
            mb.StartCoroutine(routine);
    }

    // An exception thrown by the method is logged with Debug.LogException.
    internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
    {
        try
        {
            return m.Invoke(mb, args);
        }
        catch (Exception e)
        {
            Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            return null;
        }
    }

    internal static void QueueDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.timeD + delay));

    internal static void DestroyNow(Object obj, bool messages)
    {
        if (obj.destroyed)
            return;
        if (obj is Transform)
        {
            Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            return;
        }
        if (obj is not GameObject && obj is not Component)
        {
            obj.destroyed = true;
            return;
        }
        GameObject go = obj as GameObject;
        List<GameObject> tree = new();
        if (go != null)
            Collect(go.transform, tree);
        List<Component> gone = go != null ? tree.SelectMany(g => g.components).ToList() : new List<Component> { (Component)obj };
        List<MonoBehaviour> mbs = messages ? gone.OfType<MonoBehaviour>().ToList() : new List<MonoBehaviour>();
        foreach (MonoBehaviour mb in mbs.Where(m => m.live))
        {
            mb.live = false;
            Send(mb, "OnDisable");
        }
        foreach (MonoBehaviour mb in mbs.Where(m => m.awoken))
            Send(mb, "OnDestroy");
        if (go != null)
            go.transform.parentT?.children.Remove(go.transform);
        else
            ((Component)obj).gameObject?.components.Remove((Component)obj);
        foreach (GameObject g in tree)
        {
            g.destroyed = true;
            objects.Remove(g);
        }
        foreach (Component c in gone)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.target == mb);
            }
        }
    }

    static void Collect(Transform t, List<GameObject> into)
    {
        into.Add(t.gameObject);
        foreach (Transform child in t.children)
            Collect(child, into);
    }
}
