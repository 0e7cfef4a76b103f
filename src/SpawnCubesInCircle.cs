/*
 * Previews in the editor how many cubes of a square grid fit inside a circle of Radius on the XZ
 * plane around this object. It can optionally stack slices up to Height, shaping each slice's
 * radius with Curve. The gizmo pass draws the circle outline and the cubes, caps drawing at
 * DrawCountLimit, and writes the counts into the debug fields. The context-menu commands destroy
 * every object in CubeList and empty the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnCubesInCircle : MonoBehaviour {
    public float Radius = 1;
    public float Height = 4f;

    public float CubeMaxRadiusPercentage = .95f;
    public AnimationCurve Curve;

    public int DiameterCubeCount = 15;

    [Header("Gizmo Debug")]
    public int DrawCountLimit = 10000;
    public int GizmoDebug_CubeCountForSlice;
    public bool GizmoDrawCube = false;

    public int GizmoDebug_CubeCountForHeight;
    public bool GizmoDrawCubeFullForHeight = false;
    public bool GizmoDrawCurve = false;

    public List<GameObject> CubeList = new List<GameObject>();

    private void OnDrawGizmosSelected() {
        var center = transform.position;


        //draw max circle to make sure
        int smoothness = 180;
        // There are 180 segments, each from angle i to angle i+1; the last one ends at 2π, which
        // closes the circle.
        for (int i = 0; i < smoothness; i++) {
            float angle = Mathf.PI * 2 * i / smoothness;
            var pos = center + Radius * new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));

            float angle2 = Mathf.PI * 2 * (i + 1) / smoothness;
            var pos2 = center + Radius * new Vector3(Mathf.Cos(angle2), 0, Mathf.Sin(angle2));
            Gizmos.DrawLine(pos, pos2);
        }

        //per slice
        {
            //calculate slice cube pos
            int count = 0;
            float radiusSqr = Radius * Radius;
            // Cubes span CubeMaxRadiusPercentage of the diameter, e.g. Radius 1, 0.95 and 15 cubes
            // give a side of 1.9 / 15 ≈ 0.127.
            float sideLength = CubeMaxRadiusPercentage * 2 * Radius / DiameterCubeCount;
            // This places the first cube centre half a side in from the grid edge, centring the
            // grid on this object, e.g. -0.95 + 0.063 ≈ -0.887 with the numbers above.
            float startingPos = -.5f * DiameterCubeCount * sideLength + .5f * sideLength;
            Vector3 range = sideLength * Vector3.one;
            for (int i = 0; i < DiameterCubeCount; i++) {
                for (int j = 0; j < DiameterCubeCount; j++) {
                    var pos = new Vector3(startingPos + i * sideLength, 0, startingPos + j * sideLength);
                    // Only the cube centre is tested against the full Radius, so corners of edge
                    // cubes can extend past the circle.
                    if (pos.sqrMagnitude <= radiusSqr) {
                        count++;
                        // Counting continues past DrawCountLimit; only the drawing is capped.
                        if (GizmoDrawCube && count <= DrawCountLimit) {
                            Gizmos.DrawWireCube(center + pos, range);
                        }
                    }
                }
            }


            //all slices
            if (GizmoDrawCubeFullForHeight) {
                int totalCount = 0;
                // For example, Height 4 with side 0.127 gives ceil(31.6) = 32 slices.
                int sliceCount = Mathf.CeilToInt(Height / sideLength);
                for (int k = 0; k < sliceCount; k++) {
                    var posY = Vector3.up * sideLength * k;

                    float localRadiusSqr = radiusSqr;
                    if (GizmoDrawCurve) {
                        // Curve is sampled from 0 at the bottom slice to 1 at the top, scales
                        // Radius, and is then squared to match the squared distance test.
                        localRadiusSqr = Radius * Curve.Evaluate(k / (float)(sliceCount - 1));
                        localRadiusSqr *= localRadiusSqr;
                    }

                    for (int i = 0; i < DiameterCubeCount; i++) {
                        for (int j = 0; j < DiameterCubeCount; j++) {
                            var pos = new Vector3(startingPos + i * sideLength, 0, startingPos + j * sideLength);
                            if (pos.sqrMagnitude <= localRadiusSqr) {
                                totalCount++;
                                if (totalCount <= DrawCountLimit) {
                                    Gizmos.DrawCube(center + pos + posY, range);
                                }
                            }
                        }
                    }
                }
            }

            
            // This estimate multiplies the flat slice count by the number of slices and ignores
            // Curve, so it can differ from the cubes drawn when GizmoDrawCurve is on.
            GizmoDebug_CubeCountForHeight = count * Mathf.CeilToInt(Height / sideLength);
            GizmoDebug_CubeCountForSlice = count;
        }


    }

    #region Edit
    [ContextMenu("GenerateCubes")]
    public void GenerateCubes() {
        ClearCubes();
    }
    #region Clear
    [ContextMenu("ClearCubes")]
    public void ClearCubes() {
        for (int i = 0; i < CubeList.Count; i++) {
            CubeDestroy(CubeList[i]);
        }
        CubeList.Clear();
    }

    private void CubeDestroy(GameObject go) {
        // In edit mode, Destroy is not allowed, so DestroyImmediate is used there instead.
        if (!Application.isPlaying) {
            DestroyImmediate(go);
            return;
        }
        Destroy(go);
    }
    #endregion
    #endregion
}
