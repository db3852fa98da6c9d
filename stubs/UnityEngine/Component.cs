// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject (the engine is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awoken, started, enableCalled;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField.transform; } }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectField.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObjectField.SendMessage(methodName, value, options);
        }

        internal virtual bool IsEnabled { get { return true; } }

        internal void DestroyNow()
        {
            // A Transform is skipped here without any message, whereas Unity refuses to destroy a
            // Transform on its own and logs an error.
            if (destroyed || this is Transform)
                return;
            if (enableCalled)
            {
                enableCalled = false;
                PlayerLoop.Send(this, "OnDisable");
            }
            if (awoken)
                PlayerLoop.Send(this, "OnDestroy");
            if (this is MonoBehaviour mb)
                mb.StopAllCoroutines();
            destroyed = true;
            gameObjectField.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        internal override bool IsEnabled { get { return m_Enabled; } }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (!destroyed && gameObject.activeInHierarchy)
                {
                    if (value)
                        PlayerLoop.Activate(this);
                    else if (enableCalled)
                    {
                        enableCalled = false;
                        PlayerLoop.Send(this, "OnDisable");
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // As in the engine, an object inactive in the hierarchy starts no coroutine and an error is logged.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this))
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.running.ToArray())
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                    c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.running.ToArray())
                if (ReferenceEquals(c.owner, this))
                    c.Stop();
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject asset = (ScriptableObject)Create(type);
            Init(asset);
            return asset;
        }

        internal static void Init(Object asset)
        {
            PlayerLoop.Send(asset, "Awake");
            PlayerLoop.Send(asset, "OnEnable");
        }
    }
}
