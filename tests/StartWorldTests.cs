/*
 * Checks the world that the start-up script builds from a fixed seed, through the "Start world"
 * collection shared with LevelOfDetailTests. The tests read the 8 by 8 chunks, their tile types
 * and occupants, the border vertices of neighbouring chunk maps, the lod and mesh size of each
 * chunk, and the player's starting position. Tiles collects every tile of every chunk map into one
 * array for the tile checks. The last test also uses GetChunk and MoveObjectToMapCenter with world
 * coordinates.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using TileType = WorldMapTile.TileType;

[Collection("Start world")]
public class StartWorldTests {
    private readonly StartWorld world;
    private readonly LowPolyTerrain terrain;

    public StartWorldTests(StartWorld startWorld) {
        world = startWorld;
        terrain = startWorld.Terrain;
    }

    private WorldMapTile[] Tiles() {
        return terrain.worldChunksMap.Cast<ChunkMap>().SelectMany(map => map.tiles.Cast<WorldMapTile>()).ToArray();
    }

    [Fact]
    public void StartBuildsTheWorldAndCentresThePlayer() {
        Assert.Equal(8, terrain.ChunkRes);
        for (int x = 0; x < 8; x++) {
            for (int z = 0; z < 8; z++) {
                // A chunk that is in range must already hold a mesh after start-up.
                Assert.True(terrain.chunks[x, z].lod == -1 || Scene.ChunkMesh(terrain, x, z).vertices.Length > 0);
            }
        }

        WorldMapTile[] tiles = Tiles();
        Assert.DoesNotContain(tiles, tile => tile.tileType == TileType.Unassigned);
        Assert.Contains(tiles, tile => tile.tileType == TileType.Mountain);
        Assert.Contains(tiles, tile => tile.tileType == TileType.Water);

        // The map's middle (1024, 1024) is the first vertex of chunk (4, 4).
        Vector3 under = terrain.worldChunksMap[4, 4].verts[0, 0];
        // The player is placed 3 above the ground vertex at the map's centre.
        Assert.Equal(new Vector3(1024, under.y + 3, 1024), world.Player.position);
    }

    [Fact]
    public void TreesStandOnlyOnGrasslands() {
        WorldMapTile[] withTrees = Tiles().Where(tile => tile.occupant != null).ToArray();
        Assert.NotEmpty(withTrees);
        Assert.All(withTrees, tile => Assert.Equal(TileType.Grasslands, tile.tileType));
        Assert.Equal("tree1", withTrees[0].occupant.name);
    }

    [Fact]
    public void NeighbouringVertexMapsShareTheirBorderRow() {
        ChunkMap[,] maps = terrain.worldChunksMap;
        // Chunk 7 wraps to chunk 0.
        foreach (int cx in new[] { 2, 7 }) {
            ChunkMap west = maps[cx, 3];
            ChunkMap east = maps[(cx + 1) % 8, 3];
            // North neighbours step along z in column 3, the same border check turned by 90
            // degrees.
            ChunkMap north = maps[3, (cx + 1) % 8];
            for (int i = 0; i <= 64; i++) {
                // Column 64 of the west map and column 0 of the east map hold the same vertex.
                AssertShared(west.verts[64, i], east.verts[0, i], new Vector3(256, 0, 0));
                AssertShared(maps[3, cx].verts[i, 64], north.verts[i, 0], new Vector3(0, 0, 256));
            }
        }
    }

    // Vertex maps hold positions relative to their chunk, so a shared vertex lies one chunk apart.
    private static void AssertShared(Vector3 vertex, Vector3 nextChunksVertex, Vector3 chunkApart) {
        Vector3 moved = nextChunksVertex + chunkApart;
        Assert.Equal(vertex.x, moved.x, 0.001);
        // Heights must match exactly; x and z only within 0.001.
        Assert.Equal(vertex.y, moved.y);
        Assert.Equal(vertex.z, moved.z, 0.001);
    }

    [Fact]
    public void ChunkMeshesHaveSixVerticesPerQuadAtTheirLod() {
        int[] lods = terrain.chunks.Cast<TerrainChunk>().Select(chunk => chunk.lod).Distinct().OrderBy(l => l).ToArray();
        // From the centre start, chunks take every lod from 1 to 8 and some lie out of range.
        Assert.Equal(new[] { -1, 1, 2, 4, 8 }, lods);
        for (int x = 0; x < 8; x++) {
            for (int z = 0; z < 8; z++) {
                int lod = terrain.chunks[x, z].lod;
                Mesh mesh = Scene.ChunkMesh(terrain, x, z);
                if (lod != -1) {
                    Assert.Equal(64 / lod * (64 / lod) * 6, mesh.vertices.Length);
                    Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
                }
            }
        }
    }

    [Fact]
    public void GetChunkAndCentringFollowWorldCoordinates() {
        // The chunk index is the world coordinate divided by 256, rounded down: 300 and 700 give
        // (1, 2), and 2047 still gives 7.
        Assert.Same(terrain.chunks[1, 2], terrain.GetChunk(300, 700));
        Assert.Same(terrain.chunks[7, 0], terrain.GetChunk(2047, 0));

        Transform thing = new GameObject("Thing").transform;
        terrain.MoveObjectToMapCenter(thing);
        // Centring an object puts it where start-up placed the player.
        Assert.Equal(world.Player.position, thing.position);
    }
}
