/*
 * Gives each subclass T one instance that persists across scenes, reached through Instance.
 * Instance finds it lazily and returns null while that instance is being destroyed or outside play
 * mode.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance;
    private static bool IsBeingDestroyed;

    public static T Instance
    {
        get
        {
            if (IsBeingDestroyed || !Application.isPlaying)
            {
                return default(T);
            }

            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }
            return instance;
        }
    }

    public virtual void Init()
    {
    }

    protected void Awake()
    {
        // A later copy destroys its own GameObject, leaving the first one in place.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this as T;
        DontDestroyOnLoad(this);
        Init();
        IsBeingDestroyed = false;
    }

    public virtual void OnDestroy()
    {
        if (instance == null || instance == this)
        {
            // The flag is static per T, so after the live instance goes, Instance keeps returning
            // null until another one wakes.
            IsBeingDestroyed = true;
        }

        if (!this.gameObject.scene.isLoaded)
        {
            return;
        }
        Debug.Log(this.gameObject.name + " got destroyed.");
    }
}
