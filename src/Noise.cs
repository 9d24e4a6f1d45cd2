using UnityEngine;

namespace SimplexNoise {
    /// <summary>
    /// 2D simplex noise over a table of shuffled bytes; the same table gives the same values.
    /// </summary>
    public class Noise {
        // Skew and unskew factors between the input plane and the grid of triangles.
        private static readonly float skew = 0.5f * (Mathf.Sqrt(3) - 1);
        private static readonly float unskew = (3 - Mathf.Sqrt(3)) / 6;
        private static readonly int[,] gradients = {
            { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 }, { 1, 1 }, { -1, 1 }, { 1, -1 }, { -1, -1 }
        };

        private readonly byte[] perm;

        public Noise(byte[] permTable) {
            perm = permTable;
        }

        /// <summary>
        /// Noise at (x, y), in [-1, 1].
        /// </summary>
        public float Generate(float x, float y) {
            // Find the grid square holding the point, then which of its two triangles.
            float s = (x + y) * skew;
            int i = (int)System.Math.Floor(x + s);
            int j = (int)System.Math.Floor(y + s);
            float t = (i + j) * unskew;
            float x0 = x - (i - t);
            float y0 = y - (j - t);
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;

            float n = Corner(i, j, x0, y0)
                + Corner(i + i1, j + j1, x0 - i1 + unskew, y0 - j1 + unskew)
                + Corner(i + 1, j + 1, x0 - 1 + 2 * unskew, y0 - 1 + 2 * unskew);
            // The sum of three corners stays below 1 / 70 in size.
            return 70 * n;
        }

        // Contribution of one triangle corner, with a gradient picked by the table; the table is
        // indexed modulo 256.
        private float Corner(int i, int j, float x, float y) {
            float falloff = 0.5f - x * x - y * y;
            if (falloff <= 0) {
                return 0;
            }
            int g = perm[(i + perm[j & 255]) & 255] & 7;
            falloff *= falloff;
            return falloff * falloff * (gradients[g, 0] * x + gradients[g, 1] * y);
        }
    }
}
