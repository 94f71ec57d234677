// Stand-in for UnityEngine's assets and media components (engine not available here): Animation, AudioSource, clips, textures, materials, Resources and AssetBundle read from plain files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine;

public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

public sealed class AnimationClip : Object
{
    readonly List<AnimationEvent> eventList = new();

    // Seconds; settable here since the clip has no curves.
    public float length { get; set; } = 1f;
    public AnimationEvent[] events => eventList.ToArray();

    public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
}

public sealed class AnimationEvent
{
    public float time;
    public string functionName, stringParameter;
    public float floatParameter;
    public int intParameter;
    public Object objectReferenceParameter;

    // The state that fired the event (set by Animation when it fires).
    public AnimationState animationState { get; set; }
}

public sealed class AnimationState
{
    internal bool playing;

    internal AnimationState(AnimationClip clip, string name)
    {
        this.clip = clip;
        this.name = name;
    }

    public AnimationClip clip { get; }
    public string name { get; }
    public float length => clip.length;
    public float time { get; set; }
}

// Clips advance with game time; their AnimationEvents are sent to the GameObject as messages.
public sealed class Animation : Behaviour
{
    internal static readonly List<Animation> all = new();
    readonly List<AnimationState> states = new();
    readonly Queue<AnimationState> queued = new();
    AnimationState current;

    public Animation() => all.Add(this);

    public AnimationState this[string name] => states.Find(s => s.name == name);
    public bool isPlaying => current != null && current.playing;
    public bool IsPlaying(string name) => isPlaying && current.name == name;

    // Host view: the clip started last (null before any).
    public AnimationClip CurrentClip => current?.clip;

    public void AddClip(AnimationClip clip, string newName)
    {
        states.RemoveAll(s => s.name == newName);
        states.Add(new AnimationState(clip, newName));
    }

    public bool Play(string animation)
    {
        AnimationState s = Find(animation);
        queued.Clear();
        if (s != null)
            Begin(s);
        return s != null;
    }

    /// <summary>
    /// fadeLength is ignored: this stub switches to the clip at once, where Unity blends the two
    /// clips over fadeLength seconds.
    /// </summary>
    public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);

    // PlayNow (or nothing playing) starts the clip at once, else it starts when the current one ends.
    public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
    {
        // fadeLength is ignored here too, so a queued clip starts at full weight the moment the
        // current one ends, with no blend.
        AnimationState s = Find(animation);
        if (s != null && (queue == QueueMode.PlayNow || !isPlaying))
            Begin(s);
        else if (s != null)
            queued.Enqueue(s);
        return s;
    }

    AnimationState Find(string animation)
    {
        AnimationState s = this[animation];
        if (s == null)
            Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
        return s;
    }

    void Begin(AnimationState s)
    {
        if (current != null)
            current.playing = false;
        current = s;
        s.time = 0;
        s.playing = true;
    }

    internal void Tick(float dt)
    {
        if (destroyed)
            all.Remove(this);
        if (destroyed || !isPlaying || !isActiveAndEnabled)
            return;
        AnimationState s = current;
        float from = s.time;
        s.time += dt;
        if (s.time < s.length)
            Fire(s, from, s.time);
        else
        {
            Fire(s, from, s.length);
            s.time = s.length;
            s.playing = false;
            if (current == s && queued.Count > 0)
                Begin(queued.Dequeue());
        }
    }

    void Fire(AnimationState s, float from, float to)
    {
        foreach (AnimationEvent e in s.clip.events)
        {
            if ((e.time > from || (from == 0 && e.time == 0)) && e.time <= to && current == s)
            {
                e.animationState = s;
                Send(e);
            }
        }
    }

    // Like Unity: the receiver takes nothing, the event, or its string / float / int parameter.
    void Send(AnimationEvent e)
    {
        object[] args = { e, e.stringParameter ?? "", e.floatParameter, e.intParameter };
        bool received = false;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            object arg = args.FirstOrDefault(a => EngineHost.FindMethod(mb.GetType(), e.functionName, a)?.GetParameters().Length == 1);
            MethodInfo m = EngineHost.FindMethod(mb.GetType(), e.functionName, arg);
            if (m != null && gameObject.activeInHierarchy)
            {
                received = true;
                EngineHost.Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }
        if (!received)
            Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver!");
    }
}

/// <summary>
/// This Animator is empty: none of Unity's parameters, states or playback exist in this stub.
/// </summary>
public sealed class Animator : Behaviour { }

public sealed class AudioClip : Object
{
    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length => frequency > 0 ? (float)samples / frequency : 0f;

    /// <summary>
    /// stream is ignored and the clip holds no samples; only the count, channel and frequency
    /// fields are set.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
}

// Plays for the clip's length of game time (for ever with loop).
public sealed class AudioSource : Behaviour
{
    double startedAt;
    float offset;
    bool playing;

    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public float volume { get; set; } = 1f;
    public bool playOnAwake { get; set; } = true;
    public float spatialBlend { get; set; }

    float Elapsed => (float)(Time.timeD - startedAt);

    public bool isPlaying => playing && clip != null && isActiveAndEnabled && (loop || Elapsed < clip.length - 1e-5f);

    // Playback position in seconds.
    public float time
    {
        get => !playing || clip == null ? offset : loop && clip.length > 0 ? Elapsed % clip.length : Math.Min(Elapsed, clip.length);
        set
        {
            if (playing)
                startedAt = Time.timeD - value;
            else
                offset = value;
        }
    }

    public void Play()
    {
        startedAt = Time.timeD - offset;
        offset = 0;
        playing = clip != null;
    }

    public void Stop()
    {
        playing = false;
        offset = 0;
    }
}

public class TextAsset : Object
{
    public TextAsset(string text) => bytes = Encoding.UTF8.GetBytes(text ?? "");
    internal TextAsset(byte[] data) => bytes = data;

    public byte[] bytes { get; }
    public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public sealed class Texture2D : Texture
{
    readonly Color[] pixels;

    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
        pixels = new Color[width * height];
    }

    // Counts Apply calls (Unity's counter of texture updates).
    public uint updateCount { get; private set; }

    public void SetPixel(int x, int y, Color color)
    {
        if (x >= 0 && y >= 0 && x < width && y < height)
            pixels[y * width + x] = color;
    }

    /// <summary>
    /// Out-of-range coordinates are always clamped here, unlike Unity, which clamps or repeats them
    /// by the texture's wrapMode (Repeat by default); an empty texture gives Color.clear.
    /// </summary>
    public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

    public Color[] GetPixels() => (Color[])pixels.Clone();

    // Copies the source rect of RenderTexture.active to (destX, destY).
    public void ReadPixels(Rect source, int destX, int destY)
    {
        RenderTexture rt = RenderTexture.active;
        // With no active RenderTexture, Unity reads from the screen; this stub logs an error and
        // leaves the pixels unchanged.
        if (rt == null)
        {
            Debug.LogError("ReadPixels: no active RenderTexture");
            return;
        }
        for (int y = 0; y < (int)source.height; y++)
        {
            for (int x = 0; x < (int)source.width; x++)
                SetPixel(destX + x, destY + y, rt.GetPixel((int)source.x + x, (int)source.y + y));
        }
    }

    public void Apply() => updateCount++;
}

public sealed class RenderTexture : Texture
{
    public RenderTexture(int width, int height, int depth)
    {
        this.width = width;
        this.height = height;
        this.depth = depth;
        Pixels = new Color[width * height];
    }

    public static RenderTexture active { get; set; }
    public int depth { get; set; }

    // Host-set content, rows from the bottom (width * height).
    public Color[] Pixels { get; set; }

    internal Color GetPixel(int x, int y) =>
        x >= 0 && y >= 0 && x < width && y < height && y * width + x < Pixels.Length ? Pixels[y * width + x] : Color.clear;
}

public sealed class Shader : Object
{
    static readonly Dictionary<string, Shader> known = new();

    // The same Shader for the same name.
    public static Shader Find(string name)
    {
        // Any name gives a Shader, made on first use, unlike Unity, which returns null for a
        // shader it cannot find.
        if (!known.TryGetValue(name, out Shader s))
            known[name] = s = new Shader { name = name };
        return s;
    }
}

public class Material : Object
{
    readonly Dictionary<string, Texture> textures = new();

    public Material(Shader shader) => this.shader = shader;

    public Shader shader { get; set; }

    public void SetTexture(string name, Texture value) => textures[name] = value;
    public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
}

// Load reads Application.dataPath + "/Resources/" + path + ".*".
public static class Resources
{
    static readonly string[] audio = { ".wav", ".mp3", ".ogg" }, text = { ".txt", ".bytes", ".json", ".xml", ".lua" };

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

    public static Object Load(string path, Type type)
    {
        string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
        string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
        return file == null ? null : MakeAsset(path, Path.GetExtension(file), type, file);
    }

    // An AudioClip lasts 1 s; a TextAsset holds the file (empty without one); a GameObject is a
    // blank placeholder with a RectTransform, not in the scene. The extension decides for type Object.
    internal static Object MakeAsset(string name, string ext, Type type, string file)
    {
        ext = ext.ToLowerInvariant();
        bool any = type == typeof(Object);
        if (type == typeof(AudioClip) || any && audio.Contains(ext))
            return AudioClip.Create(name, 44100, 1, 44100, false);
        if (type == typeof(TextAsset) || any && text.Contains(ext))
            return new TextAsset(file != null ? File.ReadAllBytes(file) : new byte[0]) { name = Path.GetFileName(name) };
        if (type != typeof(GameObject) && !any)
            return null;
        GameObject go = new GameObject(Path.GetFileName(name), true);
        go.SwapToRectTransform();
        return go;
    }
}

// A bundle file is a text file naming one asset per line.
public sealed class AssetBundle : Object
{
    internal static readonly Dictionary<string, AssetBundle> loaded = new();
    readonly Dictionary<string, Object> assets = new();
    string path;
    string[] lines;

    // Null (with an error logged) when the file is missing or already loaded.
    public static AssetBundle LoadFromFile(string path)
    {
        string full = Path.GetFullPath(path);
        if (!File.Exists(full) || loaded.ContainsKey(full))
        {
            Debug.LogError(File.Exists(full) ? "The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded." : "Unable to open archive file: " + path);
            return null;
        }
        string[] names = File.ReadAllLines(full).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        return loaded[full] = new AssetBundle { name = Path.GetFileName(path), path = full, lines = names };
    }

    public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
    public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

    // Matches a line by full name, file name or file name without extension (any case); the same object each time.
    public Object LoadAsset(string name, Type type)
    {
        if (type == typeof(AssetBundleManifest))
            return name == "AssetBundleManifest" ? new AssetBundleManifest(lines) { name = name } : null;
        string line = lines.FirstOrDefault(l => Same(l, name) || Same(Path.GetFileName(l), name) || Same(Path.GetFileNameWithoutExtension(l), name));
        if (line == null)
            return null;
        if (!assets.TryGetValue(line, out Object o) || o == null)
            o = assets[line] = Resources.MakeAsset(Path.GetFileNameWithoutExtension(line), Path.GetExtension(line), type, null);
        return type.IsInstanceOfType(o) ? o : null;
    }

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public Object[] LoadAllAssets() => lines.Select(LoadAsset).ToArray();

    public void Unload(bool unloadAllLoadedObjects)
    {
        loaded.Remove(path);
        if (unloadAllLoadedObjects)
        {
            foreach (Object o in assets.Values.Where(o => o != null))
                EngineHost.DestroyNow(o, false);
        }
        destroyed = true;
    }
}

public sealed class AssetBundleManifest : Object
{
    readonly string[] bundles;

    internal AssetBundleManifest(string[] bundles) => this.bundles = bundles;

    public string[] GetAllAssetBundles() => (string[])bundles.Clone();
}
