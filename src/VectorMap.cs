/*
 * Builds a square grid of wrapping tiles that hold a height and two horizontal offsets, each
 * clamped to 0..1, and turns it into per-chunk vertex grids. The constructor allocates and links
 * the tiles, SetTile and GetTileInfo read and write them by index, and GenerateVertsMaps scales
 * the stored fractions into world-space Vector3 vertices for each chunk.
 */
using UnityEngine;

public class VectorMap
{
	protected VectorMapTile[,] tiles;
	protected int resolution;

	public VectorMap(int res)
	{
		this.resolution = res;
		InstantiateMap(resolution);
	}

	protected void InstantiateMap(int resolution)
	{
		// The extra row and column exist only to wrap around, so vertex lookups at the far edge
		// stay in bounds.
		int nOfTilesAndVerts = resolution + 1;

		tiles = new VectorMapTile[nOfTilesAndVerts, nOfTilesAndVerts];
		for(int i=0; i<resolution; ++i)
		{
			for(int j=0; j<resolution; ++j)
			{
				tiles[i,j] = new VectorMapTile();
			}
		}

		// The last column and row point at the same objects as the first ones, so the map tiles
		// seamlessly.
		for(int i=0; i<resolution; ++i)
		{
			tiles[i,resolution] = tiles[i,0];
		}
		for(int i=0; i<resolution; ++i)
		{
			tiles[resolution,i] = tiles[0,i];
		}
		tiles[resolution,resolution] = tiles[0,0];
	}

	public void SetTile(int x, int y, float height, float xOff, float zOff)
	{
		// Because edge entries are shared, writing x=0 also changes x=resolution.
		VectorMapTile tile = tiles[x,y];
		tile.height = height;
		tile.xOff = xOff;
		tile.zOff = zOff;
	}

	public void GetTileInfo(int x, int y, out float height, out float xOff, out float zOff)
	{
		VectorMapTile tile = tiles[x,y];
		height = tile.height;
		xOff = tile.xOff;
		zOff = tile.zOff;
	}

	public int Resolution
	{
		get
		{
			return resolution;
		}
	}

	public class VectorMapTile
	{
		protected float Height;
		protected float X;
		protected float Z;

		public VectorMapTile()
		{
			Height = 0;
			X = 0;
			Z = 0;
		}

		public float height
		{
			get
			{
				return Height;
			}

			set
			{
				// Values are stored as fractions; GenerateVertsMaps multiplies them by heightMax
				// or xzOffsetMax.
				Height = Mathf.Clamp01(value);
			}
		}

		public float xOff
		{
			get
			{
				return X;
			}

			set
			{
				X = Mathf.Clamp01(value);
			}
		}

		public float zOff
		{
			get
			{
				return Z;
			}

			set
			{
				Z = Mathf.Clamp01(value);
			}
		}
	}

	public ChunkMap[,] GenerateVertsMaps(int chunkRes, int vectorMapResRatio, float heightMax, float xzOffsetMax)
	{
		int chunkTileRes = TerrainChunk.chunkSize / vectorMapResRatio; // 256 * 256을 원하는 chunkRes로 나누었을때 / 균등분배 하려면 vectorMapResRatio로 나누어야함
		// One extra vertex per side makes adjacent chunks share their boundary vertices.
		int chunkVertRes = chunkTileRes + 1; // 균등 분배시 chunk가 한칸씩 겹치면서 생성.

		// Subtracting half centres each offset, e.g. xzOffsetMax=2 and xOff=0.75 give 1.5-1=0.5,
		// within -1..1.
		float tileOffset = xzOffsetMax / 2;

		ChunkMap[,] vertMaps = new ChunkMap[chunkRes, chunkRes];
		for(int cx = 0; cx < chunkRes; ++cx)
		{
			for(int cz = 0; cz < chunkRes; ++cz)
			{
				ChunkMap vertMap = new ChunkMap(chunkVertRes);
				vertMaps[cx, cz] = vertMap;

				int baseVectorMapX = cx * chunkTileRes;
				int baseVectorMapZ = cz * chunkTileRes;
				for(int x = 0; x < chunkVertRes; ++x)
				{
					float vx = x * vectorMapResRatio;
					
					for(int z = 0; z < chunkVertRes; ++z)
					{
						// Requires chunkRes*chunkTileRes <= resolution, or this index goes out of
						// range.
						VectorMapTile tile = tiles[baseVectorMapX + x, baseVectorMapZ + z];
						float verX = vx + (tile.xOff * xzOffsetMax) - tileOffset;

						float verY = tile.height * heightMax;
		
						float verZ = z * vectorMapResRatio + (tile.zOff * xzOffsetMax) - tileOffset;

						vertMap.verts[x, z] = new Vector3(verX, verY, verZ);
					}
				}
			}
		}

		return vertMaps;
	}
}
