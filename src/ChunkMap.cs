using UnityEngine;

public class WorldMapTile {
	public GameObject occupant; // Any object occupying the tile (a rock, a tree).
	/// <summary>
	/// Holds TileType constants, which also index attemptedBiomes.
	/// </summary>
	public byte tileType; // For biome generation, possible ways to label a tile. Biome-related. Normally, values do not exceed 20
	public bool isDangerous; // To signal whether a tile is too dangerous to walk (shouldn't at least). Since slope is vertex dependent, in cubic chunks, we are able to disallow whole chunks from being walked.
	public WorldMapTile() {
		occupant = null;
		// New tiles start as Unassigned, which biome generation treats as free to claim.
		tileType = TileType.Unassigned;
		isDangerous = false;
	}

	public static class TileType {
		public const byte Unassigned = 0;
		public const byte Water = 1;
		public const byte Forest = 2;
		public const byte HauntedForest = 3;
		public const byte Jungle = 4;
		public const byte Highlands = 5; // Height is high, like mountains. Certain objects can't be on them (trees). Suppose a cave entrance is on one of those.
		public const byte Tundra = 6;
		public const byte Desert = 7;
		public const byte Grasslands = 8;
		public const byte CrystalForest = 9;
		public const byte Volcano = 10;
		public const byte Barelands = 11; // Rocky highlands from which you're able to fall into the volcano
		public const byte Mountain = 12; // Even higher than highlands. Biome of non-tilereferencedmaterial, not walkable
		/// <summary>
		/// Count of types, used as the size of per-type arrays; any new type must stay below it.
		/// </summary>
		public const byte TotalBiomes = 13; // Used as a failsafe in for loops, to iterate over all biomes

	}
}

public class ChunkMap {
	public Vector3[,] verts;
	public WorldMapTile[,] tiles;

	// Initializes the vert array with vertsPerChunk values. Meant so that vertices that bound chunks are reused in calculation of tiles
	public ChunkMap(int vertsPerChunk) {
		// One more vertex than tiles per side, so each tile reads its four corners from this
		// array.
		verts = new Vector3[vertsPerChunk, vertsPerChunk];

		int tilesPerChunk = vertsPerChunk - 1;
		tiles = new WorldMapTile[tilesPerChunk, tilesPerChunk];
		for (int i = 0; i < tilesPerChunk; i++) {
			for (int j = 0; j < tilesPerChunk; j++) {
				tiles[i, j] = new WorldMapTile();
			}
		}
	}

	// Number of tiles per side in each chunk. Square chunks only.
	public int TilesRes { get { return this.tiles.GetLength(0); } }
}
