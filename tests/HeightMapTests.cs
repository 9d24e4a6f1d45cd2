/*
 * Checks the height-map and vector-map generators and the texture helpers that turn float maps
 * into pixels and smooth them. Generated height maps must stay within 0 to 1, reach exactly 1, and
 * repeat their first row and column at index 256. Vector maps must be filled, clamp the values
 * they are given and wrap their lookups. The two smoothing passes are traced on a single peak
 * built by Peak: one reads only old pixels, the other also reads pixels it has already changed.
 */
using UnityEngine;
using Xunit;
using HeightMapGen = WorldMapGenerator.HeightMapGen;

public class HeightMapTests {
    [Fact]
    public void HeightMapIsNormalisedAndWraps() {
        // A request for 256 by 256 is read up to index 256 on both axes below.
        float[,] map = HeightMapGen.GenerateHeightMap(256, 256);
        float max = 0;
        foreach (float value in map) {
            Assert.InRange(value, 0, 1);
            max = System.Math.Max(max, value);
        }
        // Exact equality means the largest value is scaled to 1 itself, not merely to something
        // close to it.
        Assert.Equal(1, max);
        for (int i = 0; i <= 256; i++) {
            // The loop runs to 256 inclusive, so the corner map[256, 256] is compared too.
            Assert.Equal(map[i, 0], map[i, 256]);
            Assert.Equal(map[0, i], map[256, i]);
        }
    }

    [Fact]
    public void VectorMapIsFilledClampedAndWraps() {
        VectorMap map = WorldMapGenerator.VectorMapGen.GenerateVectorMap(512);
        float height, xOff, zOff;
        for (int x = 0; x < 512; x++) {
            for (int z = 0; z < 512; z++) {
                map.GetTileInfo(x, z, out height, out xOff, out zOff);
                Assert.True(height > 0 && xOff > 0 && zOff > 0);
            }
        }

        map.SetTile(3, 0, 1.5f, -0.5f, 0.25f);
        map.GetTileInfo(3, 512, out height, out xOff, out zOff);
        // Height 1.5 and x offset -0.5 come back as 1 and 0, clamped to 0..1, while 0.25 is
        // unchanged; z = 512 reads the tile stored at z = 0.
        Assert.Equal((1f, 0f, 0.25f), (height, xOff, zOff));
        map.SetTile(0, 7, 0.5f, 0.5f, 0.5f);
        map.GetTileInfo(512, 7, out height, out xOff, out zOff);
        Assert.Equal(0.5f, height);
    }

    /// <summary>
    /// A 5 by 5 map of zeros with a single 1 at (x, y), as a texture.
    /// </summary>
    private static Texture2D Peak(int x, int y) {
        float[,] values = new float[5, 5];
        values[x, y] = 1;
        return HeightMapGen.FloatMapToTextureMap(values);
    }

    [Fact]
    public void FloatMapBecomesTexturePixels() {
        Texture2D texture = HeightMapGen.FloatMapToTextureMap(new float[,] { { 0.25f, 0.5f }, { 0.75f, 1 } });
        // Pixel (0, 1) holds values[0, 1] = 0.5, so pixel (x, y) takes array element [x, y].
        Assert.Equal(0.5f, texture.GetPixel(0, 1).r);
        Assert.Equal(0.75f, texture.GetPixel(1, 0).b);
        Assert.Equal(1, texture.GetPixel(1, 1).a);
    }

    [Fact]
    public void SmoothingKeepsFlatMapsAndSpreadsAPeakAcrossTheEdges() {
        float[,] flat = new float[5, 5];
        for (int i = 0; i < 25; i++) {
            flat[i / 5, i % 5] = 0.6f;
        }
        Texture2D texture = HeightMapGen.FloatMapToTextureMap(flat);
        HeightMapGen.ApplySmoothing(texture);
        for (int i = 0; i < 25; i++) {
            Assert.Equal(0.6f, texture.GetPixel(i / 5, i % 5).r, 1e-6);
        }

        // A peak in the corner reaches the far edges through the wrap.
        texture = Peak(0, 0);
        HeightMapGen.ApplySmoothing(texture);
        // The weights are 1/4 for the centre, 1/8 for each side neighbour and 1/16 for each
        // diagonal, which sum to 1; through the wrap, (4, 0) is a side neighbour of (0, 0) and (4,
        // 4) a diagonal one.
        Assert.Equal(0.25f, texture.GetPixel(0, 0).r);
        Assert.Equal(0.125f, texture.GetPixel(4, 0).g);
        Assert.Equal(0.125f, texture.GetPixel(0, 1).r);
        Assert.Equal(0.0625f, texture.GetPixel(4, 4).r);
        Assert.Equal(0, texture.GetPixel(2, 2).r);
    }

    [Fact]
    public void SmoothingTwoReadsPixelsItHasAlreadySmoothed() {
        Texture2D texture = Peak(2, 2);
        HeightMapGen.ApplySmoothing2(texture);
        float Pixel(int x, int y) => texture.GetPixel(x, y).r;

        // Pixels before (2, 2) in the scan are already smoothed when it is computed; those after are not.
        Assert.Equal(0.0625f, Pixel(1, 1));
        // The scan runs x by x and z within each x, so (1, 2), (2, 1), (1, 1) and (1, 3) are
        // already smoothed, while (3, *) and (2, 3) still read 0.
        Assert.Equal(0.25f + (Pixel(1, 2) + Pixel(2, 1)) / 8 + (Pixel(1, 1) + Pixel(1, 3)) / 16, Pixel(2, 2), 1e-6);
        Assert.True(Pixel(2, 2) > 0.25f);
    }
}
