// Stand-in for the Unity engine (UnityEngine): particle systems and the Animator; they keep state and show nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }
  public enum ParticleSystemOverlapAction { Ignore, Kill, Callback }
  public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

  /// <summary>Emitted particles are counted and age with Time, each living main's start lifetime. A system plays from its
  /// creation (play on awake) or Play until Stop, or, not looping, until its duration and its particles' lives have passed.
  /// Each frame after LateUpdate, with the trigger module on, its particles are tested against the module's colliders: those
  /// meeting an event whose action is Kill die, and when some meet an event whose action is Callback the system's object gets
  /// OnParticleTrigger, during which GetTriggerParticles hands them out and SetTriggerParticles writes them back.</summary>
  public sealed class ParticleSystem : Component {
    static ParticleSystem() {
      Host.onLateUpdate += () => {
        foreach (var s in Host.allObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ParticleSystem>()).ToList()) s.meetTriggers();
      };
    }
    [Serializable] public struct MinMaxCurve {
      public ParticleSystemCurveMode mode { get; set; }
      public float constantMin { get; set; }
      public float constantMax { get; set; }
      public MinMaxCurve(float constant) : this() { constantMin = constantMax = constant; }
      public float constant { get => constantMax; set => constantMin = constantMax = value; }
      public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, time) : constantMax;
      public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }
    public struct Particle {
      public Vector3 position { get; set; }
      public Vector3 velocity { get; set; }
      public float remainingLifetime { get; set; }
      public Color32 startColor { get; set; }
    }
    public struct MainModule {
      readonly ParticleSystem s;
      internal MainModule(ParticleSystem s) { this.s = s; }
      public float duration { get => s.duration; set => s.duration = value; }
      public bool loop { get => s.loop; set => s.loop = value; }
      public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
      public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
      public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
      public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
    }
    public struct EmissionModule {
      readonly ParticleSystem s;
      internal EmissionModule(ParticleSystem s) { this.s = s; }
      public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
      public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
      public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
    }

    public struct TriggerModule {
      readonly ParticleSystem s;
      internal TriggerModule(ParticleSystem s) { this.s = s; }
      public bool enabled { get => s.triggerEnabled; set => s.triggerEnabled = value; }
      public ParticleSystemOverlapAction inside { get => s.overlap[0]; set => s.overlap[0] = value; }
      public ParticleSystemOverlapAction outside { get => s.overlap[1]; set => s.overlap[1] = value; }
      public ParticleSystemOverlapAction enter { get => s.overlap[2]; set => s.overlap[2] = value; }
      public ParticleSystemOverlapAction exit { get => s.overlap[3]; set => s.overlap[3] = value; }
      public void SetCollider(int index, Component collider) {
        while (s.triggerColliders.Count <= index) s.triggerColliders.Add(null);
        s.triggerColliders[index] = collider;
      }
    }

    float duration = 5;
    bool loop = true, emissionEnabled = true;
    MinMaxCurve startLifetime = 5, startSpeed = 5, startRotation = 0, rateOverTime = 10, rateOverDistance = 0;
    int maxParticles = 1000;
    bool triggerEnabled;
    ParticleSystemOverlapAction[] overlap = { ParticleSystemOverlapAction.Kill, ParticleSystemOverlapAction.Ignore, ParticleSystemOverlapAction.Ignore, ParticleSystemOverlapAction.Ignore };
    List<Component> triggerColliders = new List<Component>();
    [NonSerialized] float playStart = Time.time;
    [NonSerialized] bool playing = true;
    readonly List<(float born, Particle p, bool inside)> particles = new List<(float, Particle, bool)>();
    /// <summary>Per trigger event type, the indexes of this frame's particles that met it.</summary>
    readonly List<int>[] triggered = { new List<int>(), new List<int>(), new List<int>(), new List<int>() };
    public MainModule main => new MainModule(this);
    public EmissionModule emission => new EmissionModule(this);
    public TriggerModule trigger => new TriggerModule(this);

    float now => Time.time;
    float life => startLifetime.constantMax;
    void age() => particles.RemoveAll(x => now - x.born > x.p.remainingLifetime);
    public int particleCount { get { age(); return particles.Count; } }
    public bool isPlaying => playing && (loop || now - playStart <= duration || particleCount > 0);
    /// <summary>Seconds since the system started playing.</summary>
    public float time { get => playing ? now - playStart : 0; set => playStart = now - value; }
    IEnumerable<ParticleSystem> family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

    public void Play(bool withChildren = true) {
      foreach (var p in family(withChildren)) { if (!p.isPlaying) p.playStart = now; p.playing = true; }
    }
    public void Pause(bool withChildren = true) { foreach (var p in family(withChildren)) p.playing = false; }
    public void Stop(bool withChildren = true) { foreach (var p in family(withChildren)) p.playing = false; }
    public void Clear(bool withChildren = true) { foreach (var p in family(withChildren)) p.particles.Clear(); }
    public void Emit(int count) {
      age();
      for (var i = 0; i < count && particles.Count < maxParticles; i++)
        particles.Add((now, new Particle { position = transform.position, remainingLifetime = life, startColor = Color.white }, false));
    }
    /// <summary>The living particles, their remaining lifetime counted down by Time.</summary>
    public int GetParticles(Particle[] into) {
      age();
      var n = Math.Min(into.Length, particles.Count);
      for (var i = 0; i < n; i++) into[i] = living(i);
      return n;
    }
    Particle living(int i) { var (born, p, _) = particles[i]; p.remainingLifetime -= now - born; return p; }
    public void SetParticles(Particle[] ps, int size) {
      particles.Clear();
      foreach (var p in ps.Take(size)) if (p.remainingLifetime > 0) particles.Add((now, p, false));
    }
    /// <summary>The particles that met that event this frame (if its action is Callback).</summary>
    public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> into) {
      into.Clear();
      into.AddRange(triggered[(int)type].Where(i => i < particles.Count).Select(living));
      return into.Count;
    }
    /// <summary>Writes the particles GetTriggerParticles handed out back in their places.</summary>
    public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> ps) {
      var at = triggered[(int)type];
      for (var i = 0; i < Math.Min(at.Count, ps.Count); i++)
        if (at[i] < particles.Count) particles[at[i]] = (now, ps[i], particles[at[i]].inside);
    }

    void meetTriggers() {
      foreach (var l in triggered) l.Clear();
      if (!triggerEnabled) return;
      age();
      var shapes = triggerColliders.OfType<Collider2D>().Where(c => c && c.isActiveAndEnabled).ToArray();
      var kept = new List<(float, Particle, bool)>();
      foreach (var (born, p, was) in particles) {
        var inside = shapes.Any(c => c.OverlapPoint(p.position));
        var met = new[] { inside, !inside, inside && !was, !inside && was };
        if (Enumerable.Range(0, 4).Any(t => met[t] && overlap[t] == ParticleSystemOverlapAction.Kill)) continue;
        for (var t = 0; t < 4; t++) if (met[t] && overlap[t] == ParticleSystemOverlapAction.Callback) triggered[t].Add(kept.Count);
        kept.Add((born, p, inside));
      }
      particles.Clear();
      particles.AddRange(kept);
      if (triggered.Any(l => l.Count > 0)) Host.send(gameObject, "OnParticleTrigger");
    }
  }

  /// <summary>Keeps the parameters set on it.</summary>
  public sealed class Animator : Behaviour {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
  }
}
