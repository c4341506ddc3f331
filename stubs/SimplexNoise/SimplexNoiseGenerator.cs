// Stand-in for the SimplexNoiseGenerator helper: 3D simplex noise (the standard skewed-simplex algorithm
// with 12 edge gradients and a permutation table shuffled from a fixed seed) and coherentNoise, a sum of
// octaves that is smooth in x, y and z and lies within -amplitude..amplitude.
using System;

public class SimplexNoiseGenerator
{
    static readonly int[][] grad3 =
    {
        new[] {1,1,0}, new[] {-1,1,0}, new[] {1,-1,0}, new[] {-1,-1,0},
        new[] {1,0,1}, new[] {-1,0,1}, new[] {1,0,-1}, new[] {-1,0,-1},
        new[] {0,1,1}, new[] {0,-1,1}, new[] {0,1,-1}, new[] {0,-1,-1},
    };

    readonly int[] perm = new int[512];

    public SimplexNoiseGenerator()
    {
        int[] p = new int[256];
        for (int i = 0; i < 256; i++) p[i] = i;
        Random random = new Random(0);
        for (int i = 255; i > 0; i--) { int j = random.Next(i + 1); int t = p[i]; p[i] = p[j]; p[j] = t; }
        for (int i = 0; i < 512; i++) perm[i] = p[i & 255];
    }

    /// <summary>
    /// Octave sum of simplex noise at (x, y, z) / multiplier: each octave multiplies the frequency by
    /// lacunarity and the weight by persistence; the weighted mean is scaled by amplitude.
    /// </summary>
    public float coherentNoise(float x, float y, float z, int octaves = 1, int multiplier = 25, float amplitude = 0.5f, float lacunarity = 2f, float persistence = 0.9f)
    {
        double scale = 1.0 / Math.Max(1, multiplier), weight = 1, sum = 0, weights = 0;
        for (int i = 0; i < Math.Max(1, octaves); i++)
        {
            sum += weight * noise(x * scale, y * scale, z * scale);
            weights += weight;
            scale *= lacunarity;
            weight *= persistence;
        }
        return (float)(amplitude * sum / weights);
    }

    /// <summary>Simplex noise in -1..1.</summary>
    double noise(double xin, double yin, double zin)
    {
        const double F3 = 1.0 / 3.0, G3 = 1.0 / 6.0;
        double s = (xin + yin + zin) * F3;
        int i = (int)Math.Floor(xin + s), j = (int)Math.Floor(yin + s), k = (int)Math.Floor(zin + s);
        double t = (i + j + k) * G3;
        double x0 = xin - (i - t), y0 = yin - (j - t), z0 = zin - (k - t);
        int i1, j1, k1, i2, j2, k2; // offsets of the second and third corners
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }
        int ii = i & 255, jj = j & 255, kk = k & 255;
        double n = Corner(x0, y0, z0, perm[ii + perm[jj + perm[kk]]] % 12)
            + Corner(x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3, perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]] % 12)
            + Corner(x0 - i2 + 2 * G3, y0 - j2 + 2 * G3, z0 - k2 + 2 * G3, perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]] % 12)
            + Corner(x0 - 1 + 3 * G3, y0 - 1 + 3 * G3, z0 - 1 + 3 * G3, perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]] % 12);
        return 32.0 * n;
    }

    static double Corner(double x, double y, double z, int gi)
    {
        double t = 0.6 - x * x - y * y - z * z;
        if (t < 0) return 0;
        t *= t;
        int[] g = grad3[gi];
        return t * t * (g[0] * x + g[1] * y + g[2] * z);
    }
}
