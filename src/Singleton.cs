using UnityEngine;

/// <summary>
/// A MonoBehaviour of which the scene holds one; the last one awoken is Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
