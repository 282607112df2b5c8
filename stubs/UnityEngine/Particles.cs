// Stand-in for UnityEngine.ParticleSystem and its modules (main, emission, shape, trails...), MinMaxCurve,
// MinMaxGradient, Gradient and AnimationCurve. No particles are simulated: a playing system counts as
// stopped once its duration plus start lifetime has passed, unless it loops; the modules' values are held
// on the system.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum GradientMode { Blend = 0, Fixed = 1 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }
        public Color Evaluate(float time)
        {
            Color c = Interpolate(colorKeys.Select(k => (k.time, k.color)).ToArray(), time, Color.white);
            c.a = Interpolate(alphaKeys.Select(k => (k.time, new Color(0, 0, 0, k.alpha))).ToArray(), time, Color.white).a;
            return c;
        }
        Color Interpolate((float time, Color c)[] keys, float t, Color none)
        {
            if (keys.Length == 0) return none;
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (t <= sorted[0].time) return sorted[0].c;
            for (int i = 1; i < sorted.Length; i++)
                if (t <= sorted[i].time)
                    return mode == GradientMode.Fixed ? sorted[i].c : Color.Lerp(sorted[i - 1].c, sorted[i].c, (t - sorted[i - 1].time) / (sorted[i].time - sorted[i - 1].time));
            return sorted[sorted.Length - 1].c;
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>A curve through its keys, evaluated linearly between them and clamped at the ends.</summary>
    public class AnimationCurve
    {
        readonly List<Keyframe> keyList = new List<Keyframe>();
        public WrapMode preWrapMode, postWrapMode;
        public AnimationCurve(params Keyframe[] keys) { keyList.AddRange(keys.OrderBy(k => k.time)); }
        public Keyframe[] keys { get => keyList.ToArray(); set { keyList.Clear(); keyList.AddRange(value.OrderBy(k => k.time)); } }
        public int length => keyList.Count;
        public Keyframe this[int index] => keyList[index];
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        /// <summary>
        /// A key at a time that already has one is added as a duplicate in this stub, while Unity
        /// rejects it and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            keyList.Add(key);
            keyList.Sort((a, b) => a.time.CompareTo(b.time));
            return keyList.IndexOf(key);
        }
        /// <summary>
        /// Tangents and the pre and post wrap modes are ignored in this stub, while Unity evaluates
        /// a Hermite curve from the tangents and wraps outside the keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            for (int i = 1; i < keyList.Count; i++)
                if (time <= keyList[i].time)
                    return Mathf.Lerp(keyList[i - 1].value, keyList[i].value, (time - keyList[i - 1].time) / (keyList[i].time - keyList[i - 1].time));
            return keyList[keyList.Count - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        /// <summary>
        /// EaseInOut is a straight line in this stub, while Unity gives zero tangents at both ends
        /// so the curve eases in and out.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => Linear(timeStart, valueStart, timeEnd, valueEnd);
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve, curveMin, curveMax;
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public float constant { get => constantMax; set => constantMax = value; }
            public float Evaluate(float time) => mode switch
            {
                ParticleSystemCurveMode.Curve => (curve?.Evaluate(time) ?? 0f) * curveMultiplier,
                ParticleSystemCurveMode.TwoConstants => (constantMin + constantMax) * 0.5f,
                _ => constantMax,
            };
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMin, gradientMax;
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }
            public Color color { get => colorMax; set { colorMin = colorMax = value; } }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
            public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradientMax != null ? gradientMax.Evaluate(time) : colorMax;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        /// <summary>The values behind the modules; the module structs read and write them here.</summary>
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f;
        public MinMaxGradient startColor = Color.white;
        public float simulationSpeed = 1f;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace;
        public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
        public bool emissionEnabled = true;
        public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
        public bool shapeEnabled = true;
        public float shapeRadius = 1f, shapeAngle = 25f;
        public Vector3 shapeScale = Vector3.one;
        public bool trailsEnabled;
        public MinMaxGradient trailColorOverLifetime = Color.white;
        public MinMaxCurve trailLifetime = 1f, trailWidthOverTrail = 1f;
        public bool colorOverLifetimeEnabled;
        public MinMaxGradient colorOverLifetimeColor = Color.white;
        public bool sizeOverLifetimeEnabled;
        public MinMaxCurve sizeOverLifetimeSize = 1f;
        bool started;
        bool emitting;
        float startedAt;
        public float time => started ? (Time.time - startedAt) * simulationSpeed : 0f;
        /// <summary>
        /// startDelay is not counted in this stub, while Unity waits for it before the system
        /// starts emitting.
        /// </summary>
        bool playing => started && (loop || time < duration + startLifetime.constantMax);

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public TrailModule trails => new TrailModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);

        public bool isPlaying => playing;
        public bool isEmitting => emitting && playing;
        public bool isStopped => !playing;
        public bool isPaused => false;
        public int particleCount => playing ? 1 : 0;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.Begin();
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        /// <summary>
        /// stopBehavior is ignored in this stub: the system stops at once either way, while with
        /// StopEmitting Unity keeps existing particles alive until their lifetime ends.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.started = ps.emitting = false;
        }
        /// <summary>
        /// Pause, Clear, Emit and Simulate have empty bodies in this stub, unlike Unity, which
        /// pauses, clears, emits or advances the simulation.
        /// </summary>
        public void Pause() { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Systems(withChildren).Any(ps => ps.playing);
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        void Begin() { started = emitting = true; startedAt = Time.time; }
        void Awake() { if (playOnAwake && gameObject != null && !gameObject.isTemplateObject) Begin(); }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startDelay { get => ps.startDelay; set => ps.startDelay = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            /// <summary>
            /// In constant mode Unity's multiplier sets the constant itself; here this and
            /// startSizeMultiplier only set curveMultiplier, so the constant stays unchanged.
            /// </summary>
            public float startLifetimeMultiplier { get => ps.startLifetime.curveMultiplier; set => ps.startLifetime.curveMultiplier = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public float startSizeMultiplier { get => ps.startSize.curveMultiplier; set => ps.startSize.curveMultiplier = value; }
            public MinMaxCurve startRotation { get => ps.startRotation; set => ps.startRotation = value; }
            public MinMaxCurve gravityModifier { get => ps.gravityModifier; set => ps.gravityModifier = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => ps.scalingMode; set => ps.scalingMode = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => ps.rateOverDistance; set => ps.rateOverDistance = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.shapeEnabled; set => ps.shapeEnabled = value; }
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
            public float angle { get => ps.shapeAngle; set => ps.shapeAngle = value; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
        public struct TrailModule
        {
            readonly ParticleSystem ps;
            internal TrailModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.trailsEnabled; set => ps.trailsEnabled = value; }
            public MinMaxGradient colorOverLifetime { get => ps.trailColorOverLifetime; set => ps.trailColorOverLifetime = value; }
            public MinMaxCurve lifetime { get => ps.trailLifetime; set => ps.trailLifetime = value; }
            public MinMaxCurve widthOverTrail { get => ps.trailWidthOverTrail; set => ps.trailWidthOverTrail = value; }
        }
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.colorOverLifetimeEnabled; set => ps.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => ps.colorOverLifetimeColor; set => ps.colorOverLifetimeColor = value; }
        }
        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.sizeOverLifetimeEnabled; set => ps.sizeOverLifetimeEnabled = value; }
            public MinMaxCurve size { get => ps.sizeOverLifetimeSize; set => ps.sizeOverLifetimeSize = value; }
        }
    }
}
