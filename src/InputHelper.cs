using UnityEngine;

/// <summary>
/// One pointer for mouse and touch: the first touch when there is one, otherwise the left mouse
/// button.
/// </summary>
public static class InputHelper
{
    /// <summary>
    /// A tap is a press released within this many seconds...
    /// </summary>
    public const float TAP_MAX_DURATION = 0.5f;
    /// <summary>
    /// ...that moved less than this fraction of the screen height.
    /// </summary>
    public const float TAP_MAX_DISTANCE = 0.05f;

    private static float pressTime = float.NegativeInfinity;
    private static Vector2 pressPosition;

    public static bool inputIsDown()
    {
        return Input.touchCount > 0 || Input.GetMouseButton(0);
    }

    public static bool inputStarted()
    {
        if (Input.touchCount > 0)
        {
            return Input.touches[0].phase == TouchPhase.Began;
        }
        return Input.GetMouseButtonDown(0);
    }

    public static bool inputEnded()
    {
        if (Input.touchCount > 0)
        {
            TouchPhase phase = Input.touches[0].phase;
            return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
        }
        return Input.GetMouseButtonUp(0);
    }

    public static Vector2 inputPosition()
    {
        if (Input.touchCount > 0)
        {
            return Input.touches[0].position;
        }
        return Input.mousePosition;
    }

    /// <summary>
    /// True in the frame a short, still press is released. Callers ask every frame, which is
    /// how the press is seen when it starts.
    /// </summary>
    public static bool didTap()
    {
        if (inputStarted())
        {
            pressTime = Time.time;
            pressPosition = inputPosition();
            return false;
        }
        if (!inputEnded())
        {
            return false;
        }
        float moved = Vector2.Distance(pressPosition, inputPosition());
        return Time.time - pressTime <= TAP_MAX_DURATION && moved <= TAP_MAX_DISTANCE * Screen.height;
    }
}
