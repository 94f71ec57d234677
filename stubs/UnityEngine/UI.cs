// Stand-in for UnityEngine.UI (engine not available here): plain UI components with their values and events; the host drives clicks and drags.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class Graphic : UIBehaviour
{
    public Color color { get; set; } = Color.white;
    public Material material { get; set; }
    public bool raycastTarget { get; set; } = true;
    public RectTransform rectTransform => transform as RectTransform;

    // Called when what the graphic shows changes (a new text).
    UnityAction m_OnDirtyVertices;
    public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertices += action;
    protected void SetVerticesDirty() => m_OnDirtyVertices?.Invoke();
}

public class Image : Graphic { }

// Layout is estimated: a wide (CJK) character takes fontSize, any other half of it; lines wrap at the rect's width.
public class Text : Graphic
{
    string m_Text = "";

    public string text
    {
        get => m_Text;
        set
        {
            if (m_Text == (value ?? "")) return;
            m_Text = value ?? "";
            SetVerticesDirty();
        }
    }

    public int fontSize { get; set; } = 14;
    public float lineSpacing { get; set; } = 1f;

    float CharWidth(char c) => c >= '\u2E80' ? fontSize : fontSize * 0.5f;

    public float preferredWidth => m_Text.Split('\n').Max(line => line.Sum(CharWidth));

    // Lines after wrapping * fontSize * lineSpacing; 0 for empty text.
    public float preferredHeight
    {
        get
        {
            if (m_Text.Length == 0)
                return 0f;
            float width = rectTransform != null ? rectTransform.rect.width : 0f;
            int lines = 0;
            foreach (string paragraph in m_Text.Split('\n'))
            {
                lines++;
                float x = 0;
                foreach (char c in paragraph)
                {
                    if (width > 0 && x > 0 && x + CharWidth(c) > width)
                    {
                        lines++;
                        x = 0;
                    }
                    x += CharWidth(c);
                }
            }
            return lines * fontSize * lineSpacing;
        }
    }
}

public class Selectable : UIBehaviour
{
    public bool interactable { get; set; } = true;
    /// <summary>
    /// Only this flag counts in this stub; Unity's Selectable is also not interactable under a
    /// CanvasGroup that disallows interaction.
    /// </summary>
    public bool IsInteractable() => interactable;
}

public class Button : Selectable
{
    public class ButtonClickedEvent : UnityEvent { }

    public ButtonClickedEvent onClick { get; set; } = new();

    // Invokes onClick when the button is active and interactable.
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // eventData is ignored, so any pointer button clicks the button here; Unity's Button
        // reacts only to the left button.
        if (IsActive() && IsInteractable())
            onClick.Invoke();
    }
}

public class Toggle : Selectable
{
    public class ToggleEvent : UnityEvent<bool> { }

    bool m_IsOn;
    public ToggleEvent onValueChanged = new();

    // A change invokes onValueChanged.
    public bool isOn
    {
        get => m_IsOn;
        set
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            onValueChanged.Invoke(value);
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // As with Button, any pointer button toggles here, where Unity's Toggle takes only the
        // left button.
        if (IsActive() && IsInteractable())
            isOn = !isOn;
    }
}

public class Dropdown : Selectable
{
    public class OptionData
    {
        public OptionData(string text) => this.text = text;
        public string text { get; set; }
    }

    public class DropdownEvent : UnityEvent<int> { }

    int m_Value;

    public Text captionText { get; set; }
    public List<OptionData> options { get; set; } = new();
    public DropdownEvent onValueChanged { get; set; } = new();

    // Clamped to the options; a change shows the option in captionText and invokes onValueChanged.
    public int value
    {
        get => m_Value;
        set
        {
            if (value == m_Value || options.Count == 0)
                return;
            m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            onValueChanged.Invoke(m_Value);
        }
    }

    public void RefreshShownValue()
    {
        if (captionText != null)
            captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text ?? "" : "";
    }

    public void AddOptions(List<string> names)
    {
        options.AddRange(names.Select(n => new OptionData(n)));
        RefreshShownValue();
    }
}

public class InputField : Selectable
{
    public class SubmitEvent : UnityEvent<string> { }

    public SubmitEvent onEndEdit { get; set; } = new();
    public string text { get; set; } = "";

    // Ends editing: invokes onEndEdit with the text.
    public void DeactivateInputField() => onEndEdit.Invoke(text);
}

/// <summary>
/// Holds matchWidthOrHeight and does nothing with it: no canvas is scaled here, unlike Unity's
/// CanvasScaler.
/// </summary>
public class CanvasScaler : UIBehaviour
{
    public float matchWidthOrHeight { get; set; }
}

// A drag moves content by the pointer's movement; afterwards the content glides on with decaying velocity (LateUpdate).
public class ScrollRect : UIBehaviour
{
    bool dragging;
    Vector2 pointerStart, contentStart, prevPosition;

    public RectTransform content { get; set; }
    public RectTransform viewport { get; set; }
    public bool horizontal { get; set; } = true;
    public bool vertical { get; set; } = true;
    public bool inertia { get; set; } = true;
    public float decelerationRate { get; set; } = 0.135f;
    public Vector2 velocity { get; set; }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsActive() || content == null)
            return;
        pointerStart = eventData.position;
        contentStart = content.anchoredPosition;
        dragging = true;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!dragging || !IsActive() || content == null)
            return;
        // The pointer's screen delta moves the content as it is: unlike Unity, it is not converted
        // into the viewport's local space, and the content is never held inside the viewport's
        // bounds the way Unity's default elastic movement holds it.
        Vector2 pos = contentStart + (eventData.position - pointerStart), old = content.anchoredPosition;
        content.anchoredPosition = new Vector2(horizontal ? pos.x : old.x, vertical ? pos.y : old.y);
    }

    public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

    protected virtual void LateUpdate()
    {
        if (content == null)
            return;
        float dt = Time.unscaledDeltaTime;
        if (!dragging && velocity != Vector2.zero)
        {
            if (inertia)
            {
                Vector2 v = velocity * Mathf.Pow(decelerationRate, dt);
                velocity = new Vector2(Mathf.Abs(v.x) < 1 ? 0 : v.x, Mathf.Abs(v.y) < 1 ? 0 : v.y);
                content.anchoredPosition += velocity * dt;
            }
            else
                velocity = Vector2.zero;
        }
        if (dragging && inertia && dt > 0)
            velocity = Vector2.Lerp(velocity, (content.anchoredPosition - prevPosition) / dt, dt * 10);
        prevPosition = content.anchoredPosition;
    }
}
