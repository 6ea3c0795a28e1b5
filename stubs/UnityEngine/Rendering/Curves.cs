// Stand-in for UnityEngine's Gradient, GradientColorKey, GradientAlphaKey, AnimationCurve and Keyframe: real evaluation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        /// <summary>
        /// There is no cap on key count here, while Unity's Gradient allows at most eight colour
        /// keys and eight alpha keys.
        /// </summary>
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = Sorted(value, k => k.time); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = Sorted(value, k => k.time); }
        public GradientMode mode { get => m_Mode; set => m_Mode = value; }

        public Color Evaluate(float time)
        {
            var c = Sample(m_ColorKeys, time, k => k.time, k => (Vector4)k.color);
            float a = Sample(m_AlphaKeys, time, k => k.time, k => new Vector4(k.alpha, 0, 0, 0)).x;
            return new Color(c.x, c.y, c.z, a);
        }

        Vector4 Sample<T>(T[] keys, float t, Func<T, float> time, Func<T, Vector4> value)
        {
            if (keys.Length == 0) return Vector4.one;
            if (t <= time(keys[0])) return value(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                if (t > time(keys[i])) continue;
                if (m_Mode == GradientMode.Fixed) return value(keys[i]);
                float span = time(keys[i]) - time(keys[i - 1]);
                return Vector4.Lerp(value(keys[i - 1]), value(keys[i]), span <= 0 ? 1f : (t - time(keys[i - 1])) / span);
            }
            return value(keys[keys.Length - 1]);
        }

        static T[] Sorted<T>(T[] keys, Func<T, float> time) => (keys ?? new T[0]).OrderBy(time).ToArray();

        internal Gradient Copy() => new Gradient { m_ColorKeys = colorKeys, m_AlphaKeys = alphaKeys, m_Mode = m_Mode };

        public bool Equals(Gradient other) => !(other is null) && m_Mode == other.m_Mode && m_ColorKeys.SequenceEqual(other.m_ColorKeys) && m_AlphaKeys.SequenceEqual(other.m_AlphaKeys);
        public override bool Equals(object o) => Equals(o as Gradient);
        public override int GetHashCode() => m_ColorKeys.Length ^ (m_AlphaKeys.Length << 8) ^ (int)m_Mode;
    }

    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Unity's Keyframe also has in and out weights and a weighted mode, which this one lacks,
        /// so AnimationCurve.Evaluate here always uses the unweighted Hermite form.
        /// </summary>
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    // Evaluate interpolates each segment as a cubic Hermite spline from the keys' tangents, as Unity does; outside the keys it clamps.
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
        /// <summary>
        /// Unity exposes these as preWrapMode and postWrapMode. No member here sets them, so unless
        /// they come from serialized data the curve clamps outside its keys.
        /// </summary>
        [SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever, m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys { get => m_Curve.ToArray(); set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); } }
        public int length => m_Curve.Count;
        public Keyframe this[int index] => m_Curve[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            if (m_Curve.Any(k => k.time == key.time)) return -1;
            int i = m_Curve.FindIndex(k => k.time > key.time);
            if (i < 0) i = m_Curve.Count;
            m_Curve.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float start = m_Curve[0].time, end = m_Curve[n - 1].time;
            time = Wrap(time, start, end, time < start ? m_PreInfinity : m_PostInfinity);
            if (time <= start) return m_Curve[0].value;
            if (time >= end) return m_Curve[n - 1].value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }

        static float Wrap(float t, float start, float end, WrapMode mode)
        {
            float len = end - start;
            if (len <= 0f) return t;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(t - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(t - start, len);
            return t;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public bool Equals(AnimationCurve other) => !(other is null) && m_Curve.SequenceEqual(other.m_Curve);
        public override bool Equals(object o) => Equals(o as AnimationCurve);
        public override int GetHashCode() => m_Curve.Count;
    }
}
