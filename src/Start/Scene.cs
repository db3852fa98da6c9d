using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the engine's scene loader and asset database would do: objects are built under an inactive
/// root, their serialized fields are set by name, and the root is activated once everything is
/// wired, so Awake runs on filled fields. Prefab originals live under a root that stays inactive.
/// </summary>
public static class Scene
{
    public static GameObject Root;
    public static GameObject Prefabs;

    public static void Begin()
    {
        Root = new GameObject("Scene");
        Root.SetActive(false);
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);
    }

    /// <summary>
    /// Sets a field (private ones too, in the type or any base type) by name, as the loader does.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        FieldInfo info = FindField(target.GetType(), field);
        if (info == null)
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        info.SetValue(target, value);
    }

    public static T Get<T>(object target, string field)
    {
        FieldInfo info = FindField(target.GetType(), field);
        if (info == null)
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        return (T)info.GetValue(target);
    }

    static FieldInfo FindField(Type type, string field)
    {
        for (; type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
                return info;
        }
        return null;
    }

    public static GameObject Object(string name, Transform parent = null)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent != null ? parent : Root.transform, false);
        return gameObject;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Object(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A prefab original: an object under the inactive prefab root, only ever instantiated.
    /// </summary>
    public static T Prefab<T>(string name) where T : Component
    {
        return Add<T>(name, Prefabs.transform);
    }

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }
}
