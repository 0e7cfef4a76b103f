using System;
using UnityEngine;

/// <summary>
/// A level's target pottery shape: a radius curve over the clay's height, turned into one target
/// ring vertex per ring of the clay mesh, in the (0, y, z) form the mesh scripts compare against.
/// </summary>
[Serializable]
public class PotteryModelData
{
    public Vector3[] RingVertices;

    public CurveGenerationParameters CurveGenerationParameters = new CurveGenerationParameters();
    public AnimationCurve Curve = new AnimationCurve();

    /// <summary>
    /// Generates a new Curve when asked to, then rebuilds RingVertices from it, so the same Curve
    /// always gives the same rings.
    /// </summary>
    public void Initialize(bool generate, int levelIndex, bool isTutorial)
    {
        if (generate)
        {
            Curve = CurveGenerationParameters.GenerateCurve();
        }

        // The clay's undeformed rings, in the mesh's ring order. The curve scales each ring's
        // radius by its value at the ring's relative height, so every target is inside the clay.
        Vector3[] clayRings = GameplayManager.Instance.ModifyingMeshController.MeshDeform.GetRingVertices();
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        for (int i = 0; i < clayRings.Length; i++)
        {
            minY = Mathf.Min(minY, clayRings[i].y);
            maxY = Mathf.Max(maxY, clayRings[i].y);
        }

        RingVertices = new Vector3[clayRings.Length];
        for (int i = 0; i < clayRings.Length; i++)
        {
            Vector3 ring = clayRings[i];
            float radius = new Vector2(ring.x, ring.z).magnitude;
            float t = Mathf.InverseLerp(minY, maxY, ring.y);
            RingVertices[i] = new Vector3(0, ring.y, -radius * Curve.Evaluate(t));
        }
    }

    public Vector3[] GetRingVertices()
    {
        return RingVertices;
    }

    /// <summary>
    /// Measured as MeshController.GetSurfaceAreaSize measures the clay.
    /// </summary>
    public float GetSurfaceAreaSize()
    {
        return MeshUtilities.GetTotalDistance(RingVertices);
    }
}
