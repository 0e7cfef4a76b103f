/*
 * Spawns rotating arcs on the cylinder for a level. It seeds Unity's random generator with the
 * level index, so a level always gets the same layout, and restores the previous random state
 * afterwards. The chosen ArcModeDataList entry sets arc count, rotation speed and sync. Each arc
 * gets a normalized height, which is mapped onto the scaled cylinder; it is turned toward the
 * tapped side, and its mesh is built one frame later. Clear destroys every spawned arc.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class ArcSetupableBehaviour : GameplaySetupableBehaviour
{
    [Header("Edit-time")]
    public GameObject ArcPrefab;

    public bool OverrideSkipEmptyData;
    public Transform CylinderRootTransform;

    public float CylinderFullHeight = 4f;

    public List<float> AllowedAnglesList = new List<float> { 30, 45, 60, 75, 90 };

    public Vector2 ArcYRange = new Vector2(0.15f, 0.85f);
    public float ArcYSpacing = 0.15f;

    [Header("Custom Modes")]
    public List<int> CustomArcModesList = new List<int> { 0, 0, 0, 0, 0, 1, 2 };

    [Header("Modes")]
    public List<ArcModeData> ArcModeDataList = new List<ArcModeData>();

    [Header("Runtime")]
    public List<GameObject> ArcInstanceList = new List<GameObject>();

    public override void SetupForLevelIndex(int levelIndex)
    {
        var oldState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(levelIndex);

        int rolledMode = ArcModeDataList.Count;

        // Skips index 0: with four modes the roll is Range(0, 3) plus 1, giving 1 to 3 instead of
        // 0 to 3.
        if (OverrideSkipEmptyData)
            rolledMode--;

        rolledMode = UnityEngine.Random.Range(0, rolledMode);

        if (OverrideSkipEmptyData)
            rolledMode++;

        // The roll is drawn even when it is overridden, so later random draws stay in the same
        // order.
        if (levelIndex < CustomArcModesList.Count)
        {
            rolledMode = CustomArcModesList[levelIndex];
        }


        var currentMode = ArcModeDataList[rolledMode];

        List<float> yPositions = new List<float>();

        // One angle span is drawn per level and shared by all of that level's arcs.
        float selectedAngleSpan = AllowedAnglesList[UnityEngine.Random.Range(0, AllowedAnglesList.Count)];

        for (int i = 0; i < currentMode.ArcCount; i++)
        {
            Vector3 position = new Vector3(0, 0, 0);

            if (currentMode.ArcCount == 1)
            {
                position.y = UnityEngine.Random.Range(ArcYRange.x, ArcYRange.y);
            }
            else if (currentMode.ArcCount == 2)
            {
                if (i == 0)
                {
                    position.y = UnityEngine.Random.Range(ArcYRange.x, ArcYRange.y);
                }
                else
                {
                    float first = yPositions[i - 1];

                    float distMin = Mathf.Abs(first - ArcYRange.x);
                    float distMax = Mathf.Abs(ArcYRange.y - first);

                    // Puts the second arc on the side of the first that has more room, at least
                    // ArcYSpacing away. With range 0.15 to 0.85 and the first arc at 0.3, it lands
                    // between 0.45 and 0.85. Counts above two leave y at 0.
                    if (distMin > distMax)
                    {
                        position.y = UnityEngine.Random.Range(ArcYRange.x, first - ArcYSpacing);
                    }
                    else
                    {
                        position.y = UnityEngine.Random.Range(first + ArcYSpacing, ArcYRange.y);
                    }
                }
            }

            yPositions.Add(position.y);

            //Convert from Normalized to world pos on cylinder
            float cylinderBottom = CylinderRootTransform.position.y;
            // Height scales with the active gameplay scale: bottom 0, scale 1 and a normalized
            // value of 0.5 give a world y of 2.
            float cylinderTop = cylinderBottom + CylinderFullHeight * GameplayManager.Instance.CurrentActiveScale;

            position.y = Mathf.Lerp(cylinderBottom, cylinderTop, position.y);

            float sign = TapPositionTracker.Instance.CurrentTapHalfDifference >= 0 ? 1 : -1;


            //Rotation Calc
            float y = 0;
            // An unsynced second arc faces the other way. On a non-negative tap difference both
            // arcs gain 180, so that arc ends at 360, the same as 0.
            if (!currentMode.Synced && i == 1)
                y = 180;

            if (sign > 0)
            {
                y += 180;
            }


            Quaternion rotation = Quaternion.Euler(0, y, 0);

            var newArcGO = Instantiate(ArcPrefab, position, rotation, this.transform);
            ArcInstanceList.Add(newArcGO);
            ObjectRotatorPhysics rotator = newArcGO.GetComponent<ObjectRotatorPhysics>();
            rotator.RotationSpeed = new Vector3(0, -sign * currentMode.RotationSpeed, 0);
            // Mesh generation waits one frame so the new instance's components have started first.
            StartCoroutine(GenerateAfterFrame(newArcGO, selectedAngleSpan));
        }

        UnityEngine.Random.state = oldState;
    }

    private IEnumerator GenerateAfterFrame(GameObject go, float angleSpan)
    {
        yield return null;
        var generate = go.GetComponent<GenerateArcModel>();
        generate.StartAngle = 0;
        generate.EndAngle = angleSpan;
        generate.Generate();
    }

    public override void Clear()
    {
        for (int i = 0; i < ArcInstanceList.Count; i++)
        {
            Destroy(ArcInstanceList[i]);
        }

        ArcInstanceList.Clear();
    }

    public override void SetSkipEmptyData(bool value)
    {
        OverrideSkipEmptyData = value;
    }
}
