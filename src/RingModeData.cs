/*
 * Serializable settings for a ring mode: vertical speed and ring count.
 */
using System;
using UnityEngine;

[Serializable]
public class RingModeData
{
    public float UpDownSpeed = 1;
    public int RingCount;
}
