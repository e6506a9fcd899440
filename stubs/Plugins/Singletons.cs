// Stand-in for the native Android and iOS plugins: their singleton base classes.
// The object lives on its own GameObject, made on first access and again after the scene drops it.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return _instance;
        }
    }

    public static T Instance => instance;
}

public abstract class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour { }

namespace SA.Common.Pattern
{
    public abstract class SA_Singleton<T> : global::SA_Singleton<T> where T : MonoBehaviour { }
}
