using System;

namespace Prilerel.World
{
    /// <summary>
    /// Simplex noise in two and three dimensions, scaled to 0..1 (0.5 on average), as the terrain
    /// generators read it. The same input always gives the same value, so a world regenerates the
    /// same from its coordinates.
    /// </summary>
    public static class PerlinSimplexNoise
    {
        /// <summary>
        /// A fixed shuffle of 0..255, doubled so that an index plus 255 needs no wrap.
        /// </summary>
        private static readonly byte[] perm = BuildPermutation();

        private static readonly int[][] grad3 = new int[][]
        {
            new[] { 1, 1, 0 }, new[] { -1, 1, 0 }, new[] { 1, -1, 0 }, new[] { -1, -1, 0 },
            new[] { 1, 0, 1 }, new[] { -1, 0, 1 }, new[] { 1, 0, -1 }, new[] { -1, 0, -1 },
            new[] { 0, 1, 1 }, new[] { 0, -1, 1 }, new[] { 0, 1, -1 }, new[] { 0, -1, -1 }
        };

        private const float F2 = 0.36602540378f; // (sqrt(3) - 1) / 2
        private const float G2 = 0.2113248654f;  // (3 - sqrt(3)) / 6
        private const float F3 = 1f / 3f;
        private const float G3 = 1f / 6f;

        private static byte[] BuildPermutation()
        {
            byte[] p = new byte[256];
            for (int i = 0; i < 256; i++)
                p[i] = (byte)i;
            Random random = new Random(0);
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                byte t = p[i]; p[i] = p[j]; p[j] = t;
            }
            byte[] doubled = new byte[512];
            for (int i = 0; i < 512; i++)
                doubled[i] = p[i & 255];
            return doubled;
        }

        private static int FastFloor(float x)
        {
            int xi = (int)x;
            return x < xi ? xi - 1 : xi;
        }

        private static float Corner(float t, int g, float x, float y, float z)
        {
            if (t < 0) return 0;
            t *= t;
            int[] grad = grad3[g];
            return t * t * (grad[0] * x + grad[1] * y + grad[2] * z);
        }

        public static float noise(float x, float y)
        {
            // Skew to find the simplex cell, then unskew to the cell's first corner.
            float s = (x + y) * F2;
            int i = FastFloor(x + s);
            int j = FastFloor(y + s);
            float t = (i + j) * G2;
            float x0 = x - (i - t);
            float y0 = y - (j - t);

            // The lower or upper triangle of the skewed square.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = x0 > y0 ? 0 : 1;

            float x1 = x0 - i1 + G2;
            float y1 = y0 - j1 + G2;
            float x2 = x0 - 1f + 2f * G2;
            float y2 = y0 - 1f + 2f * G2;

            int ii = i & 255;
            int jj = j & 255;
            float n0 = Corner(0.5f - x0 * x0 - y0 * y0, perm[ii + perm[jj]] % 12, x0, y0, 0);
            float n1 = Corner(0.5f - x1 * x1 - y1 * y1, perm[ii + i1 + perm[jj + j1]] % 12, x1, y1, 0);
            float n2 = Corner(0.5f - x2 * x2 - y2 * y2, perm[ii + 1 + perm[jj + 1]] % 12, x2, y2, 0);

            // 70 scales the sum to about -1..1.
            return (70f * (n0 + n1 + n2) + 1f) * 0.5f;
        }

        public static float noise(float x, float y, float z)
        {
            float s = (x + y + z) * F3;
            int i = FastFloor(x + s);
            int j = FastFloor(y + s);
            int k = FastFloor(z + s);
            float t = (i + j + k) * G3;
            float x0 = x - (i - t);
            float y0 = y - (j - t);
            float z0 = z - (k - t);

            // Which of the six tetrahedra of the skewed cube holds the point.
            int i1, j1, k1, i2, j2, k2;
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

            float x1 = x0 - i1 + G3, y1 = y0 - j1 + G3, z1 = z0 - k1 + G3;
            float x2 = x0 - i2 + 2f * G3, y2 = y0 - j2 + 2f * G3, z2 = z0 - k2 + 2f * G3;
            float x3 = x0 - 1f + 3f * G3, y3 = y0 - 1f + 3f * G3, z3 = z0 - 1f + 3f * G3;

            int ii = i & 255;
            int jj = j & 255;
            int kk = k & 255;
            float n0 = Corner(0.6f - x0 * x0 - y0 * y0 - z0 * z0, perm[ii + perm[jj + perm[kk]]] % 12, x0, y0, z0);
            float n1 = Corner(0.6f - x1 * x1 - y1 * y1 - z1 * z1, perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]] % 12, x1, y1, z1);
            float n2 = Corner(0.6f - x2 * x2 - y2 * y2 - z2 * z2, perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]] % 12, x2, y2, z2);
            float n3 = Corner(0.6f - x3 * x3 - y3 * y3 - z3 * z3, perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]] % 12, x3, y3, z3);

            // 32 scales the sum to about -1..1.
            return (32f * (n0 + n1 + n2 + n3) + 1f) * 0.5f;
        }
    }
}
