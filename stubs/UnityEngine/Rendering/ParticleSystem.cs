// Stand-in for UnityEngine's ParticleSystem with its MainModule, ShapeModule, MinMaxCurve and MinMaxGradient: no particles are simulated; the system keeps its settings and its play state.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    // The play state follows Unity's: Play starts emitting (playOnAwake plays on each activation); a system that does not
    // loop stops emitting after duration; after a stop its particles live on for the start lifetime (Clear or
    // StopEmittingAndClear ends them), then the system is stopped and its stopAction runs (Callback sends
    // OnParticleSystemStopped to the object's scripts). Deactivating the object stops and clears it with no stopAction.
    // Times are scaled game time (unscaled with useUnscaledTime) divided by simulationSpeed.
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax, m_CurveMultiplier;
            [SerializeField] AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor) => m_Mode switch
            {
                ParticleSystemCurveMode.Constant => m_ConstantMax,
                ParticleSystemCurveMode.TwoConstants => Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor),
                ParticleSystemCurveMode.Curve => (m_CurveMax?.Evaluate(time) ?? 0f) * m_CurveMultiplier,
                _ => Mathf.Lerp(m_CurveMin?.Evaluate(time) ?? 0f, m_CurveMax?.Evaluate(time) ?? 0f, lerpFactor) * m_CurveMultiplier,
            };

            /// <summary>
            /// Unity ends a stopped system when its last real particle dies. With no particles
            /// here, the stop delay uses this largest lifetime instead: the bigger constant, or the
            /// multiplier times the highest key value of the curves. Values between keys are not
            /// checked, and the result is 0 when there are no keys.
            /// </summary>
            internal float Max => m_Mode switch
            {
                ParticleSystemCurveMode.Constant => m_ConstantMax,
                ParticleSystemCurveMode.TwoConstants => Mathf.Max(m_ConstantMin, m_ConstantMax),
                _ => m_CurveMultiplier * new[] { m_CurveMin, m_CurveMax }.Where(c => c != null).SelectMany(c => c.keys).Select(k => k.value).DefaultIfEmpty(0f).Max(),
            };

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMin, m_ColorMax;
            [SerializeField] Gradient m_GradientMin, m_GradientMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor) => m_Mode switch
            {
                ParticleSystemGradientMode.Color => m_ColorMax,
                ParticleSystemGradientMode.TwoColors => Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor),
                ParticleSystemGradientMode.TwoGradients => Color.Lerp(m_GradientMin?.Evaluate(time) ?? Color.white, m_GradientMax?.Evaluate(time) ?? Color.white, lerpFactor),
                _ => m_GradientMax?.Evaluate(m_Mode == ParticleSystemGradientMode.RandomColor ? lerpFactor : time) ?? Color.white,
            };

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        // The modules are views of their system, as in Unity: a copy of one still changes the system.
        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            /// <summary>
            /// Any duration can be set here, even while the system plays; Unity logs an error and
            /// keeps the old duration while a system is playing.
            /// </summary>
            public float duration { get => s.m_Duration; set => s.m_Duration = Mathf.Max(0.05f, value); }
            public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
            public MinMaxCurve startRotation { get => s.m_StartRotation; set => s.m_StartRotation = value; }
            public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
            public float simulationSpeed { get => s.m_SimulationSpeed; set => s.m_SimulationSpeed = value; }
            public bool useUnscaledTime { get => s.m_UseUnscaledTime; set => s.m_UseUnscaledTime = value; }
            public bool playOnAwake { get => s.m_PlayOnAwake; set => s.m_PlayOnAwake = value; }
            public ParticleSystemStopAction stopAction { get => s.m_StopAction; set => s.m_StopAction = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem system) { s = system; }
            public bool enabled { get => s.m_ShapeEnabled; set => s.m_ShapeEnabled = value; }
            public float radius { get => s.m_Radius; set => s.m_Radius = value; }
        }

        [SerializeField] float m_Duration = 5f, m_SimulationSpeed = 1f;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true, m_UseUnscaledTime;
        /// <summary>
        /// Unlike Unity, startLifetime has no MainModule property here, so it stays at 5 seconds
        /// unless serialized. With that and a simulationSpeed of 2, a system stopped at time 10
        /// stays alive until 12.5.
        /// </summary>
        [SerializeField] MinMaxCurve m_StartLifetime = 5f, m_StartRotation = 0f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        [SerializeField] bool m_ShapeEnabled = true;
        [SerializeField] float m_Radius = 1f;

        [NonSerialized] bool playing, paused, dying, wasActive;
        [NonSerialized] float playStart, pausedAt, deadAt;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        [Obsolete("startColor property is deprecated. Use main.startColor instead.")]
        public Color startColor { get => m_StartColor.color; set => m_StartColor = value; }

        public bool isPlaying { get { Sync(); return playing && !paused; } }
        public float time
        {
            get { Sync(); if (!playing && !paused) return 0f; float t = ((paused ? pausedAt : Now) - playStart) * m_SimulationSpeed; return m_Loop ? t % m_Duration : Mathf.Min(t, m_Duration); }
            set { Sync(); playStart = (paused ? pausedAt : Now) - value / Speed; }
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Systems(withChildren).Any(s => { s.Sync(); return s.playing || s.paused || s.dying; });

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var s in Systems(withChildren)) s.PlaySelf(); }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (var s in Systems(withChildren)) s.StopSelf(stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var s in Systems(withChildren)) { s.Sync(); if (s.playing && !s.paused) { s.paused = true; s.pausedAt = s.Now; } } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var s in Systems(withChildren)) { s.Sync(); if (s.dying) s.deadAt = s.Now; } }

        float Now => m_UseUnscaledTime ? Time.unscaledTime : Time.time;
        /// <summary>
        /// A simulationSpeed of 0 or below counts as 0.0001 in the end-time sums, so a non-looping
        /// 5-second system ends emitting after 50,000 seconds. In Unity a speed of 0 holds the
        /// system still.
        /// </summary>
        float Speed => Mathf.Max(m_SimulationSpeed, 1e-4f);
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        void PlaySelf()
        {
            Sync();
            if (!gameObject.activeInHierarchy) return;
            if (paused) { paused = false; playStart += Now - pausedAt; return; }
            if (playing) return;
            playing = true; dying = false; playStart = Now;
        }

        void StopSelf(bool clear)
        {
            Sync();
            if (playing) { playing = false; paused = false; dying = true; deadAt = Now + m_StartLifetime.Max / Speed; }
            if (clear && dying) deadAt = Now;
        }

        // Follows activation (stop on deactivation, playOnAwake on activation) and the end of a system that does not loop.
        void Sync()
        {
            bool active = !destroyed && !(gameObject is null) && gameObject.activeInHierarchy;
            if (active != wasActive)
            {
                wasActive = active;
                playing = paused = dying = false;
                if (active && m_PlayOnAwake) { playing = true; playStart = Now; }
            }
            if (playing && !paused && !m_Loop && Now - playStart >= m_Duration / Speed)
            {
                playing = false; dying = true;
                deadAt = playStart + (m_Duration + m_StartLifetime.Max) / Speed;
            }
        }

        void Awake()
        {
            playing = paused = dying = wasActive = false;
            Sync();
            Engine.Later(Tick);
        }

        // Also follow activation at once if the engine reports it to components that are not Behaviours.
        void OnEnable() => Sync();
        void OnDisable() { wasActive = false; playing = paused = dying = false; }

        void Tick()
        {
            if (destroyed) return;
            Engine.Later(Tick);
            Sync();
            if (!dying || Now < deadAt) return;
            dying = false;
            if (m_StopAction == ParticleSystemStopAction.Callback) Engine.Message(this, "OnParticleSystemStopped");
            else if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
    }
}
