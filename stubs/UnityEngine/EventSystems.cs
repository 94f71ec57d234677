// Stand-in for UnityEngine.EventSystems (engine not available here): event data and an EventTrigger that the host drives by calling its On* methods.
using System.Collections.Generic;

namespace UnityEngine.EventSystems;

// Base of every UI component; adding one gives the GameObject a RectTransform.
public abstract class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class EventSystem : UIBehaviour
{
    public static EventSystem current { get; set; }

    void OnEnable() => current ??= this;

    void OnDisable()
    {
        if (current == this)
            current = null;
    }
}

public class BaseEventData
{
    // The event system is not kept: the host calls the handlers directly.
    public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

    public Vector2 position { get; set; }
    public Vector2 delta { get; set; }
}

public enum EventTriggerType
{
    PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
    Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12,
    BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
}

// Each On* call invokes, in order, the callbacks of the entries whose eventID matches.
public class EventTrigger : MonoBehaviour
{
    public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new();
    }

    public List<Entry> triggers { get; set; } = new();

    void Execute(EventTriggerType id, BaseEventData eventData)
    {
        foreach (Entry e in triggers.ToArray())
        {
            if (e.eventID == id)
                e.callback?.Invoke(eventData);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
    public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
    public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
    public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
    public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
}
