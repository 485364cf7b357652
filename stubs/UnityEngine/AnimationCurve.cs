// Stand-in for the Unity engine: curve of keys evaluated with flat tangents.
using System;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                float[] times = new float[m_Keys.Length];
                for (int i = 0; i < times.Length; i++) times[i] = m_Keys[i].time;
                Array.Sort(times, m_Keys);
            }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (time >= m_Keys[i + 1].time) i++;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            // Eases between neighbouring keys with SmoothStep and ignores key tangents, unlike
            // Unity, which uses each key's in and out tangents.
            return Mathf.SmoothStep(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }
}
