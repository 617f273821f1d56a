// Stand-in for the Unity engine (UnityEngine): ParticleSystem, its modules and its renderer, plain holders that emit nothing.
namespace UnityEngine
{
    /// <summary>
    /// Holds particle settings and only a playing flag: Play sets it, Stop and Pause clear it, and
    /// IsAlive returns it, whereas Unity's stays true while particles remain.
    /// </summary>
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2 }

    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;

        public ParticleSystem()
        {
            main = new MainModule();
            shape = new ShapeModule();
            colorOverLifetime = new ColorOverLifetimeModule();
        }

        public MainModule main { get; private set; }
        public ShapeModule shape { get; private set; }
        public ColorOverLifetimeModule colorOverLifetime { get; private set; }

        /// <summary>The old setters, kept as the code uses them.</summary>
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public bool isPlaying { get { return m_Playing; } }
        public bool IsAlive() { return m_Playing; }
        public bool IsAlive(bool withChildren) { return IsAlive(); }

        public void Play() { m_Playing = true; }
        public void Play(bool withChildren) { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Stop(bool withChildren) { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            /// <summary>
            /// The color is dropped here, while Unity keeps it as the gradient's color.
            /// </summary>
            public MinMaxGradient(Color color) : this() { }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public sealed class MainModule
        {
            public MinMaxGradient startColor { get; set; } = Color.white;
        }

        public sealed class ShapeModule
        {
            public Mesh mesh { get; set; }
        }

        public sealed class ColorOverLifetimeModule
        {
            public bool enabled { get; set; }
            public MinMaxGradient color { get; set; }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
    }
}
