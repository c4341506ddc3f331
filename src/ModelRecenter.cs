using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the centre of a model from the colliders of its pieces and moves the model so that
/// centre sits on its parent's origin. Callers add colliders to the pieces before calling.
/// </summary>
public static class ModelRecenter
{
    public enum CenterMode
    {
        /// <summary>Centre of the bounds of the pieces nearest to the start piece.</summary>
        SphericalBounds,
        /// <summary>Centre of the bounds across, their lowest point vertically, so the model rests on the origin.</summary>
        Minimum
    }

    /// <summary>
    /// Returns the centre, in world space, of the pieces around from: the pieces under from, or,
    /// for SphericalBounds, up to maxObjectCount pieces of the whole model within maxRadius of
    /// from, nearest first. With no piece found, from's own position is returned.
    /// </summary>
    public static Vector3 FindCenter(Transform from, int maxObjectCount, float maxRadius, CenterMode mode)
    {
        IEnumerable<Collider> colliders;
        if (mode == CenterMode.SphericalBounds)
        {
            Transform root = from.GetAncestors().LastOrDefault() ?? from;
            colliders = root.GetComponentsInChildren<Collider>()
                .Where(x => Vector3.Distance(x.bounds.center, from.position) <= maxRadius)
                .OrderBy(x => Vector3.Distance(x.bounds.center, from.position))
                .Take(maxObjectCount);
        }
        else
        {
            colliders = from.GetComponentsInChildren<Collider>().Take(maxObjectCount);
        }
        return CenterOf(colliders, mode, from.position);
    }

    /// <summary>
    /// Moves t so the centre of its pieces lands on its parent's position (the world origin
    /// without a parent). includeInactive also counts pieces that are switched off.
    /// </summary>
    public static void ReCenter(Transform t, CenterMode mode, bool includeInactive = false)
    {
        Vector3 center = CenterOf(t.GetComponentsInChildren<Collider>(includeInactive), mode, t.position);
        Vector3 pivot = t.parent != null ? t.parent.position : Vector3.zero;
        t.position += pivot - center;
    }

    private static Vector3 CenterOf(IEnumerable<Collider> colliders, CenterMode mode, Vector3 fallback)
    {
        bool any = false;
        Bounds bounds = new Bounds(fallback, Vector3.zero);
        foreach (Collider collider in colliders)
        {
            if (!any)
            {
                bounds = collider.bounds;
                any = true;
            }
            else
            {
                bounds.Encapsulate(collider.bounds);
            }
        }
        if (!any)
        {
            return fallback;
        }
        Vector3 center = bounds.center;
        if (mode == CenterMode.Minimum)
        {
            center.y = bounds.min.y;
        }
        return center;
    }
}
