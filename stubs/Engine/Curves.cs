// Plain stand-in for the Unity engine's animation curve API (AnimationCurve, Keyframe), written for
// this project's scripts.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // Keys are kept sorted by time. Evaluate is a cubic Hermite between the two keys around t, using
    // the left key's outTangent and the right key's inTangent (an infinite tangent holds the left
    // value, a stepped segment); outside the key range the first/last value is held; no keys give 0.
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                for (int i = 1; i < _keys.Length; i++)
                {
                    Keyframe k = _keys[i];
                    int j = i - 1;
                    while (j >= 0 && _keys[j].time > k.time) { _keys[j + 1] = _keys[j]; j--; }
                    _keys[j + 1] = k;
                }
            }
        }

        // Adds a key with smooth tangents and returns its index, or -1 when a key already sits at
        // that time. Smooth rule: the new key and its direct neighbours get auto tangents — an inner
        // key's in/out slope is (v_next - v_prev) / (t_next - t_prev), the first and last keys get
        // slope 0. Other keys keep their tangents.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0) return index;
            for (int i = index - 1; i <= index + 1; i++) SmoothTangent(i);
            return index;
        }

        // Adds the key as given (tangents untouched) and returns its index, or -1 when a key already
        // sits at that time.
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < _keys.Length && _keys[index].time < key.time) index++;
            if (index < _keys.Length && _keys[index].time == key.time) return -1;
            var next = new Keyframe[_keys.Length + 1];
            Array.Copy(_keys, 0, next, 0, index);
            next[index] = key;
            Array.Copy(_keys, index, next, index + 1, _keys.Length - index);
            _keys = next;
            return index;
        }

        void SmoothTangent(int i)
        {
            if (i < 0 || i >= _keys.Length) return;
            float slope = 0f;
            if (i > 0 && i < _keys.Length - 1)
            {
                float dt = _keys[i + 1].time - _keys[i - 1].time;
                if (dt > 0f) slope = (_keys[i + 1].value - _keys[i - 1].value) / dt;
            }
            _keys[i].inTangent = slope;
            _keys[i].outTangent = slope;
        }

        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;

            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent, m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
        }
    }
}
