using UnityEngine;
using UpdateManager;
using Xunit;

// The engine's Random and the update manager's subscriptions are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine's part for the tests: frames and GUI passes through the update manager, and small
/// terrains made for a test.
/// </summary>
public static class Scene {
    private static readonly GameObject updates = new GameObject("Updates", typeof(UpdateCaller));

    public static void Frame() {
        updates.SendMessage("Update");
    }

    public static void GuiPass() {
        updates.SendMessage("OnGUI");
    }

    /// <summary>
    /// One chunk of 64 x 64 tiles (height 100, no xz offsets) with the given vertex heights. It is
    /// unsubscribed unless asked, so it stays out of other tests' frames.
    /// </summary>
    public static LowPolyTerrain SmallTerrain(System.Func<int, int, float> height, Vector3 start = default,
        Transform player = null, bool subscribed = false) {
        VectorMap vectorMap = new VectorMap(64);
        for (int x = 0; x < 64; x++) {
            for (int z = 0; z < 64; z++) {
                vectorMap.SetTile(x, z, height(x, z), 0.5f, 0.5f);
            }
        }
        LowPolyTerrain terrain = new LowPolyTerrain(vectorMap, 256, 100, 0, start,
            player ?? new GameObject("Player").transform);
        if (!subscribed) {
            terrain.Unsubscribe();
        }
        return terrain;
    }

    public static Mesh ChunkMesh(WorldTerrain terrain, int x, int z) {
        return terrain.terrainParent.transform.GetChild(x * terrain.ChunkRes + z).GetComponent<MeshFilter>().mesh;
    }
}

/// <summary>
/// The world that the start-up script builds, once, from a fixed seed.
/// </summary>
public class StartWorld {
    public readonly Transform Player = new GameObject("Player").transform;
    public readonly LowPolyTerrain Terrain;

    public StartWorld() {
        Random.InitState(7);
        GameObject world = new GameObject("World", typeof(WorldManager));
        WorldManager manager = world.GetComponent<WorldManager>();
        manager.player = Player;
        world.SendMessage("Start");
        Terrain = manager.terrain;
    }
}

[CollectionDefinition("Start world")]
public class StartWorldCollection : ICollectionFixture<StartWorld> { }
