using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertices, triangles and uvs gathered for one chunk before TerrainChunk.RenderMesh hands them to
/// the mesh.
/// </summary>
public class MeshData {
    private readonly List<Vector3> vertices = new List<Vector3>();
    private readonly List<int> triangles = new List<int>();
    private readonly List<Vector2> uv = new List<Vector2>();
    private readonly bool renderMeshCollides;

    /// <summary>
    /// true: the collision mesh is the render mesh; false: no collision data.
    /// </summary>
    public MeshData(bool useRenderMeshForCollision) {
        renderMeshCollides = useRenderMeshForCollision;
    }

    public void AddVertex(Vector3 vertex) {
        vertices.Add(vertex);
    }

    public void AddTriangle(int a, int b, int c) {
        triangles.Add(a);
        triangles.Add(b);
        triangles.Add(c);
    }

    public void AddUv(Vector2 first, Vector2 second) {
        uv.Add(first);
        uv.Add(second);
    }

    public int VertCount {
        get { return vertices.Count; }
    }

    public Vector3[] Vertices {
        get { return vertices.ToArray(); }
    }

    public int[] Triangles {
        get { return triangles.ToArray(); }
    }

    public Vector2[] Uv {
        get { return uv.ToArray(); }
    }

    public Vector3[] ColVertices {
        get { return renderMeshCollides ? Vertices : new Vector3[0]; }
    }

    public int[] ColTriangles {
        get { return renderMeshCollides ? Triangles : new int[0]; }
    }
}
