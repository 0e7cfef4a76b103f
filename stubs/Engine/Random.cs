// Plain stand-in for the Unity engine's Random API, written for this project's scripts.
using System;

namespace UnityEngine
{
    // A xorshift128 generator. InitState fills the four state words from the seed with the
    // recurrence s[i] = s[i-1] * 1812433253 + 1. Before any InitState the generator is seeded with 0,
    // so runs repeat.
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        static State _state = Seeded(0);

        static State Seeded(int seed)
        {
            State s;
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        public static void InitState(int seed) { _state = Seeded(seed); }

        public static State state
        {
            get => _state;
            set => _state = value;
        }

        static uint Next()
        {
            uint t = _state.s0 ^ (_state.s0 << 11);
            _state.s0 = _state.s1;
            _state.s1 = _state.s2;
            _state.s2 = _state.s3;
            _state.s3 = _state.s3 ^ (_state.s3 >> 19) ^ t ^ (t >> 8);
            return _state.s3;
        }

        // 0..1, both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // min..max-1; returns min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            uint span = (uint)((long)maxExclusive - minInclusive);
            return (int)(minInclusive + (long)(Next() % span));
        }
    }
}
