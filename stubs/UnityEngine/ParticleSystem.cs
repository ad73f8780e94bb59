// Plain stand-in for the Unity engine (ParticleSystem), not the engine: it keeps its settings and draws nothing.
// The modules write through to the system, as Unity's do.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float duration = 5f;
        MinMaxCurve startLifetime = new MinMaxCurve(5f);
        MinMaxCurve rateOverTime = new MinMaxCurve(10f);

        public void Play() { }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;
            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }
    }
}
