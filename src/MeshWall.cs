using UnityEngine;

public class MeshWall : MonoBehaviour
{
    public MeshFilter Filter;
    public bool Generate3DWall;
    private Vector3[] verticesNo3D;
    private Vector2[] vertices2DForTriangulation;

    public float XExtent = 10f, YExtentTop = 10f;

    public float WallThickness = .1f;



    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + Vector3.up * .5f * YExtentTop, new Vector3(XExtent * 2f, YExtentTop, (Generate3DWall) ? WallThickness : 0f));
    }

    /// <summary>
    /// Generates a mesh based on the input vertices.
    /// </summary>
    /// <param name="ringVertices0yz">Array of Vector3 vertices representing the ring positions.</param>
    public void CreateMesh(Vector3[] ringVertices0yz)
    {
        var count = ringVertices0yz.Length;

        var ringVertices0yz_mod = new Vector3[count];

        for (int i = 0; i < count; ++i)
        {
            ringVertices0yz_mod[i] = ringVertices0yz[i];
        }

        ringVertices0yz_mod[count - 1] = ringVertices0yz[0];
        ringVertices0yz_mod[count - 2] = ringVertices0yz[1];

        //second last one is index 0 instead of second index built inside
        ringVertices0yz_mod[count - 3] = ringVertices0yz[count - 1];
        ringVertices0yz_mod[0] = ringVertices0yz[count - 2];

        ringVertices0yz_mod[1] = ringVertices0yz[count - 3];

        // Calculate the total number of vertices needed for the mesh
        int totalVertices = count * 2 + 4;

        // Create an array to store the mesh vertices
        if(verticesNo3D == null || verticesNo3D.Length != totalVertices)
        {
            verticesNo3D = new Vector3[totalVertices];
            vertices2DForTriangulation = new Vector2[totalVertices];
        }

        // Generate the mesh vertices for the ring
        for (int i = 0; i < count; i++)
        {
            var newV = ringVertices0yz_mod[i];
            // Each half of the outline is forced at least 0.001 off the centre line, so the two
            // sides never touch and the triangulation keeps a gap.
            newV.x = -newV.z; //north to east relative to camera xD IT WORKS
            if(newV.x < 0.001f)
            {
                newV.x = 0.001f;
            }
            newV.z = 0;
            verticesNo3D[i] = newV; //other way around for inner wall
        }

        // The mirrored side is walked in reverse so both halves form one continuous outline.
        for (int i = 0; i < count; i++)
        {
            var newV = ringVertices0yz_mod[count - 1 - i];
            newV.x = newV.z; //north to east relative to camera xD IT WORKS
            if (newV.x > -0.001f)
            {
                newV.x = -0.001f;
            }
            newV.z = 0;
            verticesNo3D[count + i] = newV; //other way around for inner wall
        }

        // Calculate the start index for the polygon vertices
        int startIndex = count * 2;

        var yValueToUse = ringVertices0yz_mod[0].y;

        // Generate the mesh vertices for the polygon
        verticesNo3D[startIndex] = new Vector3(-XExtent, yValueToUse, 0);
        verticesNo3D[startIndex + 1] = new Vector3(-XExtent, YExtentTop, 0);
        verticesNo3D[startIndex + 2] = new Vector3(XExtent, YExtentTop, 0);
        verticesNo3D[startIndex + 3] = new Vector3(XExtent, yValueToUse, 0);

        //fill from vertices no3d so we can later optimize 2d only triangulation
        for(int i = 0; i < totalVertices; ++i)
        {
            vertices2DForTriangulation[i] = verticesNo3D[i];
        }

        var triangulator = new TriangulatorWiki(vertices2DForTriangulation);
        var tris_original = triangulator.Triangulate();

        // Create the mesh
        Mesh updateMesh = new Mesh();
        updateMesh.name = "RuntimeGeneratedWallFromCurve";

        if(Generate3DWall)
        {
            // Two copies of the layout, one at each face depth. The first pair is used for the
            // caps and the second for the side strips, so faces don't share normals.
            int startVertices = totalVertices * 4;

            Vector3[] frontVertices = new Vector3[startVertices];

            for (int i = 0; i < totalVertices; i++)
            {
                var newV = verticesNo3D[i];
                newV.z = -WallThickness * .5f;
                frontVertices[i] = frontVertices[i + totalVertices * 2] = (newV); //other way around for inner wall
                newV.z = WallThickness * .5f;
                frontVertices[i + totalVertices] = frontVertices[i + totalVertices * 3] = (newV);
            }

            // Triangles
            int count_idx = tris_original.Length;
            int[] tris = new int[count_idx * 2 + 6 * totalVertices];

            for (int i = 0; i < count_idx; i++)
            {
                tris[i] = tris_original[i];
            }

            for (int i = 0; i < count_idx; i += 3)
            {
                // Reversed winding makes the back cap face the other way.
                tris[i + count_idx] = tris_original[i + 2] + totalVertices;
                tris[i + count_idx + 1] = tris_original[i + 1] + totalVertices;
                tris[i + count_idx + 2] = tris_original[i] + totalVertices;
            }

            int j_idx = count_idx * 2;
            int count_startVertices = 2 * totalVertices;
            // Each outline edge becomes two triangles between the front and back copies. The
            // modulo closes the loop back to the first vertex.
            for (int i = 0; i < totalVertices; i++)
            {
                tris[j_idx] = count_startVertices + i;
                tris[j_idx + 2] = count_startVertices + ((i + 1) % totalVertices);
                tris[j_idx + 1] = count_startVertices + i + totalVertices;

                tris[j_idx + 4] = count_startVertices + i + totalVertices;
                tris[j_idx + 3] = count_startVertices + ((i + 1) % totalVertices);
                tris[j_idx + 5] = count_startVertices + ((i + 1) % totalVertices) + totalVertices;

                j_idx += 6;
            }

            updateMesh.vertices = frontVertices;
            updateMesh.triangles = tris;

            Vector2[] uv = new Vector2[startVertices];
            for (int i = 0; i < totalVertices; i++)
            {
                var newV = verticesNo3D[i];
                // UVs map the whole wall rectangle to 0..1 so both faces get the same texture
                // placement.
                newV.x = Mathf.InverseLerp(-XExtent, XExtent, newV.x);
                newV.y = Mathf.InverseLerp(yValueToUse, YExtentTop, newV.y);
                uv[i] = uv[i + totalVertices] = uv[i + totalVertices * 2] = uv[i + totalVertices * 3] = newV;
            }

            updateMesh.uv = uv;
        }
        else
        {
            // Assign the vertices and triangles to the mesh
            updateMesh.vertices = verticesNo3D;
            updateMesh.triangles = tris_original;

            Vector2[] uv = new Vector2[totalVertices];
            for (int i = 0; i < totalVertices; i++)
            {
                var newV = verticesNo3D[i];
                newV.x = Mathf.InverseLerp(-XExtent, XExtent, newV.x);
                newV.y = Mathf.InverseLerp(yValueToUse, YExtentTop, newV.y);
                uv[i] = newV;
            }

            updateMesh.uv = uv;
        }

        updateMesh.RecalculateNormals();

        // Assign the mesh to the MeshFilter component, destroying the one it replaces
        if (Filter.sharedMesh != null)
            Destroy(Filter.sharedMesh);
        Filter.mesh = updateMesh;
    }
}
