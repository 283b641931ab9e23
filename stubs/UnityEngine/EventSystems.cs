// Stand-in for the Unity engine (UnityEngine.EventSystems: EventSystem with the selected object, event
// data, raycast results, EventTrigger and the pointer handler interfaces the console's click calls).
// Written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Imitates Unity's event-system types in reduced form: EventSystem keeps enabled systems in
    /// order, the first being current.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }

    /// <summary>The enabled EventSystems; `current` is the first of them.</summary>
    public class EventSystem : UIBehaviour
    {
        internal static readonly List<EventSystem> systems = new List<EventSystem>();
        [NonSerialized] GameObject m_Selected;

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set { if (value != null) { systems.Remove(value); systems.Insert(0, value); } }
        }

        public GameObject currentSelectedGameObject => m_Selected;
        /// <summary>
        /// Only stores the object; Unity also sends Deselect and Select events to the old and new
        /// objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;

        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, whereas Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>Calls its entries' callbacks for the pointer events the console's click sends.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id) e.callback?.Invoke(eventData);
        }

        /// <summary>
        /// Only click, down and up are handled, so entries for other event types never fire, unlike
        /// Unity's.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }
}
