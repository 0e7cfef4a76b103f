// Plain stand-in for Unity's Mesh, MeshFilter, Renderer, MeshRenderer, Collider and MeshCollider:
// meshes keep real geometry (copies in and out, normals computed); renderers only keep state.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        int[] _triangles = new int[0];

        public Mesh() { name = ""; }

        internal Vector3[] VerticesRef => _vertices;
        internal int[] TrianglesRef => _triangles;

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }
        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                var t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (var i in t)
                    if (i < 0 || i >= _vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                _triangles = (int[])t.Clone();
            }
        }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }

        /// <summary>
        /// Empty here, so bounds are never recomputed; Unity's RecalculateBounds rebuilds the mesh
        /// bounds from its vertices.
        /// </summary>
        public void RecalculateBounds() { }

        // Area-weighted: each triangle adds its unnormalized face normal to its three vertices.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                var face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>
        /// Empty here, so no tangents are ever produced; Unity's RecalculateTangents computes them
        /// from the mesh's normals and UVs.
        /// </summary>
        public void RecalculateTangents() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// This stub has only a setter, which stores the mesh into sharedMesh; Unity also has a
        /// getter, which returns this filter's own instantiated copy of the shared mesh.
        /// </summary>
        public Mesh mesh { set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material _material;
        bool _owned;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public Material sharedMaterial { get => _material; set { _material = value; _owned = false; } }
        // First access gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (_material != null && !_owned) { _material = new Material(_material) { name = _material.name + " (Instance)" }; _owned = true; }
                return _material;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        internal virtual bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit) => false;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        Vector3[] _cachedLocal, _world, _centres;
        float[] _reach;
        Vector3 _cachedPosition, _cachedScale;
        Quaternion _cachedRotation;

        // World-space vertices and each triangle's bounding sphere, rebuilt when the mesh or the transform changes.
        void Prepare(Vector3[] local, int[] tris)
        {
            var tr = transform;
            if (ReferenceEquals(local, _cachedLocal) && _cachedPosition == tr.position && _cachedRotation == tr.rotation && _cachedScale == tr.lossyScale
                && _centres.Length == tris.Length / 3) return;
            _cachedLocal = local; _cachedPosition = tr.position; _cachedRotation = tr.rotation; _cachedScale = tr.lossyScale;
            _world = new Vector3[local.Length];
            for (int i = 0; i < local.Length; i++) _world[i] = tr.TransformPoint(local[i]);
            _centres = new Vector3[tris.Length / 3];
            _reach = new float[tris.Length / 3];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = _world[tris[i]], b = _world[tris[i + 1]], c = _world[tris[i + 2]], centre = (a + b + c) / 3f;
                _centres[i / 3] = centre;
                _reach[i / 3] = Mathf.Sqrt(Mathf.Max((a - centre).sqrMagnitude, Mathf.Max((b - centre).sqrMagnitude, (c - centre).sqrMagnitude)));
            }
        }

        // Sweeps a sphere (radius 0 = plain ray) against every triangle of the current mesh in world space.
        internal override bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit)
        {
            if (sharedMesh == null) return false;
            var tris = sharedMesh.TrianglesRef;
            Prepare(sharedMesh.VerticesRef, tris);
            var world = _world;
            bool found = false;
            float best = maxDistance;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                // Skips triangles whose bounding sphere lies farther than the radius from the ray.
                float reach = _reach[i / 3] + radius;
                var w = _centres[i / 3] - ray.origin;
                float along = Vector3.Dot(w, ray.direction);
                if (along < -reach || along > best + reach || w.sqrMagnitude - along * along > reach * reach) continue;
                if (Physics.SweepTriangle(ray.origin, ray.direction, radius, world[tris[i]], world[tris[i + 1]], world[tris[i + 2]],
                        best, out float t, out Vector3 point, out Vector3 normal))
                {
                    best = t;
                    found = true;
                    hit = new RaycastHit { point = point, normal = normal, distance = t, collider = this };
                }
            }
            return found;
        }
    }
}
