using System.Collections.Generic;
using UnityEngine;

public static class TransformAncestry
{
    /// <summary>
    /// The parent, its parent and so on up to the root. The transform itself is not included.
    /// </summary>
    public static IEnumerable<Transform> GetAncestors(this Transform transform)
    {
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            yield return parent;
        }
    }
}
