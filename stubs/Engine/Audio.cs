// Plain stand-in for Unity's AudioClip and AudioSource: no sound, only state and a log line per playback call
// and pitch change.
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f;
        bool _playing, _paused;

        public AudioClip clip;
        float _pitch = 1f;
        public float pitch { get => _pitch; set { if (_pitch == value) return; _pitch = value; Debug.Log("Audio " + name + ": pitch " + value.ToString("F3", CultureInfo.InvariantCulture)); } }
        public bool loop;
        /// <summary>As in the engine: on by default, the clip starts when the source wakes.</summary>
        public bool playOnAwake = true;
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool isPlaying => _playing;

        void Log(string what, AudioClip c, float vol) =>
            Debug.Log("Audio " + name + ": " + what + " " + (c == null ? "null" : c.name) + " vol " + vol.ToString("F2", CultureInfo.InvariantCulture));

        void Awake() { if (playOnAwake && clip != null) Play(); }

        public void Play() { _playing = true; _paused = false; Log("Play", clip, _volume); }
        public void Pause() { if (_playing) { _playing = false; _paused = true; } Log("Pause", clip, _volume); }
        public void UnPause() { if (_paused) { _playing = true; _paused = false; } Log("UnPause", clip, _volume); }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Log("PlayOneShot", clip, _volume * volumeScale);
    }
}
