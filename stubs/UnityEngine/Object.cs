// Stand-in for UnityEngine's Object, GameObject, Component and Behaviour (engine not available here): a plain object graph driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public class Object
{
    static int lastId;
    int id = Interlocked.Increment(ref lastId);
    string objName = "";
    internal bool destroyed;

    public virtual string name
    {
        get => objName;
        set => objName = value ?? "";
    }

    public int GetInstanceID() => id;

    static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
    public override int GetHashCode() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";

    // A GameObject (or a component's GameObject) is deep-copied with its children and components;
    // other objects are copied field by field.
    public static Object Instantiate(Object original)
    {
        if (IsNull(original))
            throw new ArgumentException("The Object you want to instantiate is null.");
        if (original is GameObject go)
            return go.CloneIntoScene(out _);
        if (original is Component c)
        {
            c.gameObject.CloneIntoScene(out Dictionary<Object, Object> map);
            return map[c];
        }
        // Any other object gets a shallow field copy here and shares its lists, arrays and
        // referenced objects with the original, where Unity builds the copy from the object's
        // serialized data.
        Object copy = (Object)original.MemberwiseClone();
        copy.id = Interlocked.Increment(ref lastId);
        copy.name = original.name + "(Clone)";
        return copy;
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

    // Destroyed at the end of the frame (after t more seconds of game time when t > 0).
    public static void Destroy(Object obj, float t = 0f)
    {
        if (!IsNull(obj))
            EngineHost.QueueDestroy(obj, t);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (!IsNull(obj))
            EngineHost.DestroyNow(obj, true);
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (IsNull(go))
            Debug.LogWarning("DontDestroyOnLoad: the object is null");
        else
            go.transform.root.gameObject.keepOnLoad = true;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool isAsset, keepOnLoad;
    bool active = true;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) : this(name, false) { }

    // An asset (bundle or Resources placeholder, or a copy being built) is not in the scene and gets no messages.
    internal GameObject(string name, bool asset)
    {
        this.name = name;
        isAsset = asset;
        Attach(new Transform());
        if (!asset)
            EngineHost.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined in
    /// the tag manager.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    /// <summary>
    /// Any int is accepted as a layer in this stub; Unity logs an error for a layer outside 0 to
    /// 31.
    /// </summary>
    public int layer { get; set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && !isAsset && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value || destroyed)
            return;
        active = value;
        EngineHost.RefreshTree(transform);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // Awake and OnEnable run at once when the object is active, else on its activation.
    public Component AddComponent(Type type)
    {
        if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
        {
            Debug.LogError("AddComponent: " + type + " is not a component type");
            return null;
        }
        bool ui = type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type);
        if (ui && !(transform is RectTransform))
            SwapToRectTransform();
        if (typeof(Transform).IsAssignableFrom(type))
            return transform;
        Component c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        if (c is MonoBehaviour mb && !isAsset)
        {
            EngineHost.behaviours.Add(mb);
            mb.UpdateState();
        }
        return c;
    }

    internal void Attach(Component c)
    {
        c.go = this;
        components.Add(c);
    }

    // Replaces the Transform by a RectTransform with the same values, parent and children.
    internal void SwapToRectTransform()
    {
        Transform old = transform;
        RectTransform rt = new RectTransform { go = this, parentT = old.parentT };
        rt.CopyFrom(old);
        if (old.parentT != null)
            old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
        rt.children.AddRange(old.children);
        rt.children.ForEach(child => child.parentT = rt);
        old.children.Clear();
        old.destroyed = true;
        components[0] = rt;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    // Calls the named method (any visibility) on every MonoBehaviour of an active object.
    public void SendMessage(string methodName, object value = null)
    {
        if (!activeInHierarchy)
            return;
        bool received = false;
        foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
        {
            MethodInfo m = EngineHost.FindMethod(mb.GetType(), methodName, value);
            if (m != null && !mb.destroyed)
            {
                received = true;
                EngineHost.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }
        if (!received)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    // Finds an active object by name, or by path "A/B/C" (a leading "/" asks for A to be a root).
    public static GameObject Find(string name)
    {
        string[] parts = name.Trim('/').Split('/');
        foreach (GameObject go in EngineHost.objects)
        {
            if (!go.activeInHierarchy || go.name != parts[^1])
                continue;
            Transform t = go.transform;
            int i = parts.Length - 2;
            for (; i >= 0 && t.parentT != null && t.parentT.name == parts[i]; i--)
                t = t.parentT;
            if (i < 0 && (!name.StartsWith("/") || t.parentT == null))
                return go;
        }
        return null;
    }

    /// <summary>
    /// A tag that is not defined just finds nothing in this stub and gives null, unlike Unity,
    /// which throws for it.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) =>
        EngineHost.objects.FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);

    // Copies this tree outside the scene, then brings the copy to life (Awake, OnEnable).
    internal GameObject CloneIntoScene(out Dictionary<Object, Object> map)
    {
        map = new Dictionary<Object, Object>();
        GameObject copy = CloneTree(map);
        foreach (KeyValuePair<Object, Object> pair in map)
        {
            if (pair.Key is Component src && !(src is Transform))
                CopyFields(src, (Component)pair.Value, map);
        }
        copy.name = name + "(Clone)";
        foreach (GameObject go in map.Values.OfType<GameObject>())
        {
            go.isAsset = false;
            EngineHost.objects.Add(go);
            EngineHost.behaviours.AddRange(go.components.OfType<MonoBehaviour>());
        }
        EngineHost.RefreshTree(copy.transform);
        return copy;
    }

    GameObject CloneTree(Dictionary<Object, Object> map)
    {
        GameObject copy = new GameObject(name, true) { tag = tag, layer = layer, active = active };
        map[this] = copy;
        if (transform is RectTransform)
            copy.SwapToRectTransform();
        copy.transform.CopyFrom(transform);
        map[transform] = copy.transform;
        foreach (Component c in components.Skip(1))
        {
            Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.Attach(cc);
            map[c] = cc;
        }
        foreach (Transform child in transform.children)
        {
            Transform ct = child.gameObject.CloneTree(map).transform;
            ct.parentT = copy.transform;
            copy.transform.children.Add(ct);
        }
        return copy;
    }

    // Copies the component's own fields: references into the copied tree point at the copies, lists
    // and arrays are copied, UnityEvents start empty; other objects are shared.
    static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
    {
        if (src is Behaviour b)
            ((Behaviour)dst).enabledField = b.enabledField;
        for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
        {
            // Every declared instance field is copied here, private and non-serialized ones too,
            // where Unity copies only serialized fields and leaves the others at a new instance's
            // initial values; instances of plain serializable classes are shared here instead of
            // being copied as Unity does.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(dst, Remap(f.GetValue(src), map));
        }
    }

    static object Remap(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o)
            return map.TryGetValue(o, out Object m) ? m : o;
        // A UnityEvent also loses its persistent listeners here, which Unity keeps on Instantiate
        // because they are serialized.
        if (v is Events.UnityEventBase)
            return Activator.CreateInstance(v.GetType());
        if (v is Array arr)
        {
            Array a = (Array)arr.Clone();
            for (int i = 0; i < a.Length; i++)
                a.SetValue(Remap(a.GetValue(i), map), i);
            return a;
        }
        if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
        {
            IList l = (IList)Activator.CreateInstance(v.GetType());
            foreach (object e in list)
                l.Add(Remap(e, map));
            return l;
        }
        return v;
    }
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go?.transform;

    public override string name
    {
        get => go != null ? go.name : base.name;
        set
        {
            if (go != null)
                go.name = value;
            else
                base.name = value;
        }
    }

    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
}

public class Behaviour : Component
{
    internal bool enabledField = true;

    // Disabled behaviours get no Update; a change calls OnEnable / OnDisable.
    public bool enabled
    {
        get => enabledField;
        set
        {
            if (enabledField == value)
                return;
            enabledField = value;
            (this as MonoBehaviour)?.UpdateState();
        }
    }

    public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
}
