using UnityEngine;

/// <summary>
/// Shake offsets for cameras. The offset follows Time.time, so calling it every frame gives a
/// continuous shake.
/// </summary>
public static class CameraShake
{
    /// <summary>
    /// Sums octaves of smooth noise: each octave doubles the frequency and multiplies the weight by
    /// persistence. The result is scaled so no axis exceeds amplitude.
    /// </summary>
    public static Vector3 GetShakeVector(float frequency, float persistence, int octaves, float amplitude)
    {
        Vector3 shake = Vector3.zero;
        float weight = 1f;
        float weights = 0f;
        float octaveFrequency = frequency;
        for (int i = 0; i < octaves; i++)
        {
            shake += weight * SineFakeSmoothNoise.SineFakeSmoothNoise3d(Time.time * octaveFrequency, i);
            weights += weight;
            weight *= persistence;
            octaveFrequency *= 2f;
        }
        if (weights <= 0f)
        {
            return Vector3.zero;
        }
        return shake * (amplitude / weights);
    }
}
