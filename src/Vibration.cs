using UnityEngine;

/// <summary>
/// The device's vibrator. Handheld can only start a short fixed buzz, so a request longer than a
/// buzz repeats it each frame until its time is up; strength below MIN_STRENGTH is skipped.
/// </summary>
public static class Vibration
{
    public const float MIN_STRENGTH = 0.1f;
    /// <summary>
    /// Length of one Handheld buzz in milliseconds.
    /// </summary>
    public const int BUZZ_MILLIS = 100;

    private static float vibrateUntil;
    private static float lastBuzz = float.NegativeInfinity;
    private static VibrationDriver driver;

    public static bool HasVibrator()
    {
        return SystemInfo.supportsVibration;
    }

    public static void Vibrate(float strength, int milliseconds)
    {
        if (!HasVibrator() || strength < MIN_STRENGTH || milliseconds <= 0)
            return;

        vibrateUntil = Mathf.Max(vibrateUntil, Time.time + milliseconds / 1000f);
        if (driver == null)
        {
            GameObject go = new GameObject("Vibration");
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<VibrationDriver>();
        }
        Buzz();
    }

    /// <summary>
    /// Stops repeating; a buzz already started runs out on its own.
    /// </summary>
    public static void Cancel()
    {
        vibrateUntil = 0f;
    }

    private static void Buzz()
    {
        if (Time.time < vibrateUntil && Time.time - lastBuzz >= BUZZ_MILLIS / 1000f)
        {
            lastBuzz = Time.time;
            Handheld.Vibrate();
        }
    }

    private class VibrationDriver : MonoBehaviour
    {
        void Update()
        {
            Buzz();
        }
    }
}
