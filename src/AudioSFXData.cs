/*
 * Pairs an audio clip with a volume, and Play hands the whole record to AudioManager.Instance.
 */
using UnityEngine;

[System.Serializable]
public class AudioSFXData 
{
    public AudioClip Clip = null;
    public float OverrideVolume = -1.0f;


    public void Play()
    {
        AudioManager.Instance.PlayAudioSFXData(this);
    }
}
