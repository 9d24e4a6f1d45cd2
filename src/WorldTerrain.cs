/*
 * Builds and maintains a square grid of terrain chunks over vertex maps produced from a VectorMap.
 * The constructor derives the sizes and vertex maps, and InstantiateWorldMap must run next to
 * create the chunks and mesh those not at detail -1. While the game is unpaused, UpdateChunks
 * recomputes each chunk's detail from the player's distance. Chunks at -1 are shifted a whole map
 * width along x or z. Changed chunks are then rebuilt, and their edge lods are matched with
 * neighbours whose indices wrap around the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UpdateManager;

public abstract class WorldTerrain : UpdatableObject {
    public ChunkMap[,] worldChunksMap;

    public int resolution;
    public float height;
    public float xzOffset;
    public float xzOffsetHalf;
    public TerrainChunk[,] chunks;
    public GameObject terrainParent;
    public Vector3 startPos;
    private Transform playerTransform;

    protected int chunkRes;
    protected int vertsMapResRatio;
    protected int vertValsPerChunk;

    public abstract void ApplyHeightMap(float[,] heightMap, Vector3 mapStartPos, Vector3 playerPos);

    public abstract void GenChunkMesh(float[,] heightMap, int lod, TerrainChunk chunk, int xStart, int zStart);

    public abstract void GenChunkMesh(TerrainChunk chunk, ChunkMap vertsMap);

    public WorldTerrain(VectorMap vectorMap, int res, float maxHeight, float maxOffset,
        Vector3 mapStartPos, Transform playerTrans) {
        resolution = res;
        height = maxHeight;
        xzOffset = maxOffset;
        xzOffsetHalf = xzOffset / 2f;
        // Sizes use integer division: resolution 1024 gives 4 chunks per side. With a VectorMap
        // resolution of 256, vertsMapResRatio is 4 and vertValsPerChunk is 256 / 4 + 1 = 65; the
        // extra value closes the far edge.
        chunkRes = resolution / TerrainChunk.chunkSize;
        startPos = mapStartPos;

        playerTransform = playerTrans;
        terrainParent = Utility.EmptyObject(mapStartPos, "WorldTerrain", Quaternion.Euler(Vector3.zero));

        vertsMapResRatio = resolution / vectorMap.Resolution;
        vertValsPerChunk = TerrainChunk.chunkSize / vertsMapResRatio + 1;
        worldChunksMap = vectorMap.GenerateVertsMaps(chunkRes, vertsMapResRatio, height, xzOffset);
    }

    protected override void Subscribe() {
        // UpdateChunks runs only on GameUnpaused updates; Unsubscribe removes the same handler
        // before the base cleanup.
        SubscribeSingle(UpdateType.GameUnpaused, UpdateChunks);
    }

    public override void Unsubscribe() {
        UnsubscribeSingle(UpdateType.GameUnpaused, UpdateChunks);

        base.Unsubscribe();
    }

    public TerrainChunk GetChunk(int x, int z) {
        // World x/z become grid indices by subtracting startPos and truncating: startPos.x 0 and x
        // 600 give index 2.
        x = (int)((x - startPos.x) / TerrainChunk.chunkSize);
        z = (int)((z - startPos.z) / TerrainChunk.chunkSize);

        return chunks[x, z];
    }

    public void InstantiateWorldMap() {
        chunks = new TerrainChunk[chunkRes, chunkRes];

        // Integer division runs before halving: 1024 / 4 = 256, then 128. vertsMapGetIndex is the
        // middle vertex, 32 of 0..64. If that vertex sits at x 129.3 with ratio 4, the centre is
        // origin + 128 + 1.3.
        float xzChunkCenter = resolution / chunkRes / 2f;
        int vertsMapGetIndex = TilesPerChunk / 2;

        //Instantiate a container for each chunk.
        for (int x = 0; x < chunkRes; x++) {
            float chunkOriginX = x * TerrainChunk.chunkSize + startPos.x;

            for (int z = 0; z < chunkRes; z++) {
                float chunkOriginZ = z * TerrainChunk.chunkSize + startPos.z;
                Vector3 chunkOrigin = new Vector3(chunkOriginX, startPos.y, chunkOriginZ);

                // Centres include the middle vertex's x/z offset, its position less its grid
                // place, so the distance checks use the chunk's real centre.
                float chunkCenterX = chunkOriginX + xzChunkCenter + worldChunksMap[x, z].verts[vertsMapGetIndex, vertsMapGetIndex].x
                    - vertsMapGetIndex * vertsMapResRatio;
                float chunkCenterZ = chunkOriginZ + xzChunkCenter + worldChunksMap[x, z].verts[vertsMapGetIndex, vertsMapGetIndex].z
                    - vertsMapGetIndex * vertsMapResRatio;
                Vector3 chunkCenter = new Vector3(chunkCenterX, 0, chunkCenterZ);
                // Detail is known before the chunk exists, so the constructor can set its lod and
                // all edge lods at once.
                int levelOfDetail = LevelOfDetail.CalcChunkDetail(chunkCenter, playerTransform.position);

                TerrainChunk newChunk = new TerrainChunk(levelOfDetail, chunkOrigin, chunkCenter);
                newChunk.transformParent = terrainParent.transform;
                chunks[x, z] = newChunk;
            }
        }

        // Every new chunk is dirty, so this meshes all chunks except those at -1.
        RegenerateDirtyChunks();
    }

    /// <summary>
    /// Returns grid positions of chunks whose detail changed to something other than -1. Chunks at
    /// -1 are retested on every call because the test includes -1.
    /// </summary>
    protected LinkedList<Utility.Vector2Int> CalculateChunksLod() {
        Vector3 north = default(Vector3);
        Vector3 south = default(Vector3);
        Vector3 east = default(Vector3);
        Vector3 west = default(Vector3);

        LinkedList<Utility.Vector2Int> dirtyChunks = new LinkedList<Utility.Vector2Int>();

        for (int x = 0; x < chunkRes; x++) {
            for (int z = 0; z < chunkRes; z++) {
                TerrainChunk chunk = chunks[x, z];
                Vector3 chunkPos = chunk.centerPos;
                int levelOfDetail = LevelOfDetail.CalcChunkDetail(chunkPos, playerTransform.position);

                if (levelOfDetail != chunk.lod || levelOfDetail == -1) {
                    if (levelOfDetail == -1) {
                        // A chunk at -1 gets four candidate centres one map width away, and
                        // CalcMin4's result picks one through the switch. With resolution 1024,
                        // centre x 128 and player x 1000, the north candidate at 1152 is 152 away
                        // and the south one at -896 is 1896 away. Setting centerPos moves the
                        // chunk's object too.
                        north.Set(chunkPos.x + resolution, chunkPos.y, chunkPos.z);
                        south.Set(chunkPos.x - resolution, chunkPos.y, chunkPos.z);
                        east.Set(chunkPos.x, chunkPos.y, chunkPos.z + resolution);
                        west.Set(chunkPos.x, chunkPos.y, chunkPos.z - resolution);

                        float distNorth = Utility.XZDistance(north, playerTransform.position);
                        float distSouth = Utility.XZDistance(south, playerTransform.position);
                        float distEast = Utility.XZDistance(east, playerTransform.position);
                        float distWest = Utility.XZDistance(west, playerTransform.position);

                        int minDist = Utility.CalcMin4(distNorth, distSouth, distEast, distWest);

                        switch (minDist) {
                            case 1:
                                chunk.centerPos = north;
                                levelOfDetail = LevelOfDetail.CalcChunkDetail(distNorth);
                                break;
                            case 2:
                                chunk.centerPos = south;
                                levelOfDetail = LevelOfDetail.CalcChunkDetail(distSouth);
                                break;
                            case 3:
                                chunk.centerPos = east;
                                levelOfDetail = LevelOfDetail.CalcChunkDetail(distEast);
                                break;
                            case 4:
                                chunk.centerPos = west;
                                levelOfDetail = LevelOfDetail.CalcChunkDetail(distWest);
                                break;
                        }

                        // If the chunk is still at -1 it gets no mesh, though its lod and dirty
                        // flag are still updated.
                        if (levelOfDetail != -1) {
                            dirtyChunks.AddLast(new Utility.Vector2Int(x, z));
                        }

                        chunk.lod = levelOfDetail;
                    } else {
                        dirtyChunks.AddLast(new Utility.Vector2Int(x, z));
                        chunk.lod = levelOfDetail;
                    }

                    // Chunks whose detail is unchanged keep their dirty flag as it is.
                    chunk.dirty = true;
                }
            }
        }

        return dirtyChunks;
    }

    protected void RegenerateSingleDirtyChunk(int x, int z) {
        // Neighbours wrap around the grid: with chunkRes 4, x 3 has east neighbour 0 and x 0 has
        // west neighbour 3.
        int neighborE = (x + 1) % chunkRes;
        int neighborN = (z + 1) % chunkRes;
        int neighborW = x - 1;
        int neighborS = z - 1;

        if (neighborW < 0) {
            neighborW = chunkRes - 1;
        }

        if (neighborS < 0) {
            neighborS = chunkRes - 1;
        }

        TerrainChunk chunk = chunks[x, z];
        TerrainChunk northChunk = chunks[x, neighborN];
        TerrainChunk eastChunk = chunks[neighborE, z];
        TerrainChunk southChunk = chunks[x, neighborS];
        TerrainChunk westChunk = chunks[neighborW, z];

        chunk.dirty = false;

        // A larger lod means less detail, and neighbours at -1 are ignored. If the neighbour's
        // facing edge is coarser than this lod and the neighbour's own lod is not, that edge drops
        // to this lod and the neighbour is rebuilt; if the neighbour itself is coarser, this edge
        // takes its value. If this chunk is coarser, both edges take this lod and the neighbour is
        // rebuilt. Example: lod 1 beside a north chunk at lod 4 gives north edge 4.
        if (northChunk.lod != -1 && northChunk.edgeLods.south > chunk.lod) { //Has less detail
            if (northChunk.lod <= chunk.lod) { //More or same detail
                northChunk.edgeLods.south = (short)chunk.lod;
                RegenerateSingleDirtyChunk(x, neighborN);
            } else { //No more detail
                chunk.edgeLods.north = northChunk.edgeLods.south;
            }
        } else if (northChunk.lod != -1 && chunk.lod > northChunk.edgeLods.south) {
            chunk.edgeLods.north = (short)chunk.lod;
            northChunk.edgeLods.south = (short)chunk.lod;
            RegenerateSingleDirtyChunk(x, neighborN);
        } else {
            chunk.edgeLods.north = (short)chunk.lod;
        }

        if (eastChunk.lod != -1 && eastChunk.edgeLods.west > chunk.lod) { //Has less detail
            if (eastChunk.lod <= chunk.lod) { //More or same detail
                eastChunk.edgeLods.west = (short)chunk.lod;
                RegenerateSingleDirtyChunk(neighborE, z);
            } else { //No more detail
                chunk.edgeLods.east = eastChunk.edgeLods.west;
            }
        } else if (eastChunk.lod != -1 && chunk.lod > eastChunk.edgeLods.west) {
            chunk.edgeLods.east = (short)chunk.lod;
            eastChunk.edgeLods.west = (short)chunk.lod;
            RegenerateSingleDirtyChunk(neighborE, z);
        } else {
            chunk.edgeLods.east = (short)chunk.lod;
        }

        if (southChunk.lod != -1 && southChunk.edgeLods.north > chunk.lod) { //Has less detail
            if (southChunk.lod <= chunk.lod) { //More or same detail
                southChunk.edgeLods.north = (short)chunk.lod;
                RegenerateSingleDirtyChunk(x, neighborS);
            } else { //No more detail
                chunk.edgeLods.south = southChunk.edgeLods.north;
            }
        } else if (southChunk.lod != -1 && chunk.lod > southChunk.edgeLods.north) {
            chunk.edgeLods.south = (short)chunk.lod;
            southChunk.edgeLods.north = (short)chunk.lod;
            RegenerateSingleDirtyChunk(x, neighborS);
        } else {
            chunk.edgeLods.south = (short)chunk.lod;
        }

        if (westChunk.lod != -1 && westChunk.edgeLods.east > chunk.lod) { //Has less detail
            if (westChunk.lod <= chunk.lod) { //More or same detail
                westChunk.edgeLods.east = (short)chunk.lod;
                RegenerateSingleDirtyChunk(neighborW, z);
            }
            chunk.edgeLods.west = westChunk.edgeLods.east;
        } else if (westChunk.lod != -1 && chunk.lod > westChunk.edgeLods.east) {
            chunk.edgeLods.west = (short)chunk.lod;
            westChunk.edgeLods.east = (short)chunk.lod;
            RegenerateSingleDirtyChunk(neighborW, z);
        } else {
            chunk.edgeLods.west = (short)chunk.lod;
        }

        // The mesh is built only after all four edges are settled; neighbours rebuilt above are
        // meshed inside their own calls.
        GenChunkMesh(chunk, worldChunksMap[x, z]);
    }

    protected void RegenerateDirtyChunks() {
        for (int x = 0; x < chunkRes; x++) {
            for (int z = 0; z < chunkRes; z++) {
                if (chunks[x, z].dirty && chunks[x, z].lod != -1) {
                    RegenerateSingleDirtyChunk(x, z);
                }
            }
        }
    }

    protected void RegenerateDirtyChunks(LinkedList<Utility.Vector2Int> dirtyChunks) {
        for (LinkedListNode<Utility.Vector2Int> chunk = dirtyChunks.First; chunk != null; chunk = chunk.Next) {
            // A chunk rebuilt earlier in this pass as someone's neighbour already has dirty
            // cleared, so it is skipped here.
            if (chunks[chunk.Value.x, chunk.Value.y].dirty) {
                RegenerateSingleDirtyChunk(chunk.Value.x, chunk.Value.y);
            }
        }
    }

    public void UpdateChunks() {
        // Detail and dirty flags must be updated before the list is rebuilt.
        LinkedList<Utility.Vector2Int> dirtyChunks = CalculateChunksLod();
        RegenerateDirtyChunks(dirtyChunks);
    }

    public void MoveObjectToMapCenter(Transform t) {
        // Index of the vertex under the map's middle, counted over the whole map.
        int middleVert = resolution / 2 / vertsMapResRatio;
        // With resolution 1024 and ratio 4, middleVert is 128; with 64 tiles per chunk this picks
        // chunk (2, 2) and its vertex (0, 0).
        ChunkMap middleChunk = worldChunksMap[middleVert / TilesPerChunk, middleVert / TilesPerChunk];
        Vector3 middleSpot = middleChunk.verts[middleVert % TilesPerChunk, middleVert % TilesPerChunk];
        // x/z is the middle of the map measured from the origin, not from startPos. y is 3 above
        // the vertex under that spot.
        Vector3 newPos = new Vector3(resolution / 2f, middleSpot.y + 3, resolution / 2f);

        t.position = newPos;
    }

    public void MovePlayerToMapCenter() {
        MoveObjectToMapCenter(playerTransform.transform);
    }

    public int ChunkRes {
        get { return chunkRes; }
    }

    public int TilesPerChunk {
        // There is one less tile per side than vertex values: 64 tiles for 65 values.
        get { return vertValsPerChunk - 1; }
    }
}
