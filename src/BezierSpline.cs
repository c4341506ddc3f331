using UnityEngine;

/// <summary>
/// A path of cubic Bezier curves joined end to end: points holds 3n+1 control points for n
/// curves. Points and directions are in the spline's own space (its control points are not moved
/// by its transform); Droid drives its container's local position with them, so a spline is placed
/// at the origin of that container's parent.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points =
    {
        new Vector3(1f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
        new Vector3(3f, 0f, 0f),
        new Vector3(4f, 0f, 0f)
    };

    public int CurveCount
    {
        get { return (points.Length - 1) / 3; }
    }

    /// <summary>
    /// The point at t, from 0 (first point) to 1 (last point); each curve takes an equal share of t.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        int i = CurveStart(ref t);
        return Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t);
    }

    /// <summary>
    /// The unit direction of travel at t, towards the last point.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        int i = CurveStart(ref t);
        return Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t).normalized;
    }

    public Vector3 GetLastPoint()
    {
        return points[points.Length - 1];
    }

    /// <summary>
    /// Turns a spline t into the index of the first point of its curve and the t on that curve.
    /// </summary>
    private int CurveStart(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * CurveCount;
        int curve = (int)t;
        t -= curve;
        return curve * 3;
    }
}
