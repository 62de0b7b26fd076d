/*
 * Gives a MonoBehaviour type T one shared instance. Instance reuses the cached one, else finds one
 * in the scene, else builds an object named after T. OnDestroy clears the cache.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is found or made again.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    // Only an instance created here outlives scene loads; one found in the scene
                    // stays tied to that scene.
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
