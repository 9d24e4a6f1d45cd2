using UnityEngine;

/// <summary>
/// Vertex step of a chunk's mesh from its distance to the player: finer near the player, -1 out of
/// range.
/// </summary>
public static class LevelOfDetail {
    public static int CalcChunkDetail(Vector3 chunkCenter, Vector3 playerPos) {
        return CalcChunkDetail(Utility.XZDistance(chunkCenter, playerPos));
    }

    /// <summary>
    /// 1 below one chunk width, 2 below two, 4 below three, 8 below four, else -1.
    /// </summary>
    public static int CalcChunkDetail(float distance) {
        int chunkWidths = (int)(distance / TerrainChunk.chunkSize);
        return chunkWidths < 4 ? 1 << chunkWidths : -1;
    }
}
