/*
 * Checks the chunk meshes built for a one-chunk terrain from SmallTerrain. The first test sets
 * every tile's type and checks that all quads of one type share a UV, that types 1 to 12 get
 * distinct ones, and that unknown types fall back to type 11's UV. The second test builds meshes
 * with GenChunkMesh at lod 1 and 2 and checks vertex counts, positions relative to the chunk, and
 * that every triangle faces up.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MeshTests {
    [Fact]
    public void QuadUvsFollowTheirTilesType() {
        LowPolyTerrain terrain = Scene.SmallTerrain((x, z) => 0.5f);
        ChunkMap map = terrain.worldChunksMap[0, 0];
        // Types 0 to 13: 0 and 13 are unknown to the mesh.
        for (int x = 0; x < 64; x++) {
            for (int z = 0; z < 64; z++) {
                // (x + 2z) % 14 spreads all 14 types over the chunk.
                map.tiles[x, z].tileType = (byte)((x + 2 * z) % 14);
            }
        }
        terrain.InstantiateWorldMap();
        // At lod 1 each tile gets its own quad.
        Assert.Equal(1, terrain.chunks[0, 0].lod);

        // Quads come column by column, six vertices each.
        Vector2[] uv = Scene.ChunkMesh(terrain, 0, 0).uv;
        Dictionary<byte, Vector2> uvOfType = new Dictionary<byte, Vector2>();
        for (int quad = 0; quad < 64 * 64; quad++) {
            // Quad q is tile (q / 64, q % 64), matching the column-by-column order.
            byte type = map.tiles[quad / 64, quad % 64].tileType;
            Vector2 quadUv = uv[quad * 6];
            // The first UV seen for a type is recorded; every later quad of that type must match
            // it.
            Assert.True(uvOfType.TryAdd(type, quadUv) || uvOfType[type].Equals(quadUv), "type " + type);
        }
        HashSet<float> known = new HashSet<float>();
        for (byte type = 1; type <= 12; type++) {
            known.Add(uvOfType[type].x);
        }
        Assert.Equal(12, known.Count);
        Assert.Equal(uvOfType[11], uvOfType[0]);
        Assert.Equal(uvOfType[11], uvOfType[13]);
    }

    [Fact]
    public void HeightMapMeshLiesInItsChunkFacingUp() {
        LowPolyTerrain terrain = Scene.SmallTerrain((x, z) => 0.5f, new Vector3(256, 0, 512));
        terrain.InstantiateWorldMap();
        TerrainChunk chunk = terrain.chunks[0, 0];
        Assert.Equal(new Vector3(256, 0, 512), chunk.transformPos);
        float[,] heightMap = new float[65, 65];
        for (int i = 0; i < 65 * 65; i++) {
            // A varied but repeatable height in 0..0.99 for each vertex.
            heightMap[i / 65, i % 65] = (i * 7919 % 100) / 100f;
        }

        foreach (int lod in new[] { 1, 2 }) {
            terrain.GenChunkMesh(heightMap, lod, chunk, 0, 0);
            Mesh mesh = Scene.ChunkMesh(terrain, 0, 0);
            Vector3[] vertices = mesh.vertices;
            // Unlike the six-per-quad meshes above, these share vertices: 65 * 65 at lod 1, 33 *
            // 33 at lod 2.
            Assert.Equal((64 / lod + 1) * (64 / lod + 1), vertices.Length);
            // The chunk sits at (256, 0, 512), but its vertices stay within 0..256, relative to
            // the chunk.
            Assert.All(vertices, v => Assert.True(v.x >= 0 && v.x <= 256 && v.z >= 0 && v.z <= 256));

            int[] triangles = mesh.triangles;
            // Two triangles per quad: at lod 2, 32 * 32 * 6 = 6144 indices.
            Assert.Equal(64 / lod * (64 / lod) * 6, triangles.Length);
            for (int t = 0; t < triangles.Length; t += 3) {
                Vector3 a = vertices[triangles[t]], b = vertices[triangles[t + 1]], c = vertices[triangles[t + 2]];
                // The y of (b - a) x (c - a): positive when the triangle faces up.
                float up = (b.z - a.z) * (c.x - a.x) - (b.x - a.x) * (c.z - a.z);
                Assert.True(up > 0, "triangle " + t / 3);
            }
        }
    }
}
