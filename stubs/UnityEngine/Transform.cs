// Stand-in for UnityEngine's Transform and RectTransform (engine not available here): plain hierarchy and local/world values.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    internal virtual void CopyFrom(Transform t)
    {
        localPosition = t.localPosition;
        localRotation = t.localRotation;
        localScale = t.localScale;
    }

    public Transform parent
    {
        get => parentT;
        set => SetParent(value, true);
    }

    public Transform root => parentT == null ? this : parentT.root;
    public int childCount => children.Count;

    public Transform GetChild(int index) =>
        index >= 0 && index < children.Count ? children[index] : throw new IndexOutOfRangeException("Transform child out of bounds");

    // World values: position = parent.position + parent.rotation * (parent.lossyScale-scaled local).
    public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

    public Vector3 position
    {
        get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
        set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => parentT == null ? localRotation : parentT.rotation * localRotation;
        set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }

    public Vector3 eulerAngles
    {
        get => rotation.eulerAngles;
        set => rotation = Quaternion.Euler(value);
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    /// <summary>
    /// Scale is applied per axis before each level's rotation, so a rotated child of a
    /// non-uniformly scaled parent is never skewed here as it is under Unity's matrix-based
    /// transforms; lossyScale likewise ignores rotation.
    /// </summary>
    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

    public Vector3 InverseTransformPoint(Vector3 p) => Unscale(Quaternion.Inverse(rotation) * (p - position), lossyScale);

    static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        for (Transform t = p; t != null; t = t.parentT)
        {
            if (t == this)
            {
                Debug.LogError("SetParent: cannot parent " + name + " under itself or its child");
                return;
            }
        }
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = Unscale(scale, p == null ? Vector3.one : p.lossyScale);
        }
        EngineHost.RefreshTree(this);
    }

    // A child (active or not) by name, or by path "a/b/c" below this transform.
    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            t = t.children.Find(c => c.name == part);
            if (t == null)
                return null;
        }
        return t;
    }
}

// anchoredPosition is the local x/y; no layout pass runs.
public sealed class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

    public Vector2 anchoredPosition
    {
        get => localPosition;
        set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }

    public Vector3 anchoredPosition3D
    {
        get => localPosition;
        set => localPosition = value;
    }

    public Vector2 offsetMin
    {
        get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
        set
        {
            Vector2 d = value - offsetMin;
            sizeDelta -= d;
            anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
        }
    }

    public Vector2 offsetMax
    {
        get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
        set
        {
            Vector2 d = value - offsetMax;
            sizeDelta += d;
            anchoredPosition += Vector2.Scale(d, pivot);
        }
    }

    // sizeDelta plus the anchors' share of the parent's rect.
    public Rect rect
    {
        get
        {
            Vector2 parentSize = parentT is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero;
            Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, parentSize);
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }

    internal override void CopyFrom(Transform t)
    {
        base.CopyFrom(t);
        if (t is RectTransform r)
        {
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            pivot = r.pivot;
            sizeDelta = r.sizeDelta;
        }
    }
}
