// Easing curves shared by the LeanTween and iTween stand-ins: the standard Penner formulas,
// each mapping progress t in 0..1 to an eased fraction (Back and Elastic overshoot 0..1).
using System;

internal static class Easing
{
    public static float OutQuad(float t) => 1f - (1f - t) * (1f - t);
    public static float InOutQuad(float t) => t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
    public static float OutCubic(float t) => 1f - (float)Math.Pow(1f - t, 3);
    public static float InQuart(float t) => t * t * t * t;
    public static float OutQuart(float t) => 1f - (float)Math.Pow(1f - t, 4);
    public static float InQuint(float t) => t * t * t * t * t;
    public static float OutQuint(float t) => 1f - (float)Math.Pow(1f - t, 5);
    public static float InSine(float t) => 1f - (float)Math.Cos(t * Math.PI / 2);
    public static float OutSine(float t) => (float)Math.Sin(t * Math.PI / 2);
    public static float InOutSine(float t) => -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
    public static float OutCirc(float t) => (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
    public static float OutExpo(float t) => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);

    public static float OutBack(float t)
    {
        const float s = 1.70158f;
        float u = t - 1f;
        return u * u * ((s + 1f) * u + s) + 1f;
    }

    public static float OutElastic(float t)
    {
        if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
    }
}
