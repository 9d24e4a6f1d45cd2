/*
 * Tests BiomeMapGenerator on a small terrain built from a height function of x and z. The cases
 * cover mountain detection, the tile limits of biome growth, how water spreads, the height rule
 * and fallback of biome picking, the filling of leftover tiles, and where sub-biomes grow.
 * Generator uses the same mountain settings as WorldManager's defaults. Count tallies one tile
 * type over the 64 by 64 tiles that the assertions use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using BiomeMapGenerator = WorldMapGenerator.BiomeMapGenerator;
using BiomeMapTile = WorldMapGenerator.BiomeMapGenerator.BiomeMapTile;
using HeightedBiomeGenParam = WorldMapGenerator.BiomeMapGenerator.HeightedBiomeGenParam;
using SubBiomeGenParam = WorldMapGenerator.BiomeMapGenerator.SubBiomeGenParam;
using TileType = WorldMapTile.TileType;

public class BiomeMapTests {
    private static HeightedBiomeGenParam Biome(float min, float max, int minTiles, int maxTiles, byte type,
        SubBiomeGenParam sub = null) {
        // Weight 1 and zero to 50 instances, in the argument order WorldManager lists.
        return new HeightedBiomeGenParam(min, max, minTiles, maxTiles, 1, type, 0, 50, sub);
    }

    private static BiomeMapGenerator Generator(System.Func<int, int, float> height, params HeightedBiomeGenParam[] biomes) {
        return new BiomeMapGenerator(Scene.SmallTerrain(height), 58, 64, 20, biomes);
    }

    private static int Count(BiomeMapGenerator generator, byte type) {
        int count = 0;
        for (int x = 0; x < 64; x++) {
            for (int z = 0; z < 64; z++) {
                count += generator.biomeTiles[x, z].tileInfo.tileType == type ? 1 : 0;
            }
        }
        return count;
    }

    [Fact]
    public void SteepPatchesBecomeMountainsOnlyWhenLargeEnough() {
        // A raised block of 7 x 7 vertices has a ring of 28 steep tiles; one raised vertex has 4. The
        // ground rolls gently.
        BiomeMapGenerator generator = Generator((x, z) =>
            ((x >= 10 && x <= 16 && z >= 10 && z <= 16) || (x == 40 && z == 40) ? 0.6f : 0.4f) + 0.002f * (x % 2));
        generator.PopulateMountains();

        // The 28 steep tiles reach the minimum of 20 passed to the generator, but the lone
        // vertex's 4 do not, so (40, 40) stays unassigned, as does the flat top at (12, 12).
        Assert.Equal(28, Count(generator, TileType.Mountain));
        Assert.Equal(TileType.Mountain, generator.biomeTiles[9, 9].tileInfo.tileType);
        Assert.Equal(TileType.Mountain, generator.biomeTiles[16, 12].tileInfo.tileType);
        Assert.Equal(TileType.Unassigned, generator.biomeTiles[12, 12].tileInfo.tileType);
        Assert.Equal(TileType.Unassigned, generator.biomeTiles[40, 40].tileInfo.tileType);
    }

    [Fact]
    public void GrowBiomeStopsAtMaxTilesAndNeedsMinTiles() {
        BiomeMapGenerator generator = Generator((x, z) => x >= 10 && x <= 16 && z >= 10 && z <= 16 ? 0.9f : 0.5f);
        Heap<BiomeMapTile> heap = new Heap<BiomeMapTile>(generator.BiomeTileComp);
        List<BiomeMapTile> total = new List<BiomeMapTile>();

        // The 49 tiles of the plateau are too few for a minimum of 60.
        Assert.False(generator.GrowHeightedBiome(12, 12, Biome(0.8f, 1, 60, 1000, TileType.Tundra), heap, total));
        Assert.Equal(0, Count(generator, TileType.Tundra));

        // Cleared so that nothing left from the failed attempt seeds the next one.
        heap.Clear();
        total.Clear();
        Assert.True(generator.GrowHeightedBiome(40, 40, Biome(0.4f, 0.6f, 10, 30, TileType.Desert), heap, total));
        // The 0.5 ground lies inside the desert's 0.4 to 0.6 range everywhere; the range allows up
        // to three tiles past the maximum of 30.
        Assert.InRange(Count(generator, TileType.Desert), 30, 33);
        // The seed records desert as tried, indexed by its type.
        Assert.True(generator.biomeTiles[40, 40].attemptedBiomes[TileType.Desert]);
    }

    [Fact]
    public void WaterSpreadsOnlyToTilesNoHigherThanItsSeed() {
        // A valley along x = 32; the seed at x = 20 lies as high as x = 44.
        BiomeMapGenerator generator = Generator((x, z) => 0.2f + 0.6f * System.Math.Abs(x - 32) / 32f);
        Heap<BiomeMapTile> heap = new Heap<BiomeMapTile>(generator.BiomeTileComp);
        heap.Push(generator.biomeTiles[20, 10]);
        generator.GrowBiome(Biome(0, 1, 1, 10000, TileType.Water), heap, new List<BiomeMapTile>(),
            generator.IsValidWaterTile);

        // The function gives 0.425 at x = 20 and at x = 44, and less between them, so the 25
        // columns from 20 through 44 fill all 64 rows; x = 19 is higher.
        Assert.Equal(25 * 64, Count(generator, TileType.Water));
        Assert.Equal(TileType.Water, generator.biomeTiles[44, 63].tileInfo.tileType);
        Assert.Equal(TileType.Unassigned, generator.biomeTiles[19, 10].tileInfo.tileType);
    }

    [Fact]
    public void PickValidBiomeHoldsTheHeightOrFallsBackToEntryZero() {
        // A fixed seed makes the random picks repeat from run to run.
        Random.InitState(3);
        BiomeMapGenerator generator = Generator((x, z) => 0.5f,
            Biome(0, 0.3f, 1, 10, TileType.Water), Biome(0.3f, 0.6f, 1, 10, TileType.Grasslands),
            Biome(0.5f, 1, 1, 10, TileType.Forest));
        List<HeightedBiomeGenParam> valid = new List<HeightedBiomeGenParam>();
        HashSet<byte> picked = new HashSet<byte>();
        for (int i = 0; i < 40; i++) {
            // Grasslands is the only range holding 0.4.
            Assert.Equal(TileType.Grasslands, generator.PickValidBiome(0.4f, valid).tileType);
            valid.Clear();
            // 0.55 lies in both the grasslands and forest ranges, and 40 picks must reach both.
            picked.Add(generator.PickValidBiome(0.55f, valid).tileType);
            valid.Clear();
        }
        Assert.Equal(new HashSet<byte> { TileType.Grasslands, TileType.Forest }, picked);
        // No range holds 1.5, so entry 0, water, is returned.
        Assert.Equal(TileType.Water, generator.PickValidBiome(1.5f, valid).tileType);
    }

    [Fact]
    public void LeftoverTilesTakeTheirNeighboursMajority() {
        // Grasslands west, desert east; the lone high tile at (32, 30) is too small for tundra and
        // has three desert neighbours.
        BiomeMapGenerator generator = Generator((x, z) => x == 32 && z == 30 ? 0.9f : x < 32 ? 0.5f : 0.3f,
            Biome(0, 0.1f, 1, 10000, TileType.Water), Biome(0.4f, 0.6f, 1, 10000, TileType.Grasslands),
            Biome(0.2f, 0.4f, 1, 10000, TileType.Desert), Biome(0.8f, 1, 5, 10000, TileType.Tundra));
        generator.PopulateBiomes();

        Assert.Equal(TileType.Desert, generator.biomeTiles[32, 30].tileInfo.tileType);
        Assert.Equal(0, Count(generator, TileType.Unassigned) + Count(generator, TileType.Tundra));
        // Columns 0 through 31 give 32 * 64 grasslands tiles.
        Assert.Equal(32 * 64, Count(generator, TileType.Grasslands));
    }

    [Fact]
    public void SubBiomeGrowsOnlyInsideItsParent() {
        BiomeMapGenerator generator = Generator((x, z) => 0.5f);
        // Minimum 1 and maximum 1000 tiles, weight 1, up to 5 instances.
        SubBiomeGenParam haunted = new SubBiomeGenParam(1, 1000, 1, TileType.HauntedForest, 0, 5);
        Assert.True(generator.GrowHeightedBiome(5, 5, Biome(0, 1, 10, 100, TileType.Forest, haunted),
            new Heap<BiomeMapTile>(generator.BiomeTileComp), new List<BiomeMapTile>()));

        int inHaunted = Count(generator, TileType.HauntedForest);
        Assert.InRange(inHaunted, 1, 103);
        // Haunted tiles fall within the forest's 100 to 103, so they take the place of forest
        // tiles rather than add to them.
        Assert.InRange(inHaunted + Count(generator, TileType.Forest), 100, 103);
        Assert.Equal(1, haunted.currInstances);
    }
}
