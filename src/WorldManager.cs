using UnityEngine;
using BiomeMapGenerator = WorldMapGenerator.BiomeMapGenerator;
using HeightedBiomeGenParam = WorldMapGenerator.BiomeMapGenerator.HeightedBiomeGenParam;
using SubBiomeGenParam = WorldMapGenerator.BiomeMapGenerator.SubBiomeGenParam;
using TileType = WorldMapTile.TileType;

/// <summary>
/// Start-up script: builds the whole world from its settings and puts the player at the map centre.
/// </summary>
public class WorldManager : MonoBehaviour {
    public Transform player;

    // GenerateOffsetMap's top octave is 512, so the vector map needs at least that resolution.
    public int vectorMapResolution = 512;
    // 8 x 8 chunks, a ratio of 4, 64 tiles and 65 vertices per chunk side.
    public int terrainResolution = 2048;
    public float maxHeight = 200;
    public float maxXZOffset = 2;

    public float mountainAllowance1 = 58;
    public float mountainAllowance2 = 64;
    public int minTilesForMountain = 20;

    // Entry 0 is the fallback of PickValidBiome. Arguments: min and max height, min and max tiles,
    // weight, type, min and max instances, sub-biome.
    public HeightedBiomeGenParam[] biomes = {
        new HeightedBiomeGenParam(0f, 0.4f, 1, 4000, 1f, TileType.Water, 0, 40),
        new HeightedBiomeGenParam(0.3f, 0.6f, 50, 3000, 2f, TileType.Grasslands, 0, 60),
        new HeightedBiomeGenParam(0.35f, 0.7f, 50, 3000, 2f, TileType.Forest, 0, 40,
            new SubBiomeGenParam(20, 400, 0.5f, TileType.HauntedForest, 0, 10)),
        new HeightedBiomeGenParam(0.4f, 0.7f, 50, 3000, 1f, TileType.Desert, 0, 20),
        new HeightedBiomeGenParam(0.6f, 1f, 50, 3000, 1f, TileType.Highlands, 0, 30),
        new HeightedBiomeGenParam(0.8f, 1f, 20, 2000, 1f, TileType.Tundra, 0, 20)
    };

    public LowPolyTerrain terrain;

    private void Start() {
        VectorMap vectorMap = WorldMapGenerator.VectorMapGen.GenerateVectorMap(vectorMapResolution);
        terrain = new LowPolyTerrain(vectorMap, terrainResolution, maxHeight, maxXZOffset, transform.position, player);
        // Before any chunk exists, so the chunks' first lods fit the player's place.
        terrain.MovePlayerToMapCenter();

        // Mountains first: the other passes skip tiles already claimed.
        BiomeMapGenerator biomeMap = new BiomeMapGenerator(terrain, mountainAllowance1, mountainAllowance2,
            minTilesForMountain, biomes);
        biomeMap.PopulateMountains();
        biomeMap.PopulateBiomes();
        biomeMap.PopulateObjects();

        terrain.InstantiateWorldMap();
    }
}
