// Stand-in for the Unity engine: yield instructions that the player loop resumes coroutines on.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal float m_ResumeTime;
        internal int m_YieldFrame;
        internal bool m_Done, m_Stopped;
    }

    /// <summary>
    /// Unity's AsyncOperation also has allowSceneActivation, priority and a completed event, which
    /// this stub lacks.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal float m_Progress;
        internal bool m_Done;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
    }
}
