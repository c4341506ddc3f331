using UnityEngine;

/// <summary>
/// Cheap smooth noise made of a few sines with seed-dependent frequencies and phases. Each axis
/// stays within -1..1 and changes smoothly with t, which is enough for shaking objects.
/// </summary>
public static class SineFakeSmoothNoise
{
    private static readonly float[] FREQUENCIES = { 1f, 2.137f, 4.591f };

    public static Vector3 SineFakeSmoothNoise3d(float t, int seed)
    {
        return new Vector3(Noise1d(t, seed * 3), Noise1d(t, seed * 3 + 1), Noise1d(t, seed * 3 + 2));
    }

    private static float Noise1d(float t, int seed)
    {
        float sum = 0f;
        float weights = 0f;
        for (int i = 0; i < FREQUENCIES.Length; i++)
        {
            // Each axis and octave gets its own phase and a slightly detuned frequency, so the
            // axes do not move in step.
            float phase = Hash(seed * 7 + i) * 2f * Mathf.PI;
            float frequency = FREQUENCIES[i] * (0.8f + 0.4f * Hash(seed * 13 + i + 101));
            float weight = 1f / (i + 1);
            sum += weight * Mathf.Sin(t * frequency + phase);
            weights += weight;
        }
        return sum / weights;
    }

    /// <summary>
    /// A number in 0..1 fixed for each n.
    /// </summary>
    private static float Hash(int n)
    {
        uint h = (uint)n * 747796405u + 2891336453u;
        h = ((h >> (int)((h >> 28) + 4u)) ^ h) * 277803737u;
        h = (h >> 22) ^ h;
        return (h & 0xFFFFFF) / (float)0x1000000;
    }
}
