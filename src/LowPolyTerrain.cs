/*
 * Turns terrain data into chunk meshes and passes each one to the chunk to render. The height-map
 * version builds a grid of shared vertices, sampled every lod steps, and joins each cell with two
 * triangles. The ChunkMap version builds the chunk as column strips along z. Each quad gets six
 * vertices of its own and a UV pair picked by its tile type. Where a side's edge lod differs from
 * the chunk's lod, border vertices are interpolated onto that coarser edge. chunk.lod and
 * chunk.edgeLods must be set before the call.
 */
using UnityEngine;

public class LowPolyTerrain : WorldTerrain {
    public LowPolyTerrain(VectorMap map, int res, float maxHeight, float maxOffset, Vector3 mapStartPos,
        Transform playerTrans)
        : base(map, res, maxHeight, maxOffset, mapStartPos, playerTrans) { }


    public override void GenChunkMesh(float[,] heightMap, int lod, TerrainChunk chunk, int xStart,
        int zStart) {
        MeshData meshData = new MeshData(true);

        // With chunkSize 256 and vertsMapResRatio 4 this is 64, so each axis runs from the start
        // index to start + 64 inclusive in steps of lod; heightMap must reach those indices.
        int xzLoopMax = TerrainChunk.chunkSize / vertsMapResRatio;

        int xEnd = xStart + xzLoopMax;
        int zEnd = zStart + xzLoopMax;

        // Create the verts
        for (int i = xStart; i <= xEnd; i += lod) {
            // Calculate X pos, relative to the chunk like the ChunkMap overload
            float worldX = (i - xStart) * vertsMapResRatio;

            // Vertices go in column by column, every z for one x in turn, so a vertex's index is
            // column * vertsPerLine + row; the triangle loop below depends on that order.
            for (int j = zStart; j <= zEnd; j += lod) {
                // Calculate y world pos
                float yPos = heightMap[i, j] * height;

                // Calculate Z pos
                float worldZ = (j - zStart) * vertsMapResRatio;

                meshData.AddVertex(new Vector3(worldX, yPos, worldZ));
            }
        }

        //Connect the verts to create the triangles
        int vertsPerLine = xzLoopMax / lod + 1;
        // vertsPerLine matches the loop count above (64 / 2 + 1 = 33 for lod 2). Stopping one row
        // short in each column, and one column short of the end, leaves each bl as the lower-left
        // corner of a full cell.
        int triQuadThreshold = vertsPerLine - 1;
        int endbl = meshData.VertCount - vertsPerLine;

        for (int i = 0; i < endbl; i += vertsPerLine) {
            int xThreshold = i + triQuadThreshold;

            for (int bl = i; bl < xThreshold; bl++) {
                int br = bl + 1;
                int tl = bl + vertsPerLine;
                int tr = br + vertsPerLine;

                // br is the next row in the same column and tl the same row in the next column.
                // With 3 vertices per line, bl 0 uses 0, 1, 3, 4 and gives triangles (0, 4, 3) and
                // (0, 1, 4).
                meshData.AddTriangle(bl, tr, tl);
                meshData.AddTriangle(bl, br, tr);
            }
        }

        chunk.RenderMesh(meshData);
    }

    public override void ApplyHeightMap(float[,] heightMap, Vector3 mapStartPos, Vector3 playerPos) { }

    protected void CalculateVertPoints(int x, int z, VectorMap vectorMap, ref float vertX, out float vertY,
        ref float vertZ) {
        float tileHeight, xOff, zOff;
        vectorMap.GetTileInfo(x, z, out tileHeight, out xOff, out zOff);
        // The tile's offset moves the grid position: an offset of 0 moves it back by half of
        // xzOffset and 1 moves it forward by half. With xzOffset 0.8, an offset of 0.25 adds 0.2 -
        // 0.4 = -0.2.
        vertX += xOff * xzOffset - xzOffsetHalf;
        vertY = tileHeight * height;
        vertZ += zOff * xzOffset - xzOffsetHalf;
    }

    protected byte CalcTileType(ChunkMap chunkMap, int x, int z) {
        return chunkMap.tiles[x, z].tileType;
    }

    protected void GenChunkMeshQuad(MeshData meshData, byte tileType, Vector3 blVert, Vector3 brVert,
        Vector3 trVert, Vector3 tlVert) {
        // No vertex is shared with a neighbouring quad. The order bl, tl, tr, br, bl, tr makes the
        // two triangles below (bl, tl, tr) and (br, bl, tr). Parameters run bl, br, tr, tl, so
        // strip callers pass z1, z2, z4, z3.
        meshData.AddVertex(blVert);
        meshData.AddVertex(tlVert);
        meshData.AddVertex(trVert);
        meshData.AddVertex(brVert);
        meshData.AddVertex(blVert);
        meshData.AddVertex(trVert);

        int vertCount = meshData.VertCount;
        meshData.AddTriangle(vertCount - 6, vertCount - 5, vertCount - 4);
        meshData.AddTriangle(vertCount - 3, vertCount - 2, vertCount - 1);

        Vector2 uv1, uv2;
        // Every branch passes one fixed pair to AddUv three times, so each quad gets the same
        // number of UV calls whatever its type.
        switch (tileType) {
            case WorldMapTile.TileType.Water:
                uv1 = new Vector2(0.05f, 0);
                uv2 = new Vector2(0.0333333351f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Forest:
                uv1 = new Vector2(0.133333340f, 0);
                uv2 = new Vector2(0.116666675f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.HauntedForest:
                uv1 = new Vector2(0.216666672f, 0);
                uv2 = new Vector2(0.2f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Jungle:
                uv1 = new Vector2(0.3f, 0);
                uv2 = new Vector2(0.283333331f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Highlands:
                uv1 = new Vector2(0.383333355f, 0);
                uv2 = new Vector2(0.366666645f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Tundra:
                uv1 = new Vector2(0.466666669f, 0);
                uv2 = new Vector2(0.45f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Desert:
                uv1 = new Vector2(0.55f, 0);
                uv2 = new Vector2(0.533333302f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Grasslands:
                uv1 = new Vector2(0.633333325f, 0);
                uv2 = new Vector2(0.616666675f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.CrystalForest:
                uv1 = new Vector2(0.716666663f, 0);
                uv2 = new Vector2(0.7f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Volcano:
                uv1 = new Vector2(0.8f, 0);
                uv2 = new Vector2(0.783333361f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Barelands:
                uv1 = new Vector2(0.883333325f, 0);
                uv2 = new Vector2(0.866666734f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            case WorldMapTile.TileType.Mountain:
                uv1 = new Vector2(0.966666639f, 0);
                uv2 = new Vector2(0.95f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
            // Any other tile type takes the colour of Barelands.
            default:
                uv1 = new Vector2(0.883333325f, 0);
                uv2 = new Vector2(0.866666734f, 1);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                meshData.AddUv(uv1, uv2);
                break;
        }
    }

    /// <summary>
    /// Builds the west strip (x == 0) or the east strip (x == xzLoopMax) when that side's edge lod
    /// differs from the chunk's lod. The outer column is interpolated along segments of the edge's
    /// length, while the inner column uses real vertices.
    /// </summary>
    protected void GenChunkMeshZStripEdge(TerrainChunk chunk, ChunkMap chunkMap, int x, int xzLoopMax,
        MeshData meshData) {
        int lod = chunk.lod;
        float floatLod = chunk.lod;
        int xlod = x + lod;
        Vector3 z1, z2, z3, z4;

        if (x == 0) {
            z1 = chunkMap.verts[x, 0];
            // On a coarser south edge, z2 lies on the first south segment: lod 1 with south 4
            // reads verts[4, 0] and lerps from z1 by 1/4.
            z2 = chunk.lod == chunk.edgeLods.south
                ? chunkMap.verts[xlod, 0]
                : Vector3.Lerp(z1,
                    chunkMap.verts[(xlod / chunk.edgeLods.south + 1) * chunk.edgeLods.south, 0],
                    xlod / (float)chunk.edgeLods.south);

            // oldZ1 and oldZ3 are the ends of the current west segment; with lod 1 and west 4, the
            // first z3 sits a quarter of the way to verts[0, 4].
            Vector3 oldZ1 = z1;
            Vector3 oldZ3 = chunkMap.verts[x, chunk.edgeLods.west];

            z3 = Vector3.Lerp(oldZ1, oldZ3, floatLod / chunk.edgeLods.west);
            z4 = chunkMap.verts[xlod, lod];

            GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, 0), z1, z2, z4, z3);

            int westEdge = chunk.edgeLods.west;

            for (int z = lod + lod; z <= xzLoopMax; z += lod) {
                z1 = z3;
                z2 = z4;

                // At a segment end the real vertex is used and the segment moves up by westEdge.
                // With west 4, rows 2 and 3 lerp by 0.5 and 0.75, and row 4 takes verts[0, 4]
                // itself.
                if (z % westEdge == 0) {
                    z3 = oldZ3;
                    oldZ1 = oldZ3;
                    oldZ3 = chunkMap.verts[x, z + westEdge];
                } else {
                    z3 = Vector3.Lerp(oldZ1, oldZ3, (float)(z % westEdge) / westEdge);
                }

                z4 = chunkMap.verts[xlod, z];

                GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, z - lod), z1, z2, z4, z3);
            }

            // The top-left corner is a real vertex, and z4 lies on the north segment holding xlod:
            // lod 1 with north 4 gives remainder 1, so z4 lerps toward verts[4, top] by 1/4.
            int remainder = xlod % chunk.edgeLods.north;

            z1 = z3;
            z2 = z4;
            z3 = chunkMap.verts[x, xzLoopMax + lod];
            z4 = lod == chunk.edgeLods.north
                ? chunkMap.verts[xlod, xzLoopMax + lod]
                : Vector3.Lerp(z3,
                    chunkMap.verts[xlod - remainder + chunk.edgeLods.north, xzLoopMax + lod],
                    (float)remainder / chunk.edgeLods.north);

            GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, xzLoopMax), z1, z2, z4, z3);
        } else if (x == xzLoopMax) {
            // The east branch mirrors the west one, with z2 and z4 as the outer column. With 65
            // values per side, lod 1 and south 4, x = 63 lerps from verts[60, 0] toward the corner
            // verts[64, 0] by 3/4.
            z2 = chunkMap.verts[xlod, 0];
            z1 = chunk.lod == chunk.edgeLods.south
                ? chunkMap.verts[x, 0]
                : Vector3.Lerp(chunkMap.verts[x / chunk.edgeLods.south * chunk.edgeLods.south, 0], z2,
                    (float)(x % chunk.edgeLods.south) / chunk.edgeLods.south);

            Vector3 oldZ2 = z2;
            Vector3 oldZ4 = chunkMap.verts[xlod, chunk.edgeLods.east];

            z4 = Vector3.Lerp(oldZ2, oldZ4, floatLod / chunk.edgeLods.east);
            z3 = chunkMap.verts[x, lod];

            GenChunkMeshQuad(meshData, CalcTileType(chunkMap, xzLoopMax, 0), z1, z2, z4, z3);

            int eastEdge = chunk.edgeLods.east;

            for (int z = lod + lod; z <= xzLoopMax; z += lod) {
                z1 = z3;
                z2 = z4;

                if (z % eastEdge == 0) {
                    z4 = oldZ4;
                    oldZ2 = oldZ4;
                    oldZ4 = chunkMap.verts[xlod, z + eastEdge];
                } else {
                    z4 = Vector3.Lerp(oldZ2, oldZ4, (float)(z % eastEdge) / eastEdge);
                }

                z3 = chunkMap.verts[x, z];

                GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, z - lod), z1, z2, z4, z3);
            }

            z1 = z3;
            z2 = z4;
            z4 = chunkMap.verts[xlod, xzLoopMax + lod];
            z3 = lod == chunk.edgeLods.north
                ? chunkMap.verts[x, xzLoopMax + lod]
                : Vector3.Lerp(chunkMap.verts[x / chunk.edgeLods.north * chunk.edgeLods.north, xzLoopMax + lod], z4,
                    (float)(x % chunk.edgeLods.north) / chunk.edgeLods.north);

            GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, xzLoopMax), z1, z2, z4, z3);
        } else {
            Debug.Log(
                "Warning: function was called when (x != 0 && x != xzLoopMax). That's bad! I'm not gonna do anything now...");
        }
    }

    /// <summary>
    /// Builds one strip of quads from x to x + lod, running from row 0 to row xzLoopMax + lod. Only
    /// the bottom and top rows are fitted to a coarser south or north edge.
    /// </summary>
    protected void GenChunkMeshZStrip(TerrainChunk chunk, ChunkMap chunkMap, int x, int xzLoopMax,
        MeshData meshData) {
        int lod = chunk.lod;
        int xlod = x + lod;
        Vector3 z1, z2, z3, z4;
        int xEdgeLodMod;

        if (chunk.lod != chunk.edgeLods.south) {
            // x is rounded down to the start of its south segment: lod 1, south 4 and x = 5 give
            // 4, so z1 lerps from verts[4, 0] to verts[8, 0] by 1/4 and z2 by 2/4.
            xEdgeLodMod = x / chunk.edgeLods.south * chunk.edgeLods.south;

            Vector3 xEdgeLodMin = chunkMap.verts[xEdgeLodMod, 0];
            Vector3 xEdgeLodMax = chunkMap.verts[xEdgeLodMod + chunk.edgeLods.south, 0];

            z1 = Vector3.Lerp(xEdgeLodMin, xEdgeLodMax, (float)(x % chunk.edgeLods.south) / chunk.edgeLods.south);

            if (xlod % chunk.edgeLods.south != 0) {
                z2 = Vector3.Lerp(xEdgeLodMin, xEdgeLodMax, (float)(xlod % chunk.edgeLods.south) / chunk.edgeLods.south);
            } else {
                // When xlod lands on the segment end, the remainder is 0 and a lerp would return
                // the segment start, so the end vertex is taken instead: x = 7 with south 4 ends
                // at verts[8, 0].
                z2 = xEdgeLodMax;
            }
        } else {
            z1 = chunkMap.verts[x, 0];
            z2 = chunkMap.verts[xlod, 0];
        }

        z3 = chunkMap.verts[x, lod];
        z4 = chunkMap.verts[xlod, lod];

        GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, 0), z1, z2, z4, z3);

        // Each step joins row z - lod to row z and reads the tile type at the lower row.
        for (int z = lod + lod; z <= xzLoopMax; z += lod) {
            z1 = z3;
            z2 = z4;
            z4 = chunkMap.verts[xlod, z];
            z3 = chunkMap.verts[x, z];

            GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, z - lod), z1, z2, z4, z3);
        }

        z1 = z3;
        z2 = z4;
        int zcorner = xzLoopMax + lod;

        if (chunk.lod != chunk.edgeLods.north) {
            xEdgeLodMod = x / chunk.edgeLods.north * chunk.edgeLods.north;

            Vector3 xEdgeLodMin = chunkMap.verts[xEdgeLodMod, zcorner];
            Vector3 xEdgeLodMax = chunkMap.verts[xEdgeLodMod + chunk.edgeLods.north, zcorner];

            z3 = Vector3.Lerp(xEdgeLodMin, xEdgeLodMax, (float)(x % chunk.edgeLods.north) / chunk.edgeLods.north);

            if (xlod % chunk.edgeLods.north != 0) {
                z4 = Vector3.Lerp(xEdgeLodMin, xEdgeLodMax, (float)(xlod % chunk.edgeLods.north) / chunk.edgeLods.north);
            } else {
                z4 = xEdgeLodMax;
            }
        } else {
            z3 = chunkMap.verts[x, zcorner];
            z4 = chunkMap.verts[xlod, zcorner];
        }

        GenChunkMeshQuad(meshData, CalcTileType(chunkMap, x, xzLoopMax), z1, z2, z4, z3);
    }

    public override void GenChunkMesh(TerrainChunk chunk, ChunkMap chunkMap) {
        MeshData meshData = new MeshData(true);
        int lod = chunk.lod;

        // xzLoopMax is the last strip start, so the final strip ends on the last vertex: 65 values
        // with lod 2 gives 62, strips start at 0, 2, ..., 62, and the last one reaches index 64.
        int xzLoopMax = vertValsPerChunk - lod - 1;

        if (lod != chunk.edgeLods.west) {
            GenChunkMeshZStripEdge(chunk, chunkMap, 0, xzLoopMax, meshData);
        } else {
            GenChunkMeshZStrip(chunk, chunkMap, 0, xzLoopMax, meshData);
        }

        for (int x = lod; x < xzLoopMax; x += lod) {
            GenChunkMeshZStrip(chunk, chunkMap, x, xzLoopMax, meshData);
        }

        if (lod != chunk.edgeLods.east) {
            GenChunkMeshZStripEdge(chunk, chunkMap, xzLoopMax, xzLoopMax, meshData);
        } else {
            GenChunkMeshZStrip(chunk, chunkMap, xzLoopMax, xzLoopMax, meshData);
        }

        chunk.RenderMesh(meshData);
    }
}
