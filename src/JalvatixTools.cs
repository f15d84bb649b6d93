using UnityEngine;

public static class JalvatixTools
{
    /// <summary>
    /// The hierarchy path of a transform, root first, e.g. "Root/Child/Leaf".
    /// </summary>
    public static string GetPathAsString(Transform transform)
    {
        string path = transform.name;
        while (transform.parent != null)
        {
            transform = transform.parent;
            path = transform.name + "/" + path;
        }
        return path;
    }
}
