// Plain stand-in for the Unity engine: only the members that the project calls. Meshes and textures
// keep their data and check it as the engine does; nothing is drawn.
using System;

namespace UnityEngine {
    public class Mesh : Object {
        private Vector3[] meshVertices = new Vector3[0];
        private int[] meshTriangles = new int[0];
        private Vector2[] meshUv = new Vector2[0];

        public Vector3[] vertices {
            get { return meshVertices; }
            set {
                CheckIndices(meshTriangles, value.Length);
                meshVertices = value;
            }
        }

        public int[] triangles {
            get { return meshTriangles; }
            set {
                CheckIndices(value, meshVertices.Length);
                meshTriangles = value;
            }
        }

        public Vector2[] uv {
            get { return meshUv; }
            set {
                if (value.Length != 0 && value.Length != meshVertices.Length) {
                    throw new ArgumentException("Mesh.uv is out of bounds: it needs one uv per vertex");
                }
                meshUv = value;
            }
        }

        private static void CheckIndices(int[] indices, int vertexCount) {
            if (indices.Length % 3 != 0 || Array.Exists(indices, index => index < 0 || index >= vertexCount)) {
                throw new ArgumentException("Mesh.triangles refer to vertices that the mesh does not have");
            }
        }

        public void Clear() {
            meshVertices = new Vector3[0];
            meshTriangles = new int[0];
            meshUv = new Vector2[0];
        }

        /// <summary>
        /// Normals only matter when drawing, and nothing is drawn here.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component {
        private Mesh filterMesh;

        public Mesh mesh {
            get { return filterMesh ??= new Mesh(); }
        }
    }

    public class MeshCollider : Component {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Component {
        public Material material { get; set; }
    }

    public class Material : Object { }

    public class Texture2D : Object {
        private readonly Color[,] pixels;

        public Texture2D(int width, int height) {
            pixels = new Color[width, height];
        }

        public int width {
            get { return pixels.GetLength(0); }
        }

        public int height {
            get { return pixels.GetLength(1); }
        }

        public Color GetPixel(int x, int y) {
            return pixels[x, y];
        }

        public void SetPixel(int x, int y, Color color) {
            pixels[x, y] = color;
        }

        /// <summary>
        /// Uploads the pixels to the graphics card in the engine; here they are already in place.
        /// </summary>
        public void Apply() { }
    }
}
