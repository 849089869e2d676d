/*
 * Keeps the first instance across scene loads; any later duplicate destroys its own GameObject
 * before base.Awake runs.
 */
using UnityEngine;

public class SingletonPermanent<T> : Singleton<T> where T : MonoBehaviour
{
    public override void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
