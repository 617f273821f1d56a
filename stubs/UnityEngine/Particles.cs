// Stand-in for the Unity engine (UnityEngine): ParticleSystem, its modules and its renderer, plain holders that emit nothing.
namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;

        public ParticleSystem()
        {
            main = new MainModule();
            shape = new ShapeModule();
            colorOverLifetime = new ColorOverLifetimeModule();
            emission = new EmissionModule();
        }

        public MainModule main { get; private set; }
        public ShapeModule shape { get; private set; }
        public ColorOverLifetimeModule colorOverLifetime { get; private set; }
        public EmissionModule emission { get; private set; }

        /// <summary>The old setters, kept as the code uses them.</summary>
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float duration { get { return main.duration; } }
        public bool loop { get { return main.loop; } set { main.loop = value; } }
        public float time { get; set; }
        public int particleCount { get { return 0; } }
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public bool IsAlive() { return m_Playing && loop; }
        public bool IsAlive(bool withChildren) { return IsAlive(); }

        public void Play() { m_Playing = true; }
        public void Play(bool withChildren) { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Stop(bool withChildren) { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void Clear() { }
        public void Simulate(float t) { time = t; }
        public void Simulate(float t, bool withChildren) { time = t; }
        public void Simulate(float t, bool withChildren, bool restart) { time = t; }
        public void Emit(int count) { }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public MinMaxGradient(Gradient gradient) : this() { this.gradient = gradient; mode = ParticleSystemGradientMode.Gradient; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public sealed class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public MinMaxGradient startColor { get; set; } = Color.white;
            public float simulationSpeed { get; set; } = 1f;
        }

        public sealed class ShapeModule
        {
            public bool enabled { get; set; } = true;
            public Mesh mesh { get; set; }
            public float radius { get; set; } = 1f;
            public float angle { get; set; } = 25f;
        }

        public sealed class ColorOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxGradient color { get; set; }
        }

        public sealed class EmissionModule
        {
            public bool enabled { get; set; } = true;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
    }
}
