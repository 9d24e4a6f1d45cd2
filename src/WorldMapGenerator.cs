using System.Collections.Generic;
using UnityEngine;

public class WorldMapGenerator {

	// Class that handles all the procedural generation of biomes. 
	// Copies and adjusts WorldTerrain.chunkMap so that it can hold a map of biomes. Will later get into Geomorphing.cs to actually generate the biomes on the real terrain.
	public class BiomeMapGenerator {
		// Fields.
		public BiomeMapTile[,] biomeTiles;
		public WorldTerrain worldTerrain;
		public int tilesRes;
		public float mountainAllowance1; // Angle in degrees, indicates the angle above which the normal vector (i.e relative to the flat plane, perpendicular to the earth's pole) to a tile can be without it being a mountain.
		public float mountainAllowance2; // Angle in degrees, indicates the angle above which the normal vector (i.e relative to the flat plane, perpendicular to the earth's pole) to a tile can never be without it being a mountain.
		public int minTilesForMountain; // When generating mountains, if x < minTilesForMountain, then they're too small maybe in only one spot and that's not allowed
		public HeightedBiomeGenParam[] biomeParams;

		// ASSUMPTIONS.
		// float WorldTerrain.height is in world coords. Coords are in the -terrain.height/2 -- terrain.height/2 scale, while I want 0 - 1
		// RESULTS (explanations on http://geology.com/records/steepest-areas.shtml#mount)
		// Mount Everest angle at 28 deg ~= 45.4 gradient
		// Mauna Kea angle at 19 deg ~= 34.4 gradient
		// Steepest area ~60+ deg ~= 173+ gradient

		// Initializes some variables and fills biomeTiles with tiles. Should be called once per new world generation. Can be improved.
		public BiomeMapGenerator(WorldTerrain terrain, float mAllowance1, float mAllowance2, int minTiles4Mountain, HeightedBiomeGenParam[] biomeGenerationParams) {
			this.worldTerrain = terrain;
			this.mountainAllowance1 = mAllowance1;
			this.mountainAllowance2 = mAllowance2;
			this.minTilesForMountain = minTiles4Mountain;
			biomeParams = biomeGenerationParams;

			// Total tiles per side of the world, e.g. 8 chunks of 16 tiles gives 128, so
			// biomeTiles is 129 by 129.
			tilesRes = this.worldTerrain.ChunkRes * this.worldTerrain.TilesPerChunk;
			// Sized one larger than tilesRes on each axis so the last row and column can hold
			// copies of row and column 0; neighbour lookups at x+1 or z+1 on the far edge then
			// read the wrapped tile without a modulo.
			biomeTiles = new BiomeMapTile[tilesRes + 1, tilesRes + 1];

			// Must run after tilesRes and biomeTiles are set, since it indexes into both.
			FillBiomeTilesArray();
		}

		// Calculate the angle to vertical for each tile. This is the angle between the normal vector to the tile and the xOz plane
		// To do so, calculate the normal of the tile and project it onto the xOz plane. Angle between projection & normal = angle to vertical
		// Projecting a 3D vector onto xOz plane simply means making y = 0
		protected void FillBiomeTilesArray() {
			int chunkRes = this.worldTerrain.ChunkRes;
			int tilesPerChunk = this.worldTerrain.TilesPerChunk;
			Vector3 normProj = new Vector3();

			//  Iterate over tiles. biomeTiles array iteration is ugly, possible to optimize, but wouldn't fit into function
			for (int currChunkX = 0; currChunkX < chunkRes; currChunkX++) {
				int x_0 = currChunkX * tilesPerChunk; // Position in biomeTiles
				for (int currChunkZ = 0; currChunkZ < chunkRes; currChunkZ++) {
					int z_0 = currChunkZ * tilesPerChunk; // Position in biomeTiles
					ChunkMap chunkMap = worldTerrain.worldChunksMap[currChunkX, currChunkZ];

					for (int tileX = 0; tileX < tilesPerChunk; tileX++) {
						int x = x_0 + tileX; // Position in biomeTiles
						for (int tileZ = 0; tileZ < tilesPerChunk; tileZ++) {
							int z = z_0 + tileZ; // Position in biomeTiles

							// Calculate tile height between 0-1 instead of original terrain script stuff
							float tileHeight = (chunkMap.verts[tileX, tileZ].y / worldTerrain.height);

							// Calculate tile's normal and angle to vertical.
							Vector3 v11 = chunkMap.verts[tileX, tileZ];
							// verts has one more entry per side than tiles, so tileX + 1 and tileZ
							// + 1 stay in range for the last tile of a chunk.
							Vector3 v12 = chunkMap.verts[tileX + 1, tileZ];
							Vector3 v21 = chunkMap.verts[tileX, tileZ + 1];
							Vector3 v22 = chunkMap.verts[tileX + 1, tileZ + 1];
							Vector3 normal = Utility.CalculateQuadNormal(v11, v12, v22, v21);
							normProj.Set(normal.x, 0, normal.z);
							// Angle between the normal and its horizontal projection, in [0, 90]:
							// 90 for flat ground, smaller as the slope steepens. Lower values
							// therefore mean steeper tiles.
							float aToV = normProj.x == 0 && normProj.z == 0 ? 90 : Mathf.Abs(Vector3.Angle(normal, normProj));

							// Create and populate what will become a map of candidates for biome distribution
							biomeTiles[x, z] = new BiomeMapTile(aToV, tileHeight, chunkMap.tiles[tileX, tileZ], x, z);
							// A tile this steep is marked as already tried for Mountain, so the
							// mountain search neither seeds nor grows through it.
							if (aToV > mountainAllowance2) {
								biomeTiles[x, z].attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
							}
						}
					}
				}
			}
			// Fill biomeTiles to make it seamless, if needed.
			for (int i = 0; i < tilesRes; i++) {
				// The wrap copies share the same BiomeMapTile objects as row and column 0, so
				// marking or retyping one also changes its copy.
				biomeTiles[i, tilesRes] = biomeTiles[i, 0];
			}
			for (int i = 0; i < tilesRes; i++) {
				biomeTiles[tilesRes, i] = biomeTiles[0, i];
			}
			// The far corner wraps to the origin tile.
			biomeTiles[tilesRes, tilesRes] = biomeTiles[0, 0];
		}

		public bool MountainTileComp(BiomeMapTile first, BiomeMapTile second) {
			// Heap ordering for mountains: the tile with the smaller angle, i.e. the steeper one,
			// comes out first.
			return first.angleToVertical < second.angleToVertical;
		}

		// Whichever has smaller field distance or changes less comp(Tile first, Tile second)
		private float growBiomeAvgHeight; // Needed for BiomeTileComp, set in GrowHeightedBiome
		private BiomeMapTile origGrowTile; // Needed for BiomeTileComp when growing water biome. First tile in list that's water, useful to compare heights
		public bool BiomeTileComp(BiomeMapTile first, BiomeMapTile second) {
			// Score is height difference from the biome's mid height times 200 plus grid distance
			// from the seed tile; a height gap of 0.05 weighs as much as 10 tiles of distance.
			// Lower score comes out of the heap first.
			float heightChangeFirst = Mathf.Abs(growBiomeAvgHeight - first.height);
			float heightChangeSecond = Mathf.Abs(growBiomeAvgHeight - second.height);
			// Distances ignore wrapping, so a tile just across the seam counts as far from the
			// seed.
			float xFirstDiff = origGrowTile.x - first.x;
			float zFirstDiff = origGrowTile.z - first.z;
			float xSecondDiff = origGrowTile.x - second.x;
			float zSecondDiff = origGrowTile.z - second.z;
			float fieldDistFirst = Mathf.Sqrt(xFirstDiff * xFirstDiff + zFirstDiff * zFirstDiff);
			float fieldDistSecond = Mathf.Sqrt(xSecondDiff * xSecondDiff + zSecondDiff * zSecondDiff);
			return heightChangeFirst * 200 + fieldDistFirst < heightChangeSecond * 200 + fieldDistSecond;
		}
			
		// Checks whether a tile is eligible to becoming a mountain
		protected bool IsTileMountainEligible(BiomeMapTile tile) {
			// Same test as the seed test in PopulateMountains but against mountainAllowance2, so
			// once a mountain is seeded below mountainAllowance1 it can spread into gentler slopes
			// up to mountainAllowance2.
			return !tile.attemptedBiomes[WorldMapTile.TileType.Mountain]
				&& tile.tileInfo.tileType == WorldMapTile.TileType.Unassigned
				&& tile.angleToVertical <= this.mountainAllowance2; // If it's too low of an angle to vertical, not a mountain. (Remember it's not gradient, can't do < like github link)
		}

		// Expects tilesHeap to have one element already. That element should be the tile with smallest angleToVertical
		public void GrowMountain(Heap<BiomeMapTile> tilesHeap, List<BiomeMapTile> totalTiles) {
			// Slightly different method of growing. We add to the heap and total list inside the method since we aren't checking for probabilities
			while (!tilesHeap.IsEmpty()) {
				// The tile with the smallest angle to vertical is expanded first.
				BiomeMapTile tile = tilesHeap.Pop();
				int tileX = tile.x;
				int tileZ = tile.z;
				// rightX and topZ may reach tilesRes, which reads the wrapped copy of column or
				// row 0; only left and bottom need explicit wrapping.
				int rightX = tileX + 1;
				int topZ = tileZ + 1;
				int leftX = tileX != 0 ? tileX - 1 : tilesRes - 1;
				int botZ = tileZ != 0 ? tileZ - 1 : tilesRes - 1;

				BiomeMapTile neighbour;
				neighbour = biomeTiles[rightX, tileZ];
				if (IsTileMountainEligible(neighbour)) {
					// Marked before pushing so a tile reached from two sides is queued only once.
					neighbour.attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
				}
				neighbour = biomeTiles[tileX, topZ];
				if (IsTileMountainEligible(neighbour)) {
					neighbour.attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
				}
				neighbour = biomeTiles[leftX, tileZ];
				if (IsTileMountainEligible(neighbour)) {
					neighbour.attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
				}
				neighbour = biomeTiles[tileX, botZ];
				if (IsTileMountainEligible(neighbour)) {
					neighbour.attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
				}
			} // while (!tilesHeap.IsEmpty())
				
			// Tiles in a region below minTilesForMountain keep their type but stay marked as
			// tried, so they are never reseeded.
			if (totalTiles.Count >= minTilesForMountain) {
				for (int i = 0; i < totalTiles.Count; i++) {
					totalTiles[i].tileInfo.tileType = WorldMapTile.TileType.Mountain;
				}
			}
			// Else this mountain isn't big enough, don't do anything
		}
			
		public void PopulateMountains() {
			// Approach should be similar to PopulateBiomes, but the difference is that we want to find as many big mountain chains as possible. 
			// Need another approach than using weights, since we don't know how many mountains we'll have without searching first.

			Heap<BiomeMapTile> tilesHeap = new Heap<BiomeMapTile>(MountainTileComp);
			List<BiomeMapTile> totalTiles = new List<BiomeMapTile>();

			// Only indices below tilesRes are scanned; the wrap row and column share their tiles
			// with row and column 0.
			for (int i = 0; i < tilesRes; i++) {
				for (int j = 0; j < tilesRes; j++) {
					BiomeMapTile currTile = biomeTiles[i, j];
					// Seeds need the stricter mountainAllowance1, so only the steepest unassigned
					// tiles start a mountain.
					if (!currTile.attemptedBiomes[WorldMapTile.TileType.Mountain]
						&& currTile.tileInfo.tileType == WorldMapTile.TileType.Unassigned
						&& currTile.angleToVertical <= this.mountainAllowance1
					) {
						// Found a candidate. Push it to heap, it's the only one at this time. Then we grow the mountain if it's big enough
						currTile.attemptedBiomes[WorldMapTile.TileType.Mountain] = true;
						tilesHeap.Push(currTile);

						// Then, we can add it to the total list
						totalTiles.Add(currTile);

						// GrowMountain empties the heap itself; the clears reset for the next
						// seed.
						GrowMountain(tilesHeap, totalTiles);
						tilesHeap.Clear();
						totalTiles.Clear();
					}
				}
			}
		} // PopulateMountains()

		// Checks whether a tile is eligible to becoming a sub-biome of type biome.tileType. This is simply so we can pass it's address to GrowBiome() instead of writing an if statement
		public bool IsValidBiomeTile(BiomeMapTile tile, BiomeGenParam biome, byte wantedTileType = WorldMapTile.TileType.Unassigned) {
			// Heights are checked through MinHeight and MaxHeight, so a SubBiomeGenParam accepts
			// any height in [0, 1].
			return !tile.attemptedBiomes[biome.tileType] 
				&& tile.tileInfo.tileType == wantedTileType
				&& (biome.MinHeight <= tile.height && biome.MaxHeight >= tile.height); // Must match up to parameters
		}
		/// <summary>
		/// Water ignores wantedTileType and current type, so it can spread over tiles already
		/// assigned to other biomes as long as they lie no higher than the seed tile.
		/// </summary>
		public bool IsValidWaterTile(BiomeMapTile tile, BiomeGenParam biome, byte wantedTileType = WorldMapTile.TileType.Unassigned) {
			return !tile.attemptedBiomes[biome.tileType] 
				&& tile.height <= origGrowTile.height; // Must be below the origGrowTile
		}

		// ASSUMPTION: minHeight and maxHeight don't matter if you were dealing with a subBiome
		// Assumes the tile at tilesHeap front will be turned into type.
		// Expects tilesHeap and totalTiles to be clear, reftilesHeapparams to be such that biome is ok
		public bool GrowBiome(BiomeGenParam biome, Heap<BiomeMapTile> tilesHeap, List<BiomeMapTile> totalTiles, IsTileBiomeEligible tileEligibleFunc, byte wantedTileType = WorldMapTile.TileType.Unassigned) {
			// Variables
			origGrowTile = tilesHeap.Get(0);
			// origGrowTile is read by BiomeTileComp and IsValidWaterTile, so it must be set before
			// any neighbour is tested or pushed.
			origGrowTile.attemptedBiomes[biome.tileType] = true;
			totalTiles.Add(origGrowTile);

			// Iterate, total of maxTiles iterations
			while (!tilesHeap.IsEmpty() && totalTiles.Count < biome.maxTiles) { 
				BiomeMapTile tile = tilesHeap.Pop();
				int tileX = tile.x;
				int tileZ = tile.z;

				// Tile positions
				int rightX = tileX + 1;
				int topZ = tileZ + 1;
				// Same wrapping as GrowMountain: right and top rely on the extra row and column of
				// biomeTiles.
				int leftX = tileX != 0 ? tileX - 1 : tilesRes - 1;
				int botZ = tileZ != 0 ? tileZ - 1 : tilesRes - 1;

				// Check and push
				BiomeMapTile neighbour;
				neighbour = this.biomeTiles[rightX, tileZ];
				if (tileEligibleFunc(neighbour, biome, wantedTileType)) {
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
					neighbour.attemptedBiomes[biome.tileType] = true;
				}
				neighbour = this.biomeTiles[tileX, topZ];
				if (tileEligibleFunc(neighbour, biome, wantedTileType)) {
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
					neighbour.attemptedBiomes[biome.tileType] = true;
				}
				neighbour = this.biomeTiles[leftX, tileZ];
				if (tileEligibleFunc(neighbour, biome, wantedTileType)) {
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
					neighbour.attemptedBiomes[biome.tileType] = true;
				}
				neighbour = this.biomeTiles[tileX, botZ];
				if (tileEligibleFunc(neighbour, biome, wantedTileType)) {
					tilesHeap.Push(neighbour);
					totalTiles.Add(neighbour);
					neighbour.attemptedBiomes[biome.tileType] = true;
				}
				
			}

			// Below minTiles nothing is retyped, but every visited tile keeps its attempted flag
			// for this biome type and is not tried for it again.
			if (totalTiles.Count >= biome.minTiles) {
				for (int i = 0; i < totalTiles.Count; i++) {
					totalTiles[i].tileInfo.tileType = biome.tileType;
				}
				// currInstances counts only regions that were actually assigned; PickValidBiome
				// compares it with maxInstances.
				biome.currInstances++;
				return true;
			} else {
				// Not big enough, tiles were continuously added incorrectly to the total list. Weren't actually turned into biome->tileType.
				return false;
			}
		} // GrowBiome()
			
		// ASSUMPTIONS:
		// Expects tilesHeap and totalTiles to be clear
		// xStart and zStart to be valid inputs
		// Param biome to be not incredibly dumb, like min height and max height being something like -9010.09f due to programmer error
		// Does not need to check whether subBiome dimensions are good, GrowBiome() does it at any rate.
		// Attribute tileType is default initialized to Unassigned. Any valid tile for PopulateBiome() will be of that type
		public bool GrowHeightedBiome(int xStart, int zStart, HeightedBiomeGenParam biome, Heap<BiomeMapTile> tilesHeap, List<BiomeMapTile> totalTiles) { // (2021)
			// Variables
			growBiomeAvgHeight = (biome.minHeight + biome.maxHeight) / 2; // Suppose: at 0, we want a forest. Suppose height between 0 and 0.2, then min=0, max=0.2, avg=0.1. This is used to calculate how a tile compares for being turned into a forest, preffering tiles that have heights close to 0.1 (generic case of avg height of biome)
			// The start tile becomes origGrowTile inside GrowBiome.
			tilesHeap.Push(this.biomeTiles[xStart, zStart]);
			// Grow biome
			bool bigEnough = GrowBiome(biome, tilesHeap, totalTiles, new IsTileBiomeEligible(IsValidBiomeTile), WorldMapTile.TileType.Unassigned);

			// A sub-biome is only tried inside a parent region that was assigned, and only while
			// its own instance cap allows.
			if (bigEnough && biome.subBiome != null && biome.subBiome.currInstances < biome.subBiome.maxInstances) {
				// Bigger biome has been successfully grown, let's add desert to it
				float chanceSubBiome = Random.value;
				if (chanceSubBiome <= biome.subBiome.weight) {
					// Pick random tile in total, put it in tilesHeap, attempt to turn it into subBiome, which points to an extreme (desert).
					BiomeMapTile randTile = totalTiles[Random.Range(0, totalTiles.Count)];
					tilesHeap.Clear();
					totalTiles.Clear();
					tilesHeap.Push(randTile);
					GrowBiome(biome.subBiome, tilesHeap, totalTiles, new IsTileBiomeEligible(IsValidBiomeTile), biome.tileType);
					// Don't clear here, we can clear when being processed externally
				}
			}
			return bigEnough;
		} // GrowHeightedBiome()
			
		// Pick a valid biome from biomeParams: either one that matches the tileHeight, or the first one (water)
		// Valid is if biomes matches tile height and that biome wasn't added too many times already (debatable whether this actually still matches desired distribution -- nah still does since most biomes are found without repeat)
		public HeightedBiomeGenParam PickValidBiome(float tileHeight, List<HeightedBiomeGenParam> validBiomes) {
			// validBiomes is filled by this method and must arrive empty; the caller clears it
			// after each pick.
			float weightsSum = 0;
			int i = 0;
			// Pick a random biome among the ones that accept the tileHeight
			for (i = 0; i < biomeParams.Length; i++) {
				if (biomeParams[i].maxInstances > biomeParams[i].currInstances 
					&& biomeParams[i].minHeight <= tileHeight 
					&& biomeParams[i].maxHeight >= tileHeight
				) {
					validBiomes.Add(biomeParams[i]);
					weightsSum += biomeParams[i].weight;
				}
			}

			// Filter again, allow repeated biomes. As in no longer check if it was added too many times before
			if (validBiomes.Count == 0) {
				for (i = 0; i < biomeParams.Length; i++) {
					if (biomeParams[i].minHeight <= tileHeight 
						&& biomeParams[i].maxHeight >= tileHeight
					) {
						validBiomes.Add(biomeParams[i]);
						weightsSum += biomeParams[i].weight;
					}
				}
			}
			// Weighted pick: with weights 1, 3 and 1 the sum is 5, and a value of 2.5 lands in the
			// second range [1, 4].
			float randValue = Random.Range(0f, weightsSum);
			float currValue = 0f;
			for (int j = 0; j < validBiomes.Count; j++) {
				float sumCurrNext = currValue + validBiomes[j].weight;
				// Ranges touch at their edges, so a value on a boundary goes to the earlier biome.
				if (currValue <= randValue && sumCurrNext >= randValue) {
					return validBiomes[j];
				} else {
					currValue += validBiomes[j].weight;
				}
			}
			// Shouldn't reach this place

			Debug.Log("Warning: BiomeMapGenerator::PickValidBiome() reached some code it shouldn't...");
			// Reached when no biome covers the height or all weights are zero; biomeParams[0] is
			// then returned whatever its type.
			return biomeParams[0];
		}
			
		// Goes through every tile in biomeTiles, if altered == false and biome eligible (height matches), generate a biome (parameters) based on the tile's height
		// Will iterate through all tiles but fill biomes was set to true, should do nothing on healthy runs. Otherwise that either means there's a bug or that height params are all fkd up.
		public void PopulateBiomes() {
			List<HeightedBiomeGenParam> validBiomes = new List<HeightedBiomeGenParam>();
			List<BiomeMapTile> totalTiles = new List<BiomeMapTile>();
			Heap<BiomeMapTile> tilesHeap = new Heap<BiomeMapTile>(BiomeTileComp);

			for (int i = 0; i < tilesRes; i++) {
				for (int j = 0; j < tilesRes; j++) {
					// Tiles claimed by an earlier region, including mountains, are skipped, so the
					// scan seeds only leftovers.
					if (biomeTiles[i, j].tileInfo.tileType == WorldMapTile.TileType.Unassigned) {

						HeightedBiomeGenParam biomeParam = PickValidBiome(biomeTiles[i, j].height, validBiomes);
						// Water grows by the below-the-seed rule rather than the height-range
						// rule.
						if (biomeParam.tileType == WorldMapTile.TileType.Water) {
							tilesHeap.Push(biomeTiles[i, j]);
							GrowBiome(biomeParam, tilesHeap, totalTiles, new IsTileBiomeEligible(IsValidWaterTile));
						} else {
							GrowHeightedBiome(i, j, biomeParam, tilesHeap, totalTiles);
						}

						// Cleansing
						validBiomes.Clear();
						tilesHeap.Clear();
						totalTiles.Clear();
					}
				}
			}

			// Table with the number of tiles neighbouring that belong to each Biome Type. Tile is assigned the one to which most surrounding tiles are
			// Tiles around border are taken into account "cross-border"
			int lastPos = tilesRes - 1;
			// Second pass: tiles still unassigned after growth take the most common type among
			// their four wrapped neighbours.
			int[] neighbourWeights = new int[WorldMapTile.TileType.TotalBiomes];
			for (int i = 0; i < tilesRes; i++) {
				for (int j = 0; j < tilesRes; j++) {
					if (biomeTiles[i, j].tileInfo.tileType == WorldMapTile.TileType.Unassigned) {
						for (int k = 0; k < neighbourWeights.Length; k++) {
							neighbourWeights[k] = 0;
						}

						int rightX = i + 1;
						int topZ = j + 1;
						int leftX = i != 0 ? i - 1 : lastPos;
						int botZ = j != 0 ? j - 1 : lastPos;
						// Neighbours already filled in earlier in this loop count with their new
						// type, so results depend on scan order.
						neighbourWeights[biomeTiles[rightX, j].tileInfo.tileType]++;
						neighbourWeights[biomeTiles[leftX, j].tileInfo.tileType]++;
						neighbourWeights[biomeTiles[i, topZ].tileInfo.tileType]++;
						neighbourWeights[biomeTiles[i, botZ].tileInfo.tileType]++;

						int max = 0;
						byte maxIndex = WorldMapTile.TileType.Mountain; // Default to mountain when no neighbour has an assigned biome
						for (byte k = 0; k < neighbourWeights.Length; k++) {
							// Unassigned neighbours never win; ties keep the lower type index.
							if (max < neighbourWeights[k] && k != WorldMapTile.TileType.Unassigned) {
								max = neighbourWeights[k];
								maxIndex = k;
							}
						}

						biomeTiles[i, j].tileInfo.tileType = maxIndex;
					}
				}
			}
		} // PopulateBiomes()

		// Populate with random assortment of objects, based on their type
		public void PopulateObjects() {
			for (int i = 0; i < tilesRes; i++) {
				for (int j = 0; j < tilesRes; j++) {
					if (biomeTiles[i, j].tileInfo.tileType == WorldMapTile.TileType.Grasslands) {
						// Put a tree here. Obvious debugging stuff
						float val = Random.Range(0f, 1f);
						// About one grassland tile in five gets a tree.
						if (val <= 0.2f) {
							// The model is loaded from Resources for each tree placed.
							biomeTiles[i, j].tileInfo.occupant = GameObject.Instantiate((GameObject)Resources.Load("Models/Tree1/tree1"));
						}
					}
				}
			}
		}
			
		// Essentially a BiomeMapTile expands MapTile with information surrounding what would normally be terrain generation logic that are specific to biome generation. Information
		// on angle to vertical, biomes attempted, etc.
		// Class that takes up memory *should* be overwritten after biome determination, but since player might change world seed, need to delete this class from memory
		public class BiomeMapTile { // Seems that nested types are needed for delegates in 2021
			/// <summary>
			/// Indexed by TileType values, so its length is TotalBiomes.
			/// </summary>
			public bool[] attemptedBiomes; // Uses TileType enum to identify positions. Holds whether tile has been passed through in a biome generation iteration in the context of a certain biome
			public float angleToVertical; // [0, 90]. Angle between the normal vector to tile (which faces upwards) and the xOz plane (horizontal)
			public float height; // [0, 1]. I.e instead of [-terrain.height/2, terrain.height/2], which is absurd
			public WorldMapTile tileInfo;
			public int x; // The x,z position of whichever tile is this in biomeTiles[][]. If needed, keep track
			public int z;

			public BiomeMapTile(float aToV, float h, WorldMapTile tile, int xPos, int zPos) {
				attemptedBiomes = new bool[WorldMapTile.TileType.TotalBiomes];
				angleToVertical = aToV;
				height = h;
				tileInfo = tile;
				x = xPos;
				z = zPos;
			}
		} // BiomeMapTile
			
		// Holds information related to generation of biomes. Parameters expressed as ranges due to probabilistic nature of generation.
		public abstract class BiomeGenParam {
			public int minTiles;
			public int maxTiles;
			public float weight; // Chance that this particular biome is chosen when there are multiple valid choices
			public byte tileType; // Type associated with the biome
			public int minInstances; // Minimum instances of the biome types to attempt to generate before going on to do the rest of the biome generation. To avoid randomness giving skewed results
			public int maxInstances; // Maximum instances to put in the world, like a ban into other biomes
			public int currInstances; // Runtime only, to be incremented when reconstructing biomes

			// Return min and max heights for biome generation.
			// Subject to change depending on other considerations, parameters for biome generation may depend on functions other than min and max height. Hilly, flat, mountainous).
			public abstract float MinHeight { get; }
			public abstract float MaxHeight { get; }
		} // BiomeGenParam
			
		// Extends BiomeGenParam - only defined so it contains no heights. Useful for generic assignment of subBiomes
		public class SubBiomeGenParam : BiomeGenParam {
			// Constructor explicit
			public SubBiomeGenParam(int minT, int maxT, float w, byte tt, int minI, int maxI) {
				this.minTiles = minT;
				this.maxTiles = maxT;
				this.weight = w;
				this.tileType = tt;
				this.minInstances = minI;
				this.maxInstances = maxI;
				this.currInstances = 0;
			}
			public override float MinHeight { get { return 0; } }
			public override float MaxHeight { get { return 1; } }
		}

		// Extends BiomeGenParam - focus is to be applied to a specific height map, specifically created for world generation with (2021) height map
		public class HeightedBiomeGenParam : BiomeGenParam {
			public float minHeight; // Lowest end of the height spectrum for the biome
			public float maxHeight; // Highest end
			public SubBiomeGenParam subBiome; // Like an oasis in a desert

			// Sample for param: A normal desert would be min height 0.4, max height 0.6 since we expect normal sands. subBiome would be an oasis, which could be encouraged to generate close to water
			// param: subBiome: specifies oasis. Could be null, eg ice (no oasis)
			// Constructor explicit
			public HeightedBiomeGenParam(float minH, float maxH, int minT, int maxT, float w, byte tt, int minI, int maxI, SubBiomeGenParam sb=null) {
				this.minHeight = minH;
				this.maxHeight = maxH;
				this.minTiles = minT;
				this.maxTiles = maxT;
				this.weight = w;
				this.tileType = tt;
				this.subBiome = sb;
				this.minInstances = minI;
				this.maxInstances = maxI;
				this.currInstances = 0;
			}
			public override float MinHeight { get { return minHeight; } }
			public override float MaxHeight { get { return maxHeight; } }
		} // HeightedBiomeGenParam

		/// <summary>
		/// Matches IsValidBiomeTile and IsValidWaterTile so GrowBiome can take either growth rule.
		/// </summary>
		public delegate bool IsTileBiomeEligible(BiomeMapTile tile, BiomeGenParam biome, byte wantedTileType = WorldMapTile.TileType.Unassigned);
	} // BiomeMapGenerator
		
	// Class that has methods related to height map generation. 
	public static class HeightMapGen {
		// Creates an array with the values 0-255, pauses array shuffling. Useful to pass to constructor of class Noise (SimplexNoise) if calling ApplySimplexNoise multiple times (nice for creating many maps called by different calls).
		private static byte[] CreateSimplexPermTable(int tableSize) {
			byte[] perm = new byte[tableSize];
			for (int i = 0; i < tableSize; i++) {
				// Entries wrap at 256, so a table larger than 256 repeats each value.
				perm[i] = (byte)i;
			}
			Utility.ShuffleArray<byte>(perm);
			return perm;
		}

		// "Generates" simplex noise at a certain frequency and amplitude by calculating randomized values every frequency block and then interpolating
		// Noise calculated at frequency x frequency is added to input param heightMap.
		// Expects that 0 < amplitude <= 1 to have consistent results
		// perm is optional, compare with null if you don't want to pass it
		// Doesn't handle correctly mod numbers done with heightMap.GetLength(i)
		public static void ApplySimplexNoise(float[,] heightMap, int frequency, float amplitude, float reductionParam=1.0f, byte[] perm=null) {
			// Maps carry one extra wrap row and column, which are excluded from the noise area.
			int width = heightMap.GetLength(0) - 1;
			int height = heightMap.GetLength(1) - 1;
			if (amplitude > 1) {
				Debug.Log("Warning from HeightMapGenerator::ApplySimplexNoise: amplitude > 1, results will probably be wrong");
			}
			// Default perm
			if (perm == null) {
				perm = CreateSimplexPermTable(width * height);
			}
			SimplexNoise.Noise noise = new SimplexNoise.Noise(perm);

			// Lattice spacing; e.g. width 512 with frequency 8 gives distX 64 and 8 lattice points
			// per side. Frequency above width makes this zero and the next division fails.
			int distX = width / frequency;
			int distY = height / frequency;
			int tilesX = width / distX;
			int tilesY = height / distY;
			float[,] noiseArray = new float[tilesX, tilesY];

			// Apply noise to noise array that holds heights
			for (int k = 0; k < tilesX; k++) {
				float x = k * distX;
				for (int l = 0; l < tilesY; l++) {
					float y = noise.Generate(x, l * distY);
					// Noise output in [-1, 1] is mapped to [0, 1].
					y = y * 0.5f + 0.5f;
					noiseArray[k, l] = y;
				}
			}

			// Interpolation and transfer from array to heightMap
			for (int k = 0; k < tilesX; k++) {
				int kIncr = k * distX;
				int kMax = kIncr + distX;
				for (int l = 0; l < tilesY; l++) {
					int lIncr = l * distY;
					int lMax = lIncr + distY;

					float alpha_00 = noiseArray[k, l];
					// Lattice indices wrap with modulo so the last cell blends back to the first,
					// keeping the map seamless across its edges.
					float alpha_10 = noiseArray[(k + 1) % tilesX, l];
					float alpha_01 = noiseArray[k, (l + 1) % tilesY];
					float alpha_11 = noiseArray[(k + 1) % tilesX, (l + 1) % tilesY];

					for (int i = kIncr; i < kMax; i++) {
						float ratioX = (float)(i - kIncr) / distX;
						// Smoothstep weights avoid visible creases at lattice lines that plain
						// linear blending would leave.
						float alpha_x = Interpolate.SmoothstepInterpolate(ratioX);
						float interA = alpha_00 * (1 - alpha_x) + alpha_10 * alpha_x;
						float interB = alpha_01 * (1 - alpha_x) + alpha_11 * alpha_x;

						for (int j = lIncr; j < lMax; j++) {
							float ratioZ = (float)(j - lIncr) / distY;
							float alpha_y = Interpolate.SmoothstepInterpolate(ratioZ);
							float lerped = interA * (1 - alpha_y) + interB * alpha_y;
							// Each call adds to heightMap rather than overwriting, so octaves
							// stack.
							float newVal = lerped * (amplitude * reductionParam);
							heightMap[i, j] += newVal;
						}
					}
				}
			}
		} // ApplySimplexNoise()

		// Calculates the smoothed height of a pixel on the border of the texture, wrapping neighbours around the opposite edge
		public static float CalcSmoothEdgePixel(Texture2D heightMap, int x, int y) {
			// Wrapped neighbours make smoothing match across opposite edges of a tiling map.
			int rightX = (x + 1) % heightMap.width;
			int leftX = x - 1;
			int topY = (y + 1) % heightMap.height;
			int botY = y - 1;
			if (leftX < 0) {
				leftX = heightMap.width - 1;
			}
			if (botY < 0) {
				botY = heightMap.height - 1;
			}

			// 1/4 * mid + 1/8 * inner + 1/16 * outer
			float mid = heightMap.GetPixel(x, y).r / 4;
			float inner = (
				heightMap.GetPixel(rightX, y).r
				+ heightMap.GetPixel(leftX, y).r
				+ heightMap.GetPixel(x, topY).r
				+ heightMap.GetPixel(x, botY).r
				) / 8;
			float outer = (
				heightMap.GetPixel(rightX, topY).r
				+ heightMap.GetPixel(rightX, botY).r
				+ heightMap.GetPixel(leftX, topY).r
				+ heightMap.GetPixel(leftX, botY).r
				) / 16;
			return mid + inner + outer;
		} // CalcSmoothEdgePixel()

		// Blurs a simple 2D heightmap. Only makes sense to apply after cleaning edges (else artifacts in blur).
		// Simply blur equally distributed
		public static void ApplySmoothing(Texture2D heightMap) {
			float[,] texHeights = new float[heightMap.width, heightMap.height];
			float mid;
			float inner;
			float outer;
			int xLen = heightMap.width - 1;
			int zLen = heightMap.height - 1;

			// Step one, calculate proposed heights in temp array
			for (int x = 0; x < heightMap.width; x++) {
				bool xIsEdge = x == 0 || x == xLen;
				for (int z = 0; z < heightMap.height; z++) {
					if (xIsEdge || z == 0 || z == zLen) {
						// Edge pixels use the wrapping kernel; interior pixels read direct
						// neighbours.
						texHeights[x, z] = CalcSmoothEdgePixel(heightMap, x, z);
					} else {
						// 1/4 * mid + 1/8 * inner + 1/16 * outer
						mid = heightMap.GetPixel(x, z).r / 4;
						inner = (
							heightMap.GetPixel(x + 1, z).r
							+ heightMap.GetPixel(x - 1, z).r
							+ heightMap.GetPixel(x, z + 1).r
							+ heightMap.GetPixel(x, z - 1).r
							) / 8;
						outer = (
							heightMap.GetPixel(x + 1, z + 1).r
							+ heightMap.GetPixel(x - 1, z + 1).r
							+ heightMap.GetPixel(x + 1, z - 1).r
							+ heightMap.GetPixel(x - 1, z - 1).r
							) / 16;
						texHeights[x, z] = mid + outer + inner;
					}
				}
			}

			// Step two, apply texHeights to heightMap's texture.
			Color originalColor = new Color();
			originalColor.a = 1;
			// Writing back only after every value is computed keeps each result based on the
			// unsmoothed texture.
			for (int x = 0; x < heightMap.width; x++) {
				for (int z = 0; z < heightMap.height; z++) {
					originalColor.r = texHeights[x, z];
					originalColor.g = texHeights[x, z];
					originalColor.b = texHeights[x, z];
					heightMap.SetPixel(x, z, originalColor);
				}
			}
		} // ApplySmoothing()

		// Calculates new pixel heights, while changing them
		public static void ApplySmoothing2(Texture2D heightMap) {
			float mid;
			float inner;
			float outer;
			int xLen = heightMap.width - 1;
			int zLen = heightMap.height - 1;
			for (int x = 0; x < heightMap.width; x++) {
				bool xIsEdge = x == 0 || x == xLen;
				for (int z = 0; z < heightMap.height; z++) {
					if (xIsEdge || z == 0 || z == zLen) {
						Color originalColor = heightMap.GetPixel(x, z);
						originalColor.r = CalcSmoothEdgePixel(heightMap, x, z);
						originalColor.g = originalColor.r;
						originalColor.b = originalColor.r;
						// Pixels are overwritten during the scan, so later pixels are blended with
						// already smoothed neighbours, unlike ApplySmoothing.
						heightMap.SetPixel(x, z, originalColor);
					} else {
						// 1/4 * mid + 1/8 * inner + 1/16 * outer
						mid = heightMap.GetPixel(x, z).r / 4;
						inner = (
							heightMap.GetPixel(x + 1, z).r
							+ heightMap.GetPixel(x - 1, z).r
							+ heightMap.GetPixel(x, z + 1).r
							+ heightMap.GetPixel(x, z - 1).r
							) / 8;
						outer = (
							heightMap.GetPixel(x + 1, z + 1).r
							+ heightMap.GetPixel(x - 1, z + 1).r
							+ heightMap.GetPixel(x + 1, z - 1).r
							+ heightMap.GetPixel(x - 1, z - 1).r
							) / 16;
						Color originalColor = heightMap.GetPixel(x, z);
						originalColor.r = mid + outer + inner;
						originalColor.g = originalColor.r;
						originalColor.b = originalColor.r;
						heightMap.SetPixel(x, z, originalColor);
					}
				}
			}

		} // ApplySmoothing2()

		// Apply frequency domain of simple noise twice to add up various mountains.
		// Different call from original commit with arguments being different
		public static void ApplyFBSimplexNoise(float[,] heightMap, float persistence, int octaves, int startFreq, float reductionParam, byte[] perm) {
			// Octaves start at 2^log; with startFreq 4 and 7 octaves the frequencies are 4, 8,
			// ..., 256.
			float log = Mathf.Log(startFreq, 2);
			for (float i = log; i < log + octaves; i++) {
				int num = (int)Mathf.Pow(2, i);

				// Amplitude falls as persistence to the octave index, e.g. 1, 0.45, 0.2025 for
				// persistence 0.45.
				ApplySimplexNoise(heightMap, num, Mathf.Pow(persistence, i - log), reductionParam, perm);
			}
		}

		// Normalizes map. Not sure whether division or subtraction is better here. Division normalizes between 0 and 1 (assume all positive). Subtraction gets the difference such that the maximum difference is 1. Maybe for world noise we want multiplicative, when defining other terrain features additive is good.
		public static void NormalizeMap(float[,] map) {
			// Assumes a square map with some value above -1; all values are divided by the
			// largest, which becomes 1.
			float maxVal = -1;
			int width = map.GetLength(0);

			// Extract maximum
			for (int x = 0; x < width; x++) {
				for (int z = 0; z < width; z++) {
					if (map[x, z] > maxVal)
						maxVal = map[x, z];
				}
			}

			// Divide all by max
			for (int i = 0; i < width; i++) {
				for (int j = 0; j < width; j++) {
					map[i, j] /= maxVal;
				}
			}

		} // NormalizeMap()

		// Assumes width == height and both correct. Could be improved.
		// Generate terhrain heightmap.
		public static float[,] GenerateHeightMap(int width, int height) {
			float[,] heightMap = new float[width + 1, height + 1];
			// One shared table keeps every octave drawn from the same noise field.
			byte[] perm = CreateSimplexPermTable(width * height);
			// Generate map with values from float[0,1];
			ApplyFBSimplexNoise(heightMap, 0.45f, 7, 4, 1f, perm);

			// Normalize map
			NormalizeMap(heightMap);
			
			// Fill edges to make the map continuous across multiple (2021 alterations)
			for (int i = 0; i < width; i++) {
				heightMap[i, height] = heightMap[i, 0];
			}
			for (int i = 0; i < height; i++) {
				heightMap[width, i] = heightMap[0, i];
			}
			heightMap[width, height] = heightMap[0, 0];

			return heightMap;
		}

		// Generates offset map, used to calculate ~(1 - sharpness)~ (converts min into max) in each chunk for terrain generation. Always smooth, so little frequency changes
		// Different from GenerateHeightMap in that relative distribution of noise is way different. Has a more confined noise range, stuff that isn't zero is likely close to 0.5
		public static float[,] GenerateOffsetMap(int width, int height) {
			float[,] heightMap = new float[width + 1, height + 1];
			byte[] perm = CreateSimplexPermTable(width * height);

			// Don't normalize map
			ApplyFBSimplexNoise(heightMap, 0.6f, 8, 4, 0.3f, perm);

			// Fill edges to make the map continuous across multiple (2021 alterations)
			for (int i = 0; i < width; i++) {
				heightMap[i, height] = heightMap[i, 0];
			}
			for (int i = 0; i < height; i++) {
				heightMap[width, i] = heightMap[0, i];
			}
			heightMap[width, height] = heightMap[0, 0];

			return heightMap;
		}

		// Creates a Texture2D from a map of floats (in range (0, 1)).
		public static Texture2D FloatMapToTextureMap(float[,] floatMap) {
			int width = floatMap.GetLength(0);
			int height = floatMap.GetLength(1);
			Texture2D heightMap = new Texture2D(width, height);
			Color newPixelColor = new Color(0, 0, 0, 1);

			for (int i = 0; i < width; i++) {
				for (int j = 0; j < height; j++) {
					float val = floatMap[i, j];
					newPixelColor.r = val;
					newPixelColor.g = val;
					newPixelColor.b = val;
					heightMap.SetPixel(i, j, newPixelColor);
				}
			}
			// Apply uploads the SetPixel changes to the GPU texture.
			heightMap.Apply();
			return heightMap;
		}
	} // HeightMapGen
		
	public static class VectorMapGen {
		public static VectorMap GenerateVectorMap(int resolution) {
			VectorMap map = new VectorMap(resolution);

			float[,] heightMap = HeightMapGen.GenerateHeightMap(resolution, resolution);
			float[,] offset1Map = HeightMapGen.GenerateOffsetMap(resolution, resolution);
			float[,] offset2Map = HeightMapGen.GenerateOffsetMap(resolution, resolution);

			// Wrap row and column of the generated maps are not copied into the VectorMap.
			for (int i = 0; i < resolution; i++) {
				for (int j = 0; j < resolution; j++) {
					map.SetTile(i, j, heightMap[i, j], offset1Map[i,j], offset2Map[i,j]);
				}
			}

			return map;
		}
	} // VectorMapGen
}
