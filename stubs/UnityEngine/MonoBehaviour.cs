// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (engine not available here): messages by reflection, run by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

// A coroutine that yields one waits while keepWaiting is true (checked once a frame).
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal string methodName;
    internal IEnumerator routine;
    internal readonly Stack<IEnumerator> stack = new();
    internal bool done, endOfFrame;
    internal int resumeFrame;
    internal double resumeAt;
    internal Coroutine waitFor;

    internal bool Ready(bool endPhase) => !done && endOfFrame == endPhase && Time.frameCount >= resumeFrame
        && Time.timeD + 1e-5 >= resumeAt && (waitFor == null || waitFor.done);

    // Runs the routine (and nested IEnumerators) up to the next yield and records what it waits for;
    // when it ends, coroutines waiting for it go on at once.
    internal void Step()
    {
        endOfFrame = false;
        resumeAt = 0;
        waitFor = null;
        while (!done)
        {
            IEnumerator top = stack.Peek();
            bool more = false;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            if (done)
                break;
            if (!more)
            {
                stack.Pop();
                done = stack.Count == 0;
                continue;
            }
            object y = top.Current;
            if (y is IEnumerator nested)
            {
                stack.Push(nested);
                continue;
            }
            resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w)
                resumeAt = Time.timeD + w.seconds;
            else if (y is Coroutine c)
                waitFor = c;
            else if (y is WaitForEndOfFrame)
            {
                endOfFrame = true;
                resumeFrame = EngineHost.BeforeEndOfFrame ? Time.frameCount : Time.frameCount + 1;
            }
            return;
        }
        foreach (Coroutine waiting in EngineHost.coroutines.Where(c => c.waitFor == this && !c.done).ToArray())
            waiting.Step();
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, live;

    // Calls Awake / OnEnable / OnDisable as the object's active state and enabled flag require.
    internal void UpdateState()
    {
        if (destroyed || go == null)
            return;
        if (go.activeInHierarchy && !awoken)
        {
            awoken = true;
            EngineHost.Send(this, "Awake");
            if (destroyed)
                return;
        }
        bool on = go.activeInHierarchy && enabledField && awoken;
        if (on != live)
        {
            live = on;
            EngineHost.Send(this, on ? "OnEnable" : "OnDisable");
        }
        if (!go.activeInHierarchy)
            StopAllCoroutines();
    }

    // Runs the routine at once up to its first yield.
    public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value);
        if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
        {
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null), methodName);
    }

    Coroutine StartCoroutine(IEnumerator routine, string methodName)
    {
        if (routine == null)
            throw new NullReferenceException("routine is null");
        if (go == null || !go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine { owner = this, methodName = methodName, routine = routine };
        c.stack.Push(routine);
        EngineHost.coroutines.Add(c);
        c.Step();
        return c;
    }

    // By name: only coroutines started by name. By IEnumerator: the routine that was passed in.
    public void StopCoroutine(string methodName) => Stop(c => c.methodName == methodName);
    public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);
    public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
    public void StopAllCoroutines() => Stop(c => true);

    void Stop(Func<Coroutine, bool> match)
    {
        foreach (Coroutine c in EngineHost.coroutines.Where(c => c.owner == this && match(c)))
            c.done = true;
    }

    // Calls the method after time seconds of game time.
    public void Invoke(string methodName, float time)
    {
        if (EngineHost.FindMethod(GetType(), methodName) == null)
            Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
        else
            EngineHost.invokes.Add((this, methodName, Time.timeD + time));
    }

    public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.target == this);
    public bool IsInvoking(string methodName) => EngineHost.invokes.Any(i => i.target == this && i.method == methodName);

    public static void print(object message) => Debug.Log(message);
}
