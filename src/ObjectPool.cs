using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of prefabs so platforms, tubes and shooter balls are reused instead of
/// made and destroyed. Pooled copies wait, deactivated, under the scene's pool object.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    // Free copies per prefab, and the prefab each spawned copy came from.
    private readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

    private static ObjectPool Instance
    {
        get { return Singleton<ObjectPool>.Instance; }
    }

    /// <summary>
    /// Makes initialCount copies up front. A prefab already pooled is left as it is.
    /// </summary>
    public static void CreatePool(GameObject prefab, int initialCount)
    {
        if (prefab == null || Instance.pooledObjects.ContainsKey(prefab))
        {
            return;
        }
        List<GameObject> list = new List<GameObject>();
        Instance.pooledObjects.Add(prefab, list);
        // The prefab is switched off while it is copied, so the copies stay inactive and do not
        // wake up before their first Spawn.
        bool wasActive = prefab.activeSelf;
        prefab.SetActive(false);
        while (list.Count < initialCount)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.parent = Instance.transform;
            list.Add(obj);
        }
        prefab.SetActive(wasActive);
    }

    /// <summary>
    /// Takes a free copy (or makes one when the pool is empty), puts it under parent at the given
    /// local position and rotation, and activates it. An unpooled prefab gives a plain copy that
    /// Recycle will destroy.
    /// </summary>
    public static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        List<GameObject> list;
        if (!Instance.pooledObjects.TryGetValue(prefab, out list))
        {
            GameObject plain = Instantiate(prefab);
            Place(plain, parent, position, rotation);
            return plain;
        }
        GameObject obj = null;
        // Copies destroyed with a scene read as null and are skipped.
        while (obj == null && list.Count > 0)
        {
            obj = list[0];
            list.RemoveAt(0);
        }
        if (obj == null)
        {
            obj = Instantiate(prefab);
        }
        Place(obj, parent, position, rotation);
        obj.SetActive(true);
        Instance.spawnedObjects[obj] = prefab;
        return obj;
    }

    /// <summary>
    /// Deactivates a spawned copy and gives it back to its prefab's pool; anything not spawned
    /// from a pool is destroyed.
    /// </summary>
    public static void Recycle(GameObject obj)
    {
        GameObject prefab;
        if (obj == null)
        {
            return;
        }
        if (!Instance.spawnedObjects.TryGetValue(obj, out prefab))
        {
            Destroy(obj);
            return;
        }
        Instance.spawnedObjects.Remove(obj);
        obj.SetActive(false);
        obj.transform.parent = Instance.transform;
        Instance.pooledObjects[prefab].Add(obj);
    }

    private static void Place(GameObject obj, Transform parent, Vector3 position, Quaternion rotation)
    {
        Transform trans = obj.transform;
        trans.parent = parent;
        trans.localPosition = position;
        trans.localRotation = rotation;
    }
}
