// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve of keys evaluated by Hermite interpolation.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// This is a plain field here, so changing an element changes the curve at once and the
        /// keys are not re-sorted. Unity's keys property returns a copy and takes a copy.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = (Keyframe[])keys.Clone();
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeStart == timeEnd ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 1;
            while (keys[i].time < time) i++;
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
