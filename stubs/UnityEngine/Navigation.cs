// Stand-in for the Unity engine: navigation mesh agents and obstacles, as plain state.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;

        public Vector3 destination
        {
            get { return m_Destination; }
            set { m_Destination = value; m_HasPath = true; }
        }

        public bool hasPath { get { return m_HasPath; } }
        public float speed { get; set; } = 3.5f;
    }

    public class NavMeshObstacle : Behaviour { }
}
