// Stand-in for UnityEngine's GameObject (the engine is not on this machine): components, active state, hierarchy roots.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        // Scene roots in creation order.
        internal static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool root)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects made outside the UI; the casts to RectTransform in ConsoleFront rely on
            // this.
            m_Transform = (Transform)Attach(new RectTransform());
            if (root)
                roots.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parentField)
                    if (!t.gameObject.activeSelfField)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed)
                return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy)
                PlayerLoop.ActiveChanged(this, !was);
        }

        internal Component Attach(Component component)
        {
            component.gameObjectField = this;
            components.Add(component);
            if (component is MonoBehaviour)
                PlayerLoop.live.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Every object already carries a RectTransform.
            if (typeof(Transform).IsAssignableFrom(type))
                return m_Transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
                        AddComponent(needed);
            Component component = Attach((Component)Create(type));
            if (activeInHierarchy)
                PlayerLoop.Activate(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        // Self first, then children depth first in sibling order.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T found && found != null)
                    return found;
            return default(T);
        }

        // Calls the method on every component that has it (private methods too); inactive objects get no messages.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (destroyed || !activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (!c.destroyed && PlayerLoop.Send(c, methodName, value, true))
                    received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// Matches the exact name only, so a path such as a/b finds nothing here, unlike Unity,
        /// which follows such paths; inactive objects are skipped, as in Unity, because
        /// GetComponentsInChildren leaves them out.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in roots.ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    if (t.name == name)
                        return t.gameObject;
            return null;
        }

        // OnDisable, then OnDestroy on every component that woke, children too; the object leaves its parent.
        internal void DestroyNow()
        {
            if (destroyed)
                return;
            if (activeInHierarchy)
                PlayerLoop.ActiveChanged(this, false);
            DestroyTree(this);
            if (!ReferenceEquals(transform.parentField, null))
                transform.parentField.children.Remove(transform);
            transform.parentField = null;
            roots.Remove(this);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform))
                    c.DestroyNow();
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
        }
    }
}
