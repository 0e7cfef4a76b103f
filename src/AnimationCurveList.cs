/*
 * A serializable, reorderable array of animation curves for editing in the inspector.
 */
using UnityEngine;
using Malee;
using System;

[Serializable]
public class AnimationCurveList : ReorderableArray<AnimationCurve> {}
