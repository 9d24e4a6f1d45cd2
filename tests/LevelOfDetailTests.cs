/*
 * Checks how chunks choose their level of detail and how subscriptions to the update manager
 * behave. The tests share the start world through the "Start world" collection, so the walk moves
 * the same player and terrain that StartWorldTests reads, and puts the player back in finally.
 * Each place in the walk gets one frame, after which every chunk's lod, mesh size and shared edge
 * lods must already agree with the player's new position. Two further tests check that
 * unsubscribed objects stop changing, and that an object removing itself during a GUI pass does
 * not stop the others in that pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UpdateManager;
using Xunit;

[Collection("Start world")]
public class LevelOfDetailTests {
    private readonly StartWorld world;
    private readonly LowPolyTerrain terrain;

    public LevelOfDetailTests(StartWorld startWorld) {
        world = startWorld;
        terrain = startWorld.Terrain;
    }

    [Fact]
    public void DetailStepsWithEachChunkWidth() {
        // The expected values double as the distance grows: 1 just under 256, 2 at 256, 4 at 767,
        // 8 at 1023; from 1024 the chunk is out of range and gets -1.
        Assert.Equal(1, LevelOfDetail.CalcChunkDetail(255.9f));
        Assert.Equal(2, LevelOfDetail.CalcChunkDetail(256));
        Assert.Equal(4, LevelOfDetail.CalcChunkDetail(767));
        Assert.Equal(8, LevelOfDetail.CalcChunkDetail(1023));
        Assert.Equal(-1, LevelOfDetail.CalcChunkDetail(1024));
        // These points are 500 apart in x and z, which the test expects to give 2.
        Assert.Equal(2, LevelOfDetail.CalcChunkDetail(new Vector3(0, 500, 0), new Vector3(300, -9, 400)));
    }

    [Fact]
    public void WalksSettleLodsAndSharedEdgesThroughTheFrames() {
        // A diagonal, across the east edge, across the corner, and back in; then frame by frame, in
        // steps shorter than a chunk, from the centre across the south-west corner.
        List<Vector3> places = new List<Vector3> {
            new Vector3(1400, 0, 1400), new Vector3(2300, 0, 1024), new Vector3(-200, 0, -200), new Vector3(1024, 0, 300)
        };
        for (int step = 1; step <= 14; step++) {
            // Each step of 96 is shorter than a chunk of 256; the fourteenth ends at (-320, 0,
            // -320), past the south-west corner.
            places.Add(new Vector3(1024 - 96 * step, 0, 1024 - 96 * step));
        }
        try {
            foreach (Vector3 place in places) {
                // Vertex arrays are taken before the move so that an out-of-range chunk can be
                // shown to keep the same array afterwards.
                Vector3[,][] before = new Vector3[8, 8][];
                for (int x = 0; x < 8; x++) {
                    for (int z = 0; z < 8; z++) {
                        before[x, z] = Scene.ChunkMesh(terrain, x, z).vertices;
                    }
                }

                world.Player.position = place;
                Scene.Frame();

                for (int x = 0; x < 8; x++) {
                    for (int z = 0; z < 8; z++) {
                        TerrainChunk chunk = terrain.chunks[x, z];
                        // Neighbours wrap with % 8, so chunk 7's east neighbour is chunk 0.
                        TerrainChunk east = terrain.chunks[(x + 1) % 8, z];
                        TerrainChunk north = terrain.chunks[x, (z + 1) % 8];
                        Assert.Equal(LevelOfDetail.CalcChunkDetail(chunk.centerPos, place), chunk.lod);
                        Vector3[] vertices = Scene.ChunkMesh(terrain, x, z).vertices;
                        if (chunk.lod == -1) {
                            Assert.Same(before[x, z], vertices);
                            continue;
                        }
                        // 64 / lod quads per side with six vertices each: lod 4 gives 16 * 16 * 6
                        // = 1536.
                        Assert.Equal(64 / chunk.lod * (64 / chunk.lod) * 6, vertices.Length);
                        if (east.lod != -1) {
                            // Two in-range chunks that meet must agree on the lod of their shared
                            // edge.
                            Assert.Equal(chunk.edgeLods.east, east.edgeLods.west);
                        }
                        if (north.lod != -1) {
                            Assert.Equal(chunk.edgeLods.north, north.edgeLods.south);
                        }
                    }
                }
            }

            // No chunk stays out of range while a copy of it one map width away lies in range.
            foreach (TerrainChunk chunk in terrain.chunks) {
                for (int copy = 0; copy < 9 && chunk.lod == -1; copy++) {
                    // Copies 0 to 8 give offsets (copy / 3 - 1, copy % 3 - 1) map widths; copy 5,
                    // for example, moves the chunk 2048 along z.
                    Vector3 moved = chunk.centerPos + new Vector3(2048 * (copy / 3 - 1), 0, 2048 * (copy % 3 - 1));
                    Assert.Equal(-1, LevelOfDetail.CalcChunkDetail(moved, world.Player.position));
                }
            }
        } finally {
            // Other tests in the collection expect the player in the centre and the chunks settled
            // for it.
            terrain.MovePlayerToMapCenter();
            Scene.Frame();
        }
    }

    [Fact]
    public void UnsubscribedTerrainAndProgressBarStopChanging() {
        Transform player = new GameObject("Player").transform;
        // Subscribed, unlike SmallTerrain's default, so frames reach this terrain.
        LowPolyTerrain small = Scene.SmallTerrain((x, z) => 0.5f, default, player, subscribed: true);
        small.InstantiateWorldMap();
        RectTransform front = new GameObject("Front", typeof(RectTransform)).GetComponent<RectTransform>();
        ProgressBar bar = new ProgressBar(front, 200);

        player.position = new Vector3(600, 0, 128);
        bar.SetPercentageComplete(0.5f);
        Scene.Frame();
        Scene.GuiPass();
        Assert.Equal(2, small.chunks[0, 0].lod);
        // Half of the bar's 200 width.
        Assert.Equal(100, front.sizeDelta.x);

        small.Unsubscribe();
        bar.Unsubscribe();
        player.position = new Vector3(128, 0, 128);
        bar.SetPercentageComplete(1);
        Scene.Frame();
        Scene.GuiPass();
        // After unsubscribing, neither the move nor 100 percent changes anything on the next frame
        // or GUI pass.
        Assert.Equal(2, small.chunks[0, 0].lod);
        Assert.Equal(100, front.sizeDelta.x);
    }

    /// <summary>
    /// Counts its GUI calls and unsubscribes on the first one.
    /// </summary>
    private class SelfRemoving : UpdatableObject {
        public int calls;

        protected override void Subscribe() {
            SubscribeSingle(UpdateType.OnGui, Run);
        }

        private void Run() {
            calls++;
            Unsubscribe();
        }
    }

    [Fact]
    public void UnsubscribingDuringAPassKeepsThePassGoing() {
        SelfRemoving first = new SelfRemoving();
        SelfRemoving second = new SelfRemoving();
        Scene.GuiPass();
        Scene.GuiPass();
        // One call each: the first object's removal during the pass does not skip the second, and
        // neither runs again.
        Assert.Equal(1, first.calls);
        Assert.Equal(1, second.calls);
    }
}
