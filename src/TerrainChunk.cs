/*
 * Owns one terrain chunk's scene object, with its mesh filter, collider and renderer. It also
 * holds the chunk's lod and the lod each edge must match; WorldTerrain updates these before asking
 * for a mesh. RenderMesh replaces the visible mesh and builds a separate collision mesh from the
 * collision data. Setting centerPos shifts the object by the same x/z change.
 */
using UnityEngine;

public class TerrainChunk {
    public const int chunkSize = 256;

    public int lod;

    protected MeshFilter filter;
    protected MeshCollider coll;
    protected GameObject myObject;
    protected Vector3 centerPosition;

    public EdgeLods edgeLods;
    public bool dirty;

    public TerrainChunk(int levelOfDetail, Vector3 chunkPos, Vector3 chunkCenter) {
        myObject = Utility.EmptyObject(chunkPos, "TerrainChunk", Quaternion.Euler(Vector3.zero));
        lod = levelOfDetail;
        centerPosition = chunkCenter;
        edgeLods = new EdgeLods((short)lod);
        // A new chunk starts dirty, with every edge at its own lod, so the first regeneration pass
        // builds it.
        dirty = true;

        filter = myObject.AddComponent<MeshFilter>();
        coll = myObject.AddComponent<MeshCollider>();
        MeshRenderer mr = myObject.AddComponent<MeshRenderer>();
        mr.material = (Material)Resources.Load("Vanilla/Materials/greenAndBrown");
    }

    public void RenderMesh(MeshData meshData) {
        // Create the visible mesh
        filter.mesh.Clear();
        filter.mesh.vertices = meshData.Vertices;
        filter.mesh.triangles = meshData.Triangles;
        filter.mesh.uv = meshData.Uv;
        filter.mesh.RecalculateNormals();

        // Create the collision mesh, freeing the one this chunk made last time
        if (coll.sharedMesh != null) {
            Object.Destroy(coll.sharedMesh);
        }
        coll.sharedMesh = null;
        Mesh mesh = new Mesh();
        mesh.vertices = meshData.ColVertices;
        mesh.triangles = meshData.ColTriangles;
        mesh.RecalculateNormals();
        coll.sharedMesh = mesh;
    }

    public Vector3 transformPos {
        get { return myObject.transform.position; }
    }

    public Vector3 centerPos {
        get { return centerPosition; }
        set {
            // Only x and z carry over to the object: moving the centre from x 128 to 1152 moves
            // the object 1024 along x and leaves its height alone.
            float xChange = value.x - centerPosition.x;
            float zChange = value.z - centerPosition.z;
            centerPosition = value;

            Vector3 transPos = transformPos;

            transPos.x += xChange;
            transPos.z += zChange;

            myObject.transform.position = transPos;
        }
    }

    public Transform transformParent {
        set { myObject.transform.parent = value; }
    }

    public class EdgeLods {
        public short north, east, south, west;

        public EdgeLods(short levelOfDetail) {
            north = levelOfDetail;
            east = levelOfDetail;
            south = levelOfDetail;
            west = levelOfDetail;
        }
    }
}
