/*
 * Holds one static instance per type T: each Awake overwrites it, and Instance searches the scene
 * while it is null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        instance = this as T;
    }
}
