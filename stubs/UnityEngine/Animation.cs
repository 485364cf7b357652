// Stand-in for the Unity engine: legacy animation clips, states and the Animation component, as plain state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }

        public float length { get; internal set; }
        public WrapMode wrapMode { get; set; }

        /// <summary>
        /// The body is empty in this stub, so the game object is left as it was, unlike Unity,
        /// which samples the clip's animated properties onto the object at the given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;

        internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
        {
            this.name = name;
            m_Clip = clip;
            this.wrapMode = wrapMode;
        }

        public string name { get; set; }
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length { get { return Object.IsNull(m_Clip) ? 0f : m_Clip.length; } }
    }

    public class Animation : Behaviour
    {
        private AnimationClip m_Clip;
        // Clips added by name; these lists survive Instantiate, the runtime states are rebuilt on demand.
        private List<string> m_Names = new List<string>();
        private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { return State(name); } }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in m_States.Values)
                    if (s.enabled) return true;
                return false;
            }
        }

        private AnimationState State(string name)
        {
            if (name == null) return null;
            AnimationState s;
            if (m_States.TryGetValue(name, out s)) return s;
            int i = m_Names.LastIndexOf(name);
            AnimationClip c = i >= 0 ? m_Clips[i] : (!IsNull(m_Clip) && m_Clip.name == name ? m_Clip : null);
            if (IsNull(c)) return null;
            s = new AnimationState(name, c, c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode);
            m_States[name] = s;
            return s;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (IsNull(clip) || newName == null) return;
            m_Names.Add(newName);
            m_Clips.Add(clip);
            m_States.Remove(newName);
        }

        public bool Play()
        {
            return !IsNull(m_Clip) && Play(m_Clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null) return false;
            foreach (AnimationState other in m_States.Values)
                if (other != s && other.enabled) { other.enabled = false; other.time = 0f; }
            if (!s.enabled) { s.time = 0f; s.enabled = true; }
            return true;
        }

        /// <summary>
        /// There is no fade in this stub: the animation starts at once and every other state stops
        /// immediately, unlike Unity, which blends the weights over a fade length (0.3 seconds by
        /// default).
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in m_States.Values) { s.enabled = false; s.time = 0f; }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s;
            return m_States.TryGetValue(name ?? "", out s) && s.enabled;
        }
    }
}
