// Stand-in for the Unity engine: particle systems and legacy particle emitters, as plain state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Null until a script plays, stops or pauses it: until then it plays if playOnAwake and active.
        internal bool? m_Playing;
        internal bool m_Paused;

        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public float duration { get; internal set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public ParticleSystemSimulationSpace simulationSpace { get; set; } = ParticleSystemSimulationSpace.Local;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get { return m_Playing ?? (playOnAwake && gameObject.activeInHierarchy); } }
        public bool isStopped { get { return !isPlaying && !m_Paused; } }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) { ps.m_Playing = true; ps.m_Paused = false; }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
        }

        public void Pause()
        {
            foreach (ParticleSystem ps in Targets(true))
                if (ps.isPlaying) { ps.m_Playing = false; ps.m_Paused = true; }
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// Does nothing here; Unity's Clear removes the live particles of the system and, by
        /// default, of its children.
        /// </summary>
        public void Clear(bool withChildren) { }
    }

    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public Color color { get; set; }
        public float size { get; set; }
        public float energy { get; set; }
    }

    public class ParticleEmitter : Component
    {
        internal List<Particle> m_Particles = new List<Particle>();

        public bool emit { get; set; } = true;

        public Particle[] particles
        {
            get { return m_Particles.ToArray(); }
            set { m_Particles = value != null ? new List<Particle>(value) : new List<Particle>(); }
        }

        public void Emit(int count)
        {
            // Particles start at the emitter, still, white, with size 1 and energy 1, and they
            // never expire; the legacy Unity emitter takes these values from its settings and
            // removes spent particles.
            Vector3 p = transform.position;
            for (int i = 0; i < count; i++)
                m_Particles.Add(new Particle { position = p, color = Color.white, size = 1f, energy = 1f });
        }

        public void ClearParticles() { m_Particles.Clear(); }
    }
}
