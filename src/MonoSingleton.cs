using UnityEngine;

/// <summary>
/// Each subclass type has one static instance: the last object to run Awake wins.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T _instance;

    // Property with a getter only (no setter). Any attempt to set would be an error.
    public static T Instance
    {
        get
        {
            // Check if the backing variable is null.
            if (_instance == null)
            {
                // Use typeof(T) to get the type of the class inheriting from MonoSingleton<T>,
                // and then call ToString() on that Type to convert it to a string for logging.
                Debug.Log(typeof(T).ToString() + " is NULL");
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Init runs inside Awake, so a subclass's Init may use Instance but not objects that set
        // up later.
        _instance = (T)this;
        Init();
    }

    public virtual void Init()
    { }
}
