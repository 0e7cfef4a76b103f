/*
 * Models a thick arc: a slice of a ring between an inner and an outer radius, swept over an angle
 * range in the XZ plane and extended over a height range on Y. Angles are in degrees, measured
 * from +X towards +Z. The static Draw methods outline the shape with Gizmos lines. GetArcVertices
 * samples points along one ring, and GetArc3DVertices stacks eight such blocks, which Generate
 * joins into triangles for a mesh. That mesh goes to the MeshFilter and, through
 * CopyMeshToCollider, to the MeshCollider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class GenerateArcModel : MonoBehaviour
{
    /// <summary>
    /// Draws the four rings (inner and outer, at bottom and top), then the vertical and radial
    /// edges at each end. Gizmos lines appear only when this is called from a gizmo callback such
    /// as OnDrawGizmos.
    /// </summary>
    public static void DrawArc3D(float yStart, float yEnd, float startAngle, float endAngle, Vector3 pos, float innerRadius, float outerRadius, float angleDegreesPerPoint)
    {
        DrawArc(startAngle, endAngle, pos + (yStart * Vector3.up), innerRadius, angleDegreesPerPoint);
        DrawArc(startAngle, endAngle, pos + (yStart * Vector3.up), outerRadius, angleDegreesPerPoint);
        DrawArc(startAngle, endAngle, pos + (yEnd * Vector3.up), innerRadius, angleDegreesPerPoint);
        DrawArc(startAngle, endAngle, pos + (yEnd * Vector3.up), outerRadius, angleDegreesPerPoint);

        Vector3 DirectionStart = new Vector3(Mathf.Cos(startAngle * Mathf.Deg2Rad), 0f, Mathf.Sin(startAngle * Mathf.Deg2Rad));
        Vector3 DirectionEnd = new Vector3(Mathf.Cos(endAngle * Mathf.Deg2Rad), 0f, Mathf.Sin(endAngle * Mathf.Deg2Rad));

        //Height left
        Gizmos.DrawLine(pos + (yStart * Vector3.up) + innerRadius * DirectionStart, pos + (yEnd * Vector3.up) + innerRadius * DirectionStart);
        Gizmos.DrawLine(pos + (yStart * Vector3.up) + outerRadius * DirectionStart, pos + (yEnd * Vector3.up) + outerRadius * DirectionStart);

        Gizmos.DrawLine(pos + (yStart * Vector3.up) + innerRadius * DirectionStart, pos + (yStart * Vector3.up) + outerRadius * DirectionStart);
        Gizmos.DrawLine(pos + (yEnd * Vector3.up) + innerRadius * DirectionStart, pos + (yEnd * Vector3.up) + outerRadius * DirectionStart);

        //Height right
        Gizmos.DrawLine(pos + (yStart * Vector3.up) + innerRadius * DirectionEnd, pos + (yEnd * Vector3.up) + innerRadius * DirectionEnd);
        Gizmos.DrawLine(pos + (yStart * Vector3.up) + outerRadius * DirectionEnd, pos + (yEnd * Vector3.up) + outerRadius * DirectionEnd);

        Gizmos.DrawLine(pos + (yStart * Vector3.up) + innerRadius * DirectionEnd, pos + (yStart * Vector3.up) + outerRadius * DirectionEnd);
        Gizmos.DrawLine(pos + (yEnd * Vector3.up) + innerRadius * DirectionEnd, pos + (yEnd * Vector3.up) + outerRadius * DirectionEnd);
    }

    /// <summary>
    /// Splits the span into ceil(span / degPerPoint) equal segments. For 0 to 62 at 4 degrees that
    /// is 16 segments of 3.875 degrees. A zero span draws nothing.
    /// </summary>
    public static void DrawArc(float startAngle, float endAngle, Vector3 center, float radius, float degPerPoint)
    {
        float diffAngle = Mathf.Abs(endAngle - startAngle);
        int numSegments = Mathf.CeilToInt(diffAngle / degPerPoint);
        float currentAngle = startAngle;

        Vector3 LastPoint = center + radius * new Vector3(Mathf.Cos(currentAngle * Mathf.Deg2Rad), 0, Mathf.Sin(currentAngle * Mathf.Deg2Rad));
        for (int Idx = 0; Idx < numSegments; Idx++)
        {
            // Angles advance from startAngle towards endAngle, so an endAngle below startAngle
            // sweeps downwards.
            currentAngle = startAngle + (endAngle - startAngle) * (Idx + 1) / numSegments;
            Vector3 CurrentPoint = center + radius * new Vector3(Mathf.Cos(currentAngle * Mathf.Deg2Rad), 0, Mathf.Sin(currentAngle * Mathf.Deg2Rad));
            Gizmos.DrawLine(LastPoint, CurrentPoint);
            LastPoint = CurrentPoint;
        }
    }
    /// <summary>
    /// Returns numSegments + 1 points, the first at startAngle. For 0 to 60 at 4 degrees that is 16
    /// points at 0, 4, …, 60. The points step upwards from startAngle by the absolute span.
    /// </summary>
    public static List<Vector3> GetArcVertices(float startAngle, float endAngle, Vector3 center, float radius, float degPerPoint)
    {
        float diffAngle = Mathf.Abs(endAngle - startAngle);
        int numSegments = Mathf.CeilToInt(diffAngle / degPerPoint);

        List<Vector3> ArcVertices = new List<Vector3>(numSegments);
        for (int Idx = 0; Idx <= numSegments; Idx++)
        {
            // With a zero span numSegments is 0, so the single point stays at startAngle.
            float currentAngle = numSegments == 0 ? startAngle : startAngle + diffAngle * Idx / numSegments;
            Vector3 CurrentPoint = center + radius * new Vector3(Mathf.Cos(currentAngle * Mathf.Deg2Rad), 0, Mathf.Sin(currentAngle * Mathf.Deg2Rad));
            ArcVertices.Add(CurrentPoint);
        }

        return ArcVertices;
    }

    /// <summary>
    /// Output layout, each block pointCount long: 0–1 inner bottom, 2–3 outer bottom, 4–5 inner
    /// top, 6–7 outer top. Every ring is added twice so that faces meeting at a corner need not
    /// share vertices. RecalculateNormals then keeps the edges hard instead of averaging across
    /// them.
    /// </summary>
    public static List<Vector3> GetArc3DVertices(float yStart, float yEnd, float startAngle, float endAngle, Vector3 pos, float innerRadius, float outerRadius, float angleDegreesPerPoint)
    {
        List<Vector3> ArcVertices = new List<Vector3>();
        List<Vector3> VerticesTemp = GetArcVertices(startAngle, endAngle, pos + (yStart * Vector3.up), innerRadius, angleDegreesPerPoint);

        ArcVertices.AddRange(VerticesTemp);
        ArcVertices.AddRange(VerticesTemp);

        VerticesTemp = GetArcVertices(startAngle, endAngle, pos + (yStart * Vector3.up), outerRadius, angleDegreesPerPoint);

        ArcVertices.AddRange(VerticesTemp);
        ArcVertices.AddRange(VerticesTemp);

        VerticesTemp = GetArcVertices(startAngle, endAngle, pos + (yEnd * Vector3.up), innerRadius, angleDegreesPerPoint);

        ArcVertices.AddRange(VerticesTemp);
        ArcVertices.AddRange(VerticesTemp);

        VerticesTemp = GetArcVertices(startAngle, endAngle, pos + (yEnd * Vector3.up), outerRadius, angleDegreesPerPoint);

        ArcVertices.AddRange(VerticesTemp);
        ArcVertices.AddRange(VerticesTemp);

        return ArcVertices;
    }
    #region Properties
    /// <summary>
    /// With these defaults each ring has 16 points, giving 128 vertices and 15 quads on each long
    /// face.
    /// </summary>
    public float YStart = -0.5f;
    public float YEnd = 0.5f;
    public float StartAngle = 0f;
    public float EndAngle = 60f;
    public float InnerRadius = 1.0f;
    public float OuterRadius = 1.5f;
    public float AngleDegreesPerPoint = 4f;

    [Header("Components")]
    public MeshFilter MeshFilter;
    public MeshCollider MeshCollider;
    #endregion

    #region Mtehods

    /// <summary>
    /// Unity calls Reset when the component is added or reset, and only the filter is filled in
    /// here. MeshCollider has to be assigned by hand.
    /// </summary>
    void Reset()
    {
        MeshFilter = GetComponent<MeshFilter>();
    }

    /// <summary>
    /// Re-applies an existing mesh to the collider whenever the object is enabled, without
    /// regenerating it.
    /// </summary>
    void OnEnable()
    {
        CopyMeshToCollider();
    }

    /// <summary>
    /// Builds the arc's mesh from GetArc3DVertices: quads for the inner, outer, bottom and top
    /// faces between neighbouring points, each face on its own copy of the rings, plus the two end
    /// faces. The mesh goes to the filter and then to the collider.
    /// </summary>
    public void Generate()
    {
        List<Vector3> vertices = GetArc3DVertices(YStart, YEnd, StartAngle, EndAngle, Vector3.zero, InnerRadius, OuterRadius, AngleDegreesPerPoint);
        // Eight blocks of equal length: inner bottom, outer bottom, inner top, outer top, each twice.
        int pointCount = vertices.Count / 8;
        List<int> triangles = new List<int>();

        // Each quad lists its corners clockwise as seen from outside the arc, so the normals face
        // out (towards the axis for the inner face).
        for (int i = 0; i < pointCount - 1; i++)
        {
            // Inner face from blocks 4 and 0, outer from 2 and 6, bottom from 1 and 3, top from 7
            // and 5. Each long face uses its own copy of the rings.
            AddQuad(triangles, pointCount, 4, 0, i);
            AddQuad(triangles, pointCount, 2, 6, i);
            AddQuad(triangles, pointCount, 1, 3, i);
            AddQuad(triangles, pointCount, 7, 5, i);
        }

        // A single point per ring, as with a zero span, has no segment, so no end caps are built
        // either.
        if (pointCount > 1)
        {
            int last = pointCount - 1;
            // The start cap uses point 0 of inner bottom, inner top, outer top and outer bottom.
            // The end cap lists the last points in the opposite order so it faces the other way.
            AddTriangles(triangles, 1 * pointCount, 5 * pointCount, 7 * pointCount, 3 * pointCount);
            AddTriangles(triangles, 1 * pointCount + last, 3 * pointCount + last, 7 * pointCount + last, 5 * pointCount + last);
        }

        // A new Mesh on every call. The default 16-bit index format holds up to 65535 vertices,
        // which is 8191 points per ring.
        Mesh mesh = new Mesh();
        mesh.name = "GeneratedArc";
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        // Normals are computed after the triangles are set, since they come from the triangle
        // winding.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        MeshFilter.sharedMesh = mesh;
        CopyMeshToCollider();
    }

    /// <summary>
    /// The quad between point i and i + 1 of two blocks, e.g. the inner face joins the inner bottom
    /// and inner top rings.
    /// </summary>
    static void AddQuad(List<int> triangles, int pointCount, int blockA, int blockB, int i)
    {
        int a = blockA * pointCount + i;
        int b = blockB * pointCount + i;
        AddTriangles(triangles, a, b, b + 1, a + 1);
    }

    /// <summary>
    /// Two triangles, (a, b, c) and (a, c, d), sharing the diagonal a–c. The corners must go around
    /// the quad in one direction so both triangles face the same way.
    /// </summary>
    static void AddTriangles(List<int> triangles, int a, int b, int c, int d)
    {
        triangles.Add(a);
        triangles.Add(b);
        triangles.Add(c);
        triangles.Add(a);
        triangles.Add(c);
        triangles.Add(d);
    }

    public void CopyMeshToCollider()
    {
        // Needs a filter with a mesh and an assigned collider. If any of these is missing, the
        // collider is left as it is.
        if (MeshFilter != null && MeshFilter.sharedMesh != null && MeshCollider != null)
        {
            MeshCollider.sharedMesh = MeshFilter.sharedMesh;
        }
    }
    #endregion

}
