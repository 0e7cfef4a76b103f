// Plain stand-in for Unity's Mesh, MeshFilter, Renderer, MeshRenderer, Collider and MeshCollider:
// meshes keep real geometry (copies in and out, normals and bounds computed); renderers only keep state.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        int[] _triangles = new int[0];
        Bounds _bounds;

        public Mesh() { name = ""; }

        internal Vector3[] VerticesRef => _vertices;
        internal int[] TrianglesRef => _triangles;

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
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
        public int vertexCount => _vertices.Length;
        public Bounds bounds { get => _bounds; set => _bounds = value; }

        public void Clear()
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _triangles = new int[0];
            _bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { _bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            _bounds = new Bounds((min + max) * 0.5f, max - min);
        }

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

        public void RecalculateTangents() { }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                _vertices = (Vector3[])_vertices.Clone(), _normals = (Vector3[])_normals.Clone(),
                _uv = (Vector2[])_uv.Clone(), _triangles = (int[])_triangles.Clone(), _bounds = _bounds,
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        bool _owned;

        public Mesh sharedMesh { get => _mesh; set { _mesh = value; _owned = false; } }
        // First access gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (_mesh == null) { _mesh = new Mesh(); _owned = true; }
                else if (!_owned) { _mesh = _mesh.Copy(); _owned = true; }
                return _mesh;
            }
            set { _mesh = value; _owned = true; }
        }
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
            set { _material = value; _owned = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        internal virtual bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit) => false;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // Sweeps a sphere (radius 0 = plain ray) against every triangle of the current mesh in world space.
        internal override bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit)
        {
            if (sharedMesh == null) return false;
            var local = sharedMesh.VerticesRef;
            var tris = sharedMesh.TrianglesRef;
            var tr = transform;
            var world = new Vector3[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = tr.TransformPoint(local[i]);
            bool found = false;
            float best = maxDistance;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                if (Physics.SweepTriangle(ray.origin, ray.direction, radius, world[tris[i]], world[tris[i + 1]], world[tris[i + 2]],
                        best, out float t, out Vector3 point, out Vector3 normal))
                {
                    best = t;
                    found = true;
                    hit = new RaycastHit { point = point, normal = normal, distance = t, collider = this, triangleIndex = i / 3 };
                }
            }
            return found;
        }
    }
}
