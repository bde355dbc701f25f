// Stand-in for UnityEngine.ParticleSystem and ParticleSystemRenderer: a real particle count over
// time (emission rate, lifetimes, delay, duration, loop, stop/clear/pause/simulate) advanced by the
// frame loop; nothing is drawn. Particles start at the transform and fly along its forward axis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    /// <summary>
    /// Empty in this stub, so nothing is drawn; Unity's ParticleSystemRenderer adds render mode,
    /// material and other drawing settings.
    /// </summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            ParticleSystemCurveMode m_Mode;
            float m_Min, m_Max, m_Multiplier;
            AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this(constant, constant) { m_Mode = ParticleSystemCurveMode.Constant; }

            public MinMaxCurve(float min, float max)
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_Min = min;
                m_Max = max;
                m_Multiplier = 1f;
                m_CurveMin = m_CurveMax = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_Min = m_Max = 0f;
                m_Multiplier = multiplier;
                m_CurveMin = m_CurveMax = curve;
            }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_Max; } set { m_Min = m_Max = value; } }
            public float constantMin { get { return m_Min; } set { m_Min = value; } }
            public float constantMax { get { return m_Max; } set { m_Max = value; } }
            public float curveMultiplier { get { return m_Multiplier; } set { m_Multiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }

            // The value at time t (0..1) and blend (0..1) between the lower and upper bound.
            public float Evaluate(float time, float lerp)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_Max;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_Min, m_Max, lerp);
                    case ParticleSystemCurveMode.Curve: return m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_Multiplier : 0f;
                    default:
                        float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerp) * m_Multiplier;
                }
            }

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            // The "...Multiplier" view of a curve: the constant, the upper constant, or the curve scale.
            internal float Multiplier
            {
                get { return m_Mode == ParticleSystemCurveMode.Constant || m_Mode == ParticleSystemCurveMode.TwoConstants ? m_Max : m_Multiplier; }
                set
                {
                    if (m_Mode == ParticleSystemCurveMode.Constant) m_Min = m_Max = value;
                    else if (m_Mode == ParticleSystemCurveMode.TwoConstants)
                    {
                        m_Min = m_Max != 0f ? m_Min * value / m_Max : value;
                        m_Max = value;
                    }
                    else m_Multiplier = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        // ---- modules (views on the system, as Unity's) ----

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
            public bool playOnAwake { get { return m_PS.m_PlayOnAwake; } set { m_PS.m_PlayOnAwake = value; } }
            public int maxParticles { get { return m_PS.m_MaxParticles; } set { m_PS.m_MaxParticles = value; } }
            public float simulationSpeed { get { return m_PS.m_SimulationSpeed; } set { m_PS.m_SimulationSpeed = value; } }
            public MinMaxCurve startDelay { get { return m_PS.m_StartDelay; } set { m_PS.m_StartDelay = value; } }
            public float startDelayMultiplier { get { return m_PS.m_StartDelay.Multiplier; } set { m_PS.m_StartDelay.Multiplier = value; } }
            public MinMaxCurve startLifetime { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value; } }
            public float startLifetimeMultiplier { get { return m_PS.m_StartLifetime.Multiplier; } set { m_PS.m_StartLifetime.Multiplier = value; } }
            public MinMaxCurve startSpeed { get { return m_PS.m_StartSpeed; } set { m_PS.m_StartSpeed = value; } }
            public float startSpeedMultiplier { get { return m_PS.m_StartSpeed.Multiplier; } set { m_PS.m_StartSpeed.Multiplier = value; } }
            public bool startSize3D { get { return m_PS.m_StartSize3D; } set { m_PS.m_StartSize3D = value; } }
            public MinMaxCurve startSize { get { return m_PS.m_StartSize; } set { m_PS.m_StartSize = value; } }
            public float startSizeMultiplier { get { return m_PS.m_StartSize.Multiplier; } set { m_PS.m_StartSize.Multiplier = value; } }
            public float startSizeXMultiplier { get { return m_PS.m_StartSize.Multiplier; } set { m_PS.m_StartSize.Multiplier = value; } }
            public float startSizeYMultiplier { get { return m_PS.m_StartSizeY.Multiplier; } set { m_PS.m_StartSizeY.Multiplier = value; } }
            public float startSizeZMultiplier { get { return m_PS.m_StartSizeZ.Multiplier; } set { m_PS.m_StartSizeZ.Multiplier = value; } }
            public MinMaxCurve gravityModifier { get { return m_PS.m_GravityModifier; } set { m_PS.m_GravityModifier = value; } }
            public float gravityModifierMultiplier { get { return m_PS.m_GravityModifier.Multiplier; } set { m_PS.m_GravityModifier.Multiplier = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_PS.m_Rate; } set { m_PS.m_Rate = value; } }
            public float rateOverTimeMultiplier { get { return m_PS.m_Rate.Multiplier; } set { m_PS.m_Rate.Multiplier = value; } }
        }

        // The by-speed modules: only their speed range is kept.
        public struct SpeedRangeModule
        {
            /// <summary>
            /// Only the enabled flag and the speed range are stored here, and Step never reads
            /// them, so these modules change no particle, unlike Unity, where size, color or
            /// rotation follows speed.
            /// </summary>
            readonly ParticleSystem m_PS;
            readonly int m_Index;
            internal SpeedRangeModule(ParticleSystem ps, int index) { m_PS = ps; m_Index = index; }

            public bool enabled { get { return m_PS.m_SpeedRangeOn[m_Index]; } set { m_PS.m_SpeedRangeOn[m_Index] = value; } }
            public Vector2 range { get { return m_PS.m_SpeedRanges[m_Index]; } set { m_PS.m_SpeedRanges[m_Index] = value; } }
        }

        // The over-lifetime modules: only their axis multipliers are kept.
        public struct AxesModule
        {
            /// <summary>
            /// The axis multipliers and enabled flag are stored but never read by Step, so these
            /// modules add no force or velocity, unlike Unity.
            /// </summary>
            readonly ParticleSystem m_PS;
            readonly int m_Index;
            internal AxesModule(ParticleSystem ps, int index) { m_PS = ps; m_Index = index; }

            public bool enabled { get { return m_PS.m_AxesOn[m_Index]; } set { m_PS.m_AxesOn[m_Index] = value; } }
            public float xMultiplier { get { return m_PS.m_Axes[m_Index].x; } set { m_PS.m_Axes[m_Index].x = value; } }
            public float yMultiplier { get { return m_PS.m_Axes[m_Index].y; } set { m_PS.m_Axes[m_Index].y = value; } }
            public float zMultiplier { get { return m_PS.m_Axes[m_Index].z; } set { m_PS.m_Axes[m_Index].z = value; } }
        }

        // ---- settings (copied by Instantiate) ----

        float m_Duration = 5f;
        bool m_Loop = true;
        bool m_PlayOnAwake = true;
        int m_MaxParticles = 1000;
        float m_SimulationSpeed = 1f;
        MinMaxCurve m_StartDelay = 0f;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartSpeed = 5f;
        bool m_StartSize3D;
        MinMaxCurve m_StartSize = 1f;
        MinMaxCurve m_StartSizeY = 1f;
        MinMaxCurve m_StartSizeZ = 1f;
        MinMaxCurve m_GravityModifier = 0f;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_Rate = 10f;
        bool[] m_SpeedRangeOn = new bool[3];
        Vector2[] m_SpeedRanges = { new Vector2(0f, 1f), new Vector2(0f, 1f), new Vector2(0f, 1f) };
        bool[] m_AxesOn = new bool[2];
        Vector3[] m_Axes = { Vector3.zero, Vector3.zero };

        // ---- playback state ----

        enum State { Stopped, Playing, Paused }

        State m_State;
        bool m_Emitting;
        float m_Time;
        float m_DelayLeft;
        float m_EmitDebt;
        List<Particle> m_Particles = new List<Particle>();
        /// <summary>
        /// A single generator seeded with 0 is shared by every system, so runs repeat exactly.
        /// Unity gives each system its own seed, auto-chosen by default.
        /// </summary>
        static readonly System.Random s_Random = new System.Random(0);

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public SpeedRangeModule sizeBySpeed { get { return new SpeedRangeModule(this, 0); } }
        public SpeedRangeModule colorBySpeed { get { return new SpeedRangeModule(this, 1); } }
        public SpeedRangeModule rotationBySpeed { get { return new SpeedRangeModule(this, 2); } }
        public AxesModule forceOverLifetime { get { return new AxesModule(this, 0); } }
        public AxesModule velocityOverLifetime { get { return new AxesModule(this, 1); } }

        // The pre-module properties (constants).
        public float startDelay { get { return m_StartDelay.Multiplier; } set { m_StartDelay = value; } }
        public float startLifetime { get { return m_StartLifetime.Multiplier; } set { m_StartLifetime = value; } }
        public float startSpeed { get { return m_StartSpeed.Multiplier; } set { m_StartSpeed = value; } }
        public float startSize { get { return m_StartSize.Multiplier; } set { m_StartSize = value; } }
        public float gravityModifier { get { return m_GravityModifier.Multiplier; } set { m_GravityModifier = value; } }
        public float emissionRate { get { return m_Rate.Multiplier; } set { m_Rate = value; } }
        public float playbackSpeed { get { return m_SimulationSpeed; } set { m_SimulationSpeed = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float duration { get { return m_Duration; } }
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public int particleCount { get { return m_Particles.Count; } }
        public bool isPlaying { get { return m_State == State.Playing; } }
        public bool isPaused { get { return m_State == State.Paused; } }
        public bool isStopped { get { return m_State == State.Stopped && m_Particles.Count == 0; } }
        public bool isEmitting { get { return m_State == State.Playing && m_Emitting; } }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        void OnDisable()
        {
            m_State = State.Stopped;
            m_Particles.Clear();
        }

        void Update()
        {
            if (m_State != State.Paused) Step(Time.deltaTime * m_SimulationSpeed);
        }

        List<ParticleSystem> Family(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            if (withChildren) list.AddRange(GetComponentsInChildren<ParticleSystem>(true));
            if (!list.Contains(this)) list.Insert(0, this);
            return list;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.m_State == State.Playing) continue;
                if (ps.m_State == State.Stopped)
                {
                    ps.m_Time = 0f;
                    ps.m_EmitDebt = 0f;
                    ps.m_DelayLeft = ps.m_StartDelay.Evaluate(0f, (float)s_Random.NextDouble());
                    ps.m_Emitting = true;
                }
                ps.m_State = State.Playing;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        // Emission ends at once; StopEmitting lets the live particles die out, the other clears them.
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.m_State = State.Stopped;
                ps.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Particles.Clear();
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.m_State = State.Paused;
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.m_Particles.Clear();
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.m_State != State.Stopped || ps.m_Particles.Count > 0) return true;
            }
            return false;
        }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }

        // Advances by t seconds and leaves the system paused (restart: from the beginning).
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (restart)
                {
                    ps.m_State = State.Stopped;
                    ps.m_Particles.Clear();
                }
                if (ps.m_State != State.Playing) ps.Play(false);
                // fixedTimeStep is ignored and steps are always 0.02 s. Unity steps by
                // Time.fixedDeltaTime when it is true. For example, t = 0.05 runs steps of 0.02,
                // 0.02 and 0.01.
                for (float left = t; left > 0f; left -= 0.02f) ps.Step(Mathf.Min(left, 0.02f));
                ps.m_State = State.Paused;
            }
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++) Spawn();
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) m_Particles.Add(particles[i]);
        }

        void Spawn()
        {
            float u = m_Duration > 0f ? Mathf.Repeat(m_Time, m_Duration) / m_Duration : 0f;
            float life = m_StartLifetime.Evaluate(u, (float)s_Random.NextDouble());
            Particle p = new Particle();
            // Every particle starts at the transform position and moves along transform.forward,
            // with no shape module. Unity's default cone shape spreads both position and
            // direction.
            p.position = transform.position;
            p.velocity = transform.forward * m_StartSpeed.Evaluate(u, (float)s_Random.NextDouble());
            p.startLifetime = life;
            p.remainingLifetime = life;
            p.startSize = m_StartSize.Evaluate(u, (float)s_Random.NextDouble());
            // The color is always opaque white because this stub has no startColor setting. Unity
            // takes it from main.startColor, whose default is also white.
            p.startColor = new Color32(255, 255, 255, 255);
            m_Particles.Add(p);
        }

        // One simulation step: age and move the particles, then emit while playing.
        void Step(float dt)
        {
            if (dt <= 0f) return;
            // Gravity is a fixed (0, -9.81, 0) scaled by the modifier's value at time 0 with the
            // upper bound, rather than Physics.gravity times a per-particle modifier as in Unity.
            Vector3 gravity = new Vector3(0f, -9.81f, 0f) * m_GravityModifier.Evaluate(0f, 1f) * dt;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                p.velocity += gravity;
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (m_State != State.Playing) return;
            if (m_DelayLeft > 0f)
            {
                m_DelayLeft -= dt;
                if (m_DelayLeft > 0f) return;
                dt = -m_DelayLeft;
            }
            m_Time += dt;
            if (m_Emitting && m_EmissionEnabled)
            {
                float u = m_Duration > 0f ? Mathf.Repeat(m_Time, m_Duration) / m_Duration : 0f;
                m_EmitDebt += m_Rate.Evaluate(u, (float)s_Random.NextDouble()) * dt;
                int n = (int)m_EmitDebt;
                m_EmitDebt -= n;
                Emit(n);
            }
            if (!m_Loop && m_Time >= m_Duration)
            {
                m_Emitting = false;
                if (m_Particles.Count == 0) m_State = State.Stopped;
            }
        }
    }
}
