// Stand-in for UnityEngine's static services (engine not available here): Time, Input, Screen, Application, Debug, SystemInfo, GUI, LayerMask, Handheld, AndroidJavaClass; the host sets and reads them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine;

public static class Time
{
    static Stopwatch clock = Stopwatch.StartNew();
    internal static double timeD, unscaledD;

    public static float time => (float)timeD;
    public static float unscaledTime => (float)unscaledD;
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }
    public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

    internal static void Advance(float dt)
    {
        frameCount++;
        unscaledDeltaTime = dt;
        deltaTime = dt * timeScale;
        unscaledD += dt;
        timeD += deltaTime;
    }

    internal static void ResetState()
    {
        timeD = unscaledD = 0;
        deltaTime = unscaledDeltaTime = 0;
        fixedDeltaTime = 0.02f;
        timeScale = 1f;
        frameCount = 0;
        clock = Stopwatch.StartNew();
    }
}

public enum KeyCode
{
    None = 0, Return = 13, Escape = 27, Space = 32,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow
}

// Keys, buttons and axes are set by the host; Down / Up compare this frame with the last one.
public static class Input
{
    static readonly HashSet<string> held = new(), now = new HashSet<string>(), before = new HashSet<string>();
    static readonly Dictionary<string, float> axes = new();

    public static void SetKey(KeyCode key, bool down) => Set("key:" + key, down);
    public static void SetButton(string button, bool down) => Set("button:" + button, down);
    public static void SetAxis(string axis, float value) => axes[axis] = value;

    static void Set(string id, bool down)
    {
        if (down)
            held.Add(id);
        else
            held.Remove(id);
    }

    internal static void NextFrame()
    {
        before.Clear();
        before.UnionWith(now);
        now.Clear();
        now.UnionWith(held);
    }

    internal static void ResetState()
    {
        held.Clear();
        now.Clear();
        before.Clear();
        axes.Clear();
    }

    static bool Down(string id) => now.Contains(id) && !before.Contains(id);
    static bool Up(string id) => !now.Contains(id) && before.Contains(id);

    public static bool GetKey(KeyCode key) => now.Contains("key:" + key);
    public static bool GetKeyDown(KeyCode key) => Down("key:" + key);
    public static bool GetKeyUp(KeyCode key) => Up("key:" + key);
    public static bool GetButton(string name) => now.Contains("button:" + name);
    public static bool GetButtonDown(string name) => Down("button:" + name);
    public static bool GetButtonUp(string name) => Up("button:" + name);
    /// <summary>
    /// Unity throws an ArgumentException for an axis name that is not set up in its Input Manager,
    /// and GetAxis smooths keyboard and joystick axes. Here an unknown name gives 0, and GetAxisRaw
    /// returns the same host-set value unchanged.
    /// </summary>
    public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
    public static float GetAxisRaw(string name) => GetAxis(name);
}

public static class SleepTimeout
{
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
}

public static class Screen
{
    /// <summary>
    /// Unity's Screen.width and height are read-only and follow the real window. Here the host sets
    /// them, and they stay at 1280 by 720 until it does.
    /// </summary>
    public static int width { get; set; }
    public static int height { get; set; }
    public static int sleepTimeout { get; set; }

    static Screen() => ResetState();

    internal static void ResetState()
    {
        width = 1280;
        height = 720;
        sleepTimeout = SleepTimeout.SystemSetting;
    }
}

public enum RuntimePlatform
{
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
    Android = 11, LinuxPlayer = 13, LinuxEditor = 16
}

// Paths default to folders under the system temp folder; OpenURL and Quit are recorded.
public static class Application
{
    static readonly string root = Path.Combine(Path.GetTempPath(), "unity-standin");

    public static string dataPath { get; set; }
    public static string persistentDataPath { get; set; }
    public static string streamingAssetsPath { get; set; }
    public static RuntimePlatform platform { get; set; }
    public static string identifier { get; set; }
    public static int targetFrameRate { get; set; }
    public static List<string> OpenedUrls { get; } = new();
    public static bool QuitCalled { get; set; }

    static Application() => ResetState();

    public static void OpenURL(string url) => OpenedUrls.Add(url);
    public static void Quit() => QuitCalled = true;

    internal static void ResetState()
    {
        dataPath = Path.Combine(root, "Assets");
        persistentDataPath = Path.Combine(root, "persistent");
        streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
        platform = RuntimePlatform.Android;
        identifier = "com.example.game";
        targetFrameRate = -1;
        OpenedUrls.Clear();
        QuitCalled = false;
    }
}

// Every message goes to Logs (and the console); DrawLine calls go to Lines.
public static class Debug
{
    public static List<string> Logs { get; } = new();
    public static List<(Vector3 start, Vector3 end, Color color)> Lines { get; } = new List<(Vector3, Vector3, Color)>();

    static void Write(string kind, object message)
    {
        string text = message?.ToString() ?? "Null";
        lock (Logs)
            Logs.Add(text);
        Console.WriteLine(kind + text);
    }

    public static void Log(object message) => Write("", message);
    public static void LogWarning(object message) => Write("Warning: ", message);
    public static void LogError(object message) => Write("Error: ", message);
    public static void LogException(Exception exception) => Write("Exception: ", exception);

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
        lock (Lines)
            Lines.Add((start, end, color));
    }

    internal static void ResetState()
    {
        lock (Logs)
            Logs.Clear();
        lock (Lines)
            Lines.Clear();
    }
}

public static class SystemInfo
{
    public static string deviceUniqueIdentifier { get; set; }
    public static int graphicsMemorySize { get; set; }
    public static int systemMemorySize { get; set; }

    static SystemInfo() => ResetState();

    internal static void ResetState()
    {
        // This is a fixed identifier, the same on every run, where Unity derives one from the
        // device.
        deviceUniqueIdentifier = "standin-device-id";
        graphicsMemorySize = 2048;
        systemMemorySize = 4096;
    }
}

// Button returns true once for each host Click with its text; Labels holds the last OnGUI pass's labels.
public static class GUI
{
    static readonly List<string> clicks = new();
    public static List<string> Labels { get; } = new();

    public static void Click(string buttonText) => clicks.Add(buttonText);
    public static void Label(Rect position, string text) => Labels.Add(text);
    public static bool Button(Rect position, string text) => clicks.Remove(text);

    internal static void ResetState()
    {
        clicks.Clear();
        Labels.Clear();
    }
}

// The event that OnGUI handles: the stand-in runs one OnGUI pass a frame, the frame's repaint.
public sealed class Event
{
    /// <summary>
    /// Unity's Event.current is null outside OnGUI and changes with each event, such as Layout,
    /// Repaint and input events. Here one instance is always present and always reports Repaint.
    /// </summary>
    public static Event current { get; } = new Event();
    public EventType type => EventType.Repaint;
}

public enum EventType { Repaint }

public static class LayerMask
{
    static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

    /// <summary>
    /// Only Unity's built-in layer names are known. A layer defined in the project gives -1 here,
    /// where Unity returns its index.
    /// </summary>
    public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
}

public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

public static class Handheld
{
    // Paths of the movies played.
    public static List<string> Movies { get; } = new();

    public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
    {
        Movies.Add(path);
        return true;
    }
}

public sealed class AndroidJavaException : Exception
{
    public AndroidJavaException(string message) : base(message) { }
}

// Java objects are records: static fields come from the host's RegisterStatic.
public class AndroidJavaObject : IDisposable
{
    static readonly Dictionary<string, object> statics = new();

    public AndroidJavaObject(string className) => this.className = className;

    public string className { get; }

    public static void RegisterStatic(string className, string field, object value) => statics[className + "." + field] = value;

    public T GetStatic<T>(string fieldName) => statics.TryGetValue(className + "." + fieldName, out object v)
        ? (T)v : throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);

    public void Dispose() => GC.SuppressFinalize(this);

    internal static void ResetState() => statics.Clear();
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
