// Stand-in for the Unity engine: Resources (ScriptableObjects and TextAssets from JSON files
// beside the program, prefabs registered by the host).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine;

public static class Resources
{
    public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
    static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    static Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

    /// <summary>Host side: makes prefab a prefab asset (no messages; its clones are active as it was built) loadable at path.</summary>
    public static GameObject RegisterPrefab(string path, GameObject prefab)
    {
        MarkAsset(prefab);
        prefab.SetActive(true);
        prefabs[path] = prefab;
        return prefab;
    }

    static void MarkAsset(GameObject g)
    {
        g.asset = true;
        foreach (Transform t in g.transform.children) MarkAsset(t.gameObject);
    }

    /// <summary>The same asset until it is unloaded; null when missing.</summary>
    public static T Load<T>(string path) where T : Object
    {
        Type type = typeof(T);
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            prefabs.TryGetValue(path, out GameObject p);
            return p == null ? null : p as T ?? p.GetComponent<T>();
        }
        if (loaded.TryGetValue((path, type), out Object o) && o != null) return (T)o;
        string file = Path.Combine(folder, path + ".json");
        if (!File.Exists(file)) return null;
        string text = File.ReadAllText(file);
        Object asset = type == typeof(TextAsset) ? new TextAsset(text) : (Object)JsonConvert.DeserializeObject(text, type);
        asset.name = Path.GetFileName(path);
        loaded[(path, type)] = asset;
        return (T)asset;
    }

    public static void UnloadAsset(Object assetToUnload)
    {
        foreach (var kv in new List<KeyValuePair<(string, Type), Object>>(loaded))
            if (ReferenceEquals(kv.Value, assetToUnload)) loaded.Remove(kv.Key);
    }

    internal static void Clear()
    {
        prefabs.Clear();
        loaded.Clear();
    }
}
