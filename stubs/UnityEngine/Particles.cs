// Stand-in for UnityEngine.ParticleSystem: play state and the main module's values, no particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] internal bool playing;
        internal Color startColor = Color.white;
        internal float startDelay;

        public MainModule main => new MainModule(this);

        public void Play() => playing = true;
        public void Stop() => playing = false;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
            public float startDelayMultiplier { get => system.startDelay; set => system.startDelay = value; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
