// Stand-in for UnityEngine's Object (the engine is not on this machine): names, the engine's null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        [SerializeField] private string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>
        /// RuntimeHelpers.GetHashCode is not guaranteed to differ between live objects, so two
        /// objects may share an ID here. Unity gives each object its own instance ID.
        /// </summary>
        public int GetInstanceID() { return RuntimeHelpers.GetHashCode(this); }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        // Destroy takes effect at the end of the frame.
        public static void Destroy(Object obj, float t = 0f)
        {
            // The delay t is never read, so the object is queued for the end of the current frame
            // whatever t is. Unity waits t seconds before destroying it.
            if (!IsNull(obj))
                PlayerLoop.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            if (obj is GameObject go)
                go.DestroyNow();
            else if (obj is Component c)
                c.DestroyNow();
            else
                obj.destroyed = true;
        }

        /// <summary>
        /// The body is empty, so the target is not moved anywhere. Unity moves it to a scene that
        /// survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Clone(original, parent, false, null);
            Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        // Components of live objects active in the hierarchy, roots in creation order, children in sibling order.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in GameObject.roots.ToArray())
                if (root.activeSelf)
                    foreach (Component c in root.GetComponentsInChildren<Component>())
                        if (c is T t)
                            found.Add(t);
            return found.ToArray();
        }

        #region Cloning
        // Serialized fields (public or [SerializeField]) are copied as the engine's serializer would:
        // references inside the cloned hierarchy point at the clones, other objects stay shared,
        // [Serializable] plain classes, arrays and lists are copied; other fields keep their initial values.
        static Object Clone(Object original, Transform parent, bool worldPositionStays, object unused)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                    ScriptableObject.Init(copy);
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map, 0);
            clone.name = source.name + "(Clone)";
            Vector3 worldPosition = source.transform.position;
            Quaternion worldRotation = source.transform.rotation;
            clone.activeSelfField = false;
            clone.transform.SetParentInternal(parent);
            if (worldPositionStays)
            {
                clone.transform.position = worldPosition;
                clone.transform.rotation = worldRotation;
            }
            clone.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, false);
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    map[c] = go.transform;
                else
                    map[c] = go.Attach((Component)Create(c.GetType()));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.activeSelfField = child.gameObject.activeSelf;
                childClone.transform.SetParentInternal(go.transform);
            }
            return go;
        }

        internal static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                            list.Add(f);
                serializedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out object clone) ? clone : o;
            if (value is UnityEventBase e)
                return e.CloneFor(map);
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= 10 || !IsSerializable(value.GetType()))
                return null;
            object plain = Create(value.GetType());
            CopyFields(value, plain, map, depth + 1);
            return plain;
        }
        #endregion
    }
}
