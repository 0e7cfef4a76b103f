/*
 * Static helpers with no shared state: build a mesh in a fixed-z plane from 2D points and triangle
 * indices, compute a closed polygon's area from x and y, and take the root of summed squared
 * lengths.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshUtilities
{
    public static Mesh GenerateMeshFromTriangles(List<Vector2> positions, int[] triangleIndices, float zPos = 0)
    {
        var currentMesh = new Mesh();
        currentMesh.name = "MeshFromTriangles";

        var curveVertices = new Vector3[positions.Count];

        for (int i = 0; i < positions.Count; ++i)
        {
            curveVertices[i] = new Vector3(positions[i].x, positions[i].y, zPos);
        }

        currentMesh.vertices = curveVertices;
        // Vertices go in first, since Unity rejects triangle indices beyond the current vertex
        // count.
        currentMesh.triangles = triangleIndices;
        currentMesh.RecalculateBounds();
        currentMesh.RecalculateNormals();
        currentMesh.RecalculateTangents();

        return currentMesh;
    }

    public static float GetSurfaceSizeOfPolygonOnZ(Vector3[] ringVertices)
    {
        float area = 0f;

        for (int i = 0; i < ringVertices.Length; i++)
        {
            if (i != ringVertices.Length - 1)
            {
                var p1 = ringVertices[i].x * ringVertices[i + 1].y;
                var p2 = ringVertices[i + 1].x * ringVertices[i].y;
                area += (p1 - p2);
            }
            else
            {
                // Last point pairs with the first, closing the polygon.
                var p1 = ringVertices[i].x * ringVertices[0].y;
                var p2 = ringVertices[0].x * ringVertices[i].y;
                area += (p1 - p2);
            }
        }

        // Shoelace sum halved; Abs makes either winding order positive, so the unit square gives
        // 1.
        area *= .5f;
        return Mathf.Abs(area);
    }

    public static float GetTotalDistance(Vector3[] ringVertices)
    {
        float total = 0;

        var vCount = ringVertices.Length;

        for(int i = 0; i < vCount; ++i)
        {
            // Only indices 3 onward count, minus the third- and second-last.
            if(i >= 3 && i != vCount-3 && i != vCount-2)
            {
                total += ringVertices[i].sqrMagnitude;
            }
        }

        return Mathf.Sqrt(total);
    }
}
