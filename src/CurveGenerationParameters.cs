/*
 * Builds a random AnimationCurve from time 0 to time 1. Its end keys and a chosen number of
 * jittered middle keys each take a value from either a low range or a high range.
 */
using UnityEngine;
using System.Collections.Generic;

using Random = UnityEngine.Random;

[System.Serializable]
public class CurveGenerationParameters
{
    public int MinMiddlePointCount = 1;
    public int MaxMiddlePointCount = 1;
    public Vector2 TimeRange = new Vector2(0.75f, 0.75f);
    public Vector2 MinimumValueRange = new Vector2(0.2f, 0.4f);
    public Vector2 MaximumValueRange = new Vector2(0.8f, 0.9f);
    public float FlatTangentChance = 0f;

    public AnimationCurve GenerateCurve()
    {
        return GenerateCurve(MinMiddlePointCount, MaxMiddlePointCount);
    }

    public AnimationCurve GenerateCurve(int min, int max)
    {
        // Random.Range with ints excludes the upper bound, so max + 1 lets the count reach max;
        // the two end keys are added on top.
        var middlePointCount = Random.Range(min, max + 1);

        var keyframeCount = middlePointCount + 2;


        List<float> times = new List<float> { };
        List<float> values = new List<float> { };


        times.Add(0);
        // Each key picks the low or the high value range with equal chance.
        values.Add(Random.value < 0.5f ? RandomUtilities.Rnd(MinimumValueRange) : RandomUtilities.Rnd(MaximumValueRange));


        // Middle keys start evenly spaced at (i+1)/(n+1) and shift either way by Rnd(TimeRange)
        // times half a spacing. For n = 1 the base is 0.5, and a factor of 0.75 moves it to 0.3125
        // or 0.6875.
        var timeInterval_Half = 0.5f / (middlePointCount + 1);
        var timeInterval = timeInterval_Half * 2;

        for (int i = 0; i < middlePointCount; i++)
        {
            var midTime = (i + 1) * timeInterval;

            midTime += (Random.value < 0.5f ? -1 : 1) * RandomUtilities.Rnd(TimeRange) * timeInterval_Half;

            times.Add(midTime);

            values.Add(Random.value < 0.5f ? RandomUtilities.Rnd(MinimumValueRange) : RandomUtilities.Rnd(MaximumValueRange));
        }


        times.Add(1);
        values.Add(Random.value < 0.5f ? RandomUtilities.Rnd(MinimumValueRange) : RandomUtilities.Rnd(MaximumValueRange));


        times.Sort();

        AnimationCurve result = new AnimationCurve();

        for (int j = 0; j < keyframeCount; j++)
        {
            result.AddKey(times[j], values[j]);
        }

        return result;
    }
}
