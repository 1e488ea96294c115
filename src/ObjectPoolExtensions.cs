using UnityEngine;

/// <summary>
/// Pool calls written on the prefab or the copy: prefab.CreatePool(10), prefab.Spawn(parent,
/// position), copy.Recycle().
/// </summary>
public static class ObjectPoolExtensions
{
    public static void CreatePool(this GameObject prefab, int initialCount)
    {
        ObjectPool.CreatePool(prefab, initialCount);
    }

    public static GameObject Spawn(this GameObject prefab)
    {
        return ObjectPool.Spawn(prefab, null, Vector3.zero, Quaternion.identity);
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
    {
        return ObjectPool.Spawn(prefab, parent, position, Quaternion.identity);
    }

    public static void Recycle(this GameObject obj)
    {
        ObjectPool.Recycle(obj);
    }
}
