// Stand-in for UnityEngine.EventSystems (the engine is not on this machine): UIBehaviour, EventTrigger and its event data.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class BaseEventData { }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

        // Invokes the entries for that event (the engine's event system does this on pointer events).
        internal void Fire(EventTriggerType id)
        {
            foreach (Entry entry in m_Delegates.ToArray())
                if (entry.eventID == id)
                    entry.callback.Invoke(new BaseEventData());
        }
    }
}
