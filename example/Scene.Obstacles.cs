// The scene's obstacles: one SetupableDataPerCohort per cohort name (the cohort manager picks one by
// the name the publisher SDK reports), the arcs cohort with its spinning danger arcs, the dummy cohort.
using System.Collections.Generic;
using UnityEngine;

public partial class Scene
{
    partial void BuildObstacles(Transform managers)
    {
        var cohorts = Find("BelvarenDalmevanCohortManager").GetComponent<BelvarenDalmevanCohortManager>();
        cohorts.SpecialCohortNames = new List<string> { "default", "arcs", "dummy" };
        cohorts.SetupableDataPerCohortList.Clear();
        foreach (var name in cohorts.SpecialCohortNames) cohorts.SetupableDataPerCohortList.Add(new SetupableDataPerCohort { Name = name });

        // The arcs live in the gameplay world, so they hide with it.
        var clay = Find("Clay").transform;
        var arcs = Add<ArcSetupableBehaviour>("ArcObstacles", clay.parent);
        arcs.ArcPrefab = ArcPrefab();
        arcs.CylinderRootTransform = clay;
        arcs.CylinderFullHeight = ClayHeight;
        // Mode 0 is the empty one that OverrideSkipEmptyData skips.
        arcs.ArcModeDataList = new List<ArcModeData>
        {
            new ArcModeData { ArcCount = 0 },
            new ArcModeData { ArcCount = 1, RotationSpeed = 60f },
            new ArcModeData { ArcCount = 2, Synced = true, RotationSpeed = 60f },
            new ArcModeData { ArcCount = 2, Synced = false, RotationSpeed = 90f },
        };
        arcs.CustomArcModesList = new List<int> { 1, 1, 2, 3 };
        cohorts.SetupableDataPerCohortList[1].SetupableBehaviourList.Add(arcs);

        var dummy = Add<DummySetupableBehaviour>("DummyObstacles", managers);
        cohorts.SetupableDataPerCohortList[2].SetupableBehaviourList.Add(dummy);
    }

    /// <summary>A band around the clay, just outside it, on the danger layer; its mesh is generated once spawned.</summary>
    GameObject ArcPrefab()
    {
        var prefab = Go("ArcPrefab", null, false, DangerLayer);
        Renderer(prefab, null, NewMaterial("Arc", Color.red));
        var arc = prefab.AddComponent<GenerateArcModel>();
        arc.MeshFilter = prefab.GetComponent<MeshFilter>();
        arc.MeshCollider = prefab.AddComponent<MeshCollider>();
        arc.YStart = -0.2f;
        arc.YEnd = 0.2f;
        arc.InnerRadius = ClayRadius + 0.05f;
        arc.OuterRadius = ClayRadius + 0.3f;
        prefab.AddComponent<Rigidbody>().useGravity = false;
        prefab.AddComponent<ObjectRotatorPhysics>();
        return Engine.MakePrefab(prefab);
    }
}
