// Does the engine's part for one scene: makes the scene's objects, sends the lifecycle calls, the
// frames and the pointer events, and prints what a player would see.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UpdateManager;

public static class Program {
    public static void Main() {
        GameObject player = new GameObject("Player");
        GameObject world = new GameObject("World", typeof(WorldManager));
        WorldManager worldManager = world.GetComponent<WorldManager>();
        // WorldManager.Start passes this transform to the terrain, so it must be set before the
        // Start message.
        worldManager.player = player.transform;
        // Its subscriber lists are static, so this one object raises every subscription;
        // SendMessage reaches its private Update and OnGUI by reflection.
        GameObject updates = new GameObject("Updates", typeof(UpdateCaller));

        // The stub engine never calls Start on its own, and terrain stays null until this returns.
        world.SendMessage("Start");
        LowPolyTerrain terrain = worldManager.terrain;
        PrintBiomes(terrain);
        PrintLods(terrain, "Chunk lods at the start");
        Console.WriteLine("Player at " + player.transform.position);

        // The player walks east and across the map's edge, one frame a step.
        for (int frame = 0; frame < 10; frame++) {
            Vector3 position = player.transform.position;
            // Ten steps of (+128, +32) move the player 1280 along x and 320 along z; each Update
            // message runs every GameUnpaused subscriber at the new position.
            player.transform.position = new Vector3(position.x + 128, position.y, position.z + 32);
            updates.SendMessage("Update");
        }
        PrintLods(terrain, "Chunk lods after walking to " + player.transform.position);

        ShowWindows();

        GameObject barFront = new GameObject("Progress bar front", typeof(RectTransform));
        RectTransform barRect = barFront.GetComponent<RectTransform>();
        // Zero width to start; 42% of the 200 passed next is 84.
        barRect.sizeDelta = new Vector2(0, 20);
        ProgressBar progressBar = new ProgressBar(barRect, 200);
        progressBar.SetPercentageComplete(0.42f);
        // The size is read only after this pass has run every OnGui subscriber.
        updates.SendMessage("OnGUI");
        Console.WriteLine("Progress bar at 42% of 200: front bar size " + barRect.sizeDelta);
    }

    private static void PrintBiomes(WorldTerrain terrain) {
        // Indexed by each tile's tileType; a tile with an occupant counts as one tree.
        int[] tilesPerType = new int[WorldMapTile.TileType.TotalBiomes];
        int trees = 0;
        foreach (ChunkMap chunkMap in terrain.worldChunksMap) {
            foreach (WorldMapTile tile in chunkMap.tiles) {
                tilesPerType[tile.tileType]++;
                trees += tile.occupant != null ? 1 : 0;
            }
        }
        Console.WriteLine("Tiles per biome type:");
        // Every public field of TileType except the TotalBiomes count must be a static byte below
        // TotalBiomes, or GetValue(null), the unboxing cast or the index fails.
        foreach (FieldInfo type in typeof(WorldMapTile.TileType).GetFields().Where(f => f.Name != "TotalBiomes")) {
            Console.WriteLine($"  {type.Name,-14}{tilesPerType[(byte)type.GetValue(null)],8}");
        }
        Console.WriteLine("Trees planted: " + trees);
    }

    private static void PrintLods(WorldTerrain terrain, string title) {
        Console.WriteLine(title + " (x across, z down; -1 out of range):");
        // Rows are z and columns x; padding each lod to two characters lines -1 up with the
        // one-digit steps.
        for (int z = 0; z < terrain.ChunkRes; z++) {
            Console.WriteLine("  " + string.Join(" ", Enumerable.Range(0, terrain.ChunkRes)
                .Select(x => terrain.chunks[x, z].lod.ToString().PadLeft(2))));
        }
    }

    // A canvas of 800 x 600 with two windows; the back one has a title bar that drags it.
    private static void ShowWindows() {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        canvas.transform.position = new Vector3(400, 300, 0);
        // Back spans x 150 to 450 and front x 300 to 600, both y 200 to 400; added in that order,
        // back has sibling index 0 and front 1.
        GameObject back = MakeUiObject("Back window", canvas, new Vector2(300, 300), new Vector2(300, 200), typeof(FocusPanel));
        GameObject front = MakeUiObject("Front window", canvas, new Vector2(450, 300), new Vector2(300, 200), typeof(FocusPanel));
        // Along the back window's top edge, y 380 to 400.
        GameObject titleBar = MakeUiObject("Title bar", back, new Vector2(300, 390), new Vector2(300, 20), typeof(DragPanel));
        back.SendMessage("Awake");
        front.SendMessage("Awake");
        titleBar.SendMessage("Start");

        Console.WriteLine($"Windows in order: {back.name} {back.transform.GetSiblingIndex()}, {front.name} {front.transform.GetSiblingIndex()}");
        // The point lies inside the back window and to the left of the front one.
        back.GetComponent<FocusPanel>().OnPointerDown(new PointerEventData { position = new Vector2(200, 250) });
        Console.WriteLine($"After a click on the back window: {back.name} {back.transform.GetSiblingIndex()}, {front.name} {front.transform.GetSiblingIndex()}");

        DragPanel drag = titleBar.GetComponent<DragPanel>();
        // Gripped inside the title bar, then moved by (+100, -50); the second drag goes past the
        // canvas corner at (800, 600).
        drag.OnPointerDown(new PointerEventData { position = new Vector2(310, 392) });
        drag.OnDrag(new PointerEventData { position = new Vector2(410, 342) });
        Console.WriteLine("Title bar gripped at (310, 392) and dragged to (410, 342): window at " + back.transform.position);
        drag.OnDrag(new PointerEventData { position = new Vector2(1000, 700) });
        Console.WriteLine("Dragged to (1000, 700), past the canvas: window at " + back.transform.position);
    }

    private static GameObject MakeUiObject(string name, GameObject parent, Vector2 position, Vector2 size, Type script) {
        GameObject uiObject = new GameObject(name, typeof(RectTransform), script);
        // Set before the parent, so it is a world position; the parent setter keeps it, so (300,
        // 390) under the back window at (300, 300) is stored as a local (0, 90).
        uiObject.transform.position = position;
        uiObject.transform.parent = parent.transform;
        uiObject.GetComponent<RectTransform>().sizeDelta = size;
        return uiObject;
    }
}
