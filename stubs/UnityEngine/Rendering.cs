// Stand-in for Unity: meshes, materials, textures, renderers and cameras. Nothing is rendered;
// the host reads what is shown from these.
using System;
using System.Linq;

namespace UnityEngine {
    public class Mesh : Object {
        internal Vector3[] verticesArray = new Vector3[0];
        internal int[] trianglesArray = new int[0];
        Vector3[] normalsArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Vector3 min, max;

        public Vector3[] vertices {
            get { return (Vector3[])verticesArray.Clone(); }
            set {
                verticesArray = (Vector3[])value.Clone();
                // Setting an empty array throws here, because Min has no elements to compare;
                // Unity accepts an empty vertex array.
                min = new Vector3(verticesArray.Min(v => v.x), verticesArray.Min(v => v.y), verticesArray.Min(v => v.z));
                max = new Vector3(verticesArray.Max(v => v.x), verticesArray.Max(v => v.y), verticesArray.Max(v => v.z));
            }
        }
        public Vector3[] normals { get { return (Vector3[])normalsArray.Clone(); } set { normalsArray = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])trianglesArray.Clone(); } set { trianglesArray = (int[])value.Clone(); } }

        public void RecalculateNormals() {
            Vector3[] n = new Vector3[verticesArray.Length];
            for (int i = 0; i + 2 < trianglesArray.Length; i += 3) {
                int a = trianglesArray[i], b = trianglesArray[i + 1], c = trianglesArray[i + 2];
                Vector3 face = Vector3.Cross(verticesArray[b] - verticesArray[a], verticesArray[c] - verticesArray[a]);
                n[a] = n[a] + face;
                n[b] = n[b] + face;
                n[c] = n[c] + face;
            }
            normalsArray = n.Select(Vector3.Normalize).ToArray();
        }

        internal void Bounds(out Vector3 lo, out Vector3 hi) { lo = min; hi = max; }
    }

    public class Material : Object {
        internal Material(string name) { this.name = name; }
    }

    public class Texture : Object { }

    // A blank placeholder: nothing is rendered, so its pixels are not kept.
    public class Texture2D : Texture {
        public Texture2D(int width, int height) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Renderer : Component {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component {
        public Mesh mesh { get; set; }
    }

    public class Camera : Behaviour {
        /// <summary>
        /// The field of view is fixed at 60 in this stub, unlike Unity's settable fieldOfView.
        /// </summary>
        const float FieldOfView = 60;

        // The active camera tagged MainCamera.
        public static Camera main {
            get {
                return Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public Ray ScreenPointToRay(Vector3 position) {
            float tan = (float)Math.Tan(FieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2 * position.x / Screen.width - 1) * tan * aspect, (2 * position.y / Screen.height - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
