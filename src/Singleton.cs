/*
 * Lazy singleton base: Instance returns the cached T, otherwise finds one in the scene, otherwise
 * creates a GameObject named Controller carrying one. The first instance to wake keeps itself
 * across scene loads, and any later copy destroys its own GameObject.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject("Controller").AddComponent<T>();
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);


        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
