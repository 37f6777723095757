// Part of the stand-in for the Unity engine: legacy particle emitters and Shuriken particle systems (particles are counted and aged; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public struct Particle
  {
    internal float m_energy;
    internal float m_size;

    public Vector3 position { get; set; }
  }

  /// <summary>Legacy emitter (a Component, as in Unity). Defaults are those of a new ellipsoid emitter.</summary>
  public class ParticleEmitter : Component
  {
    List<Particle> m_particles = new List<Particle>();
    float m_toEmit;

    public bool emit { get; set; } = true;
    public float minEmission { get; set; } = 50f;
    public float maxEmission { get; set; } = 50f;
    public float minEnergy { get; set; } = 3f;
    public float maxEnergy { get; set; } = 3f;
    public float minSize { get; set; } = 0.1f;
    public float maxSize { get; set; } = 0.1f;
    public bool useWorldSpace { get; set; } = true;

    public int particleCount { get { return m_particles.Count; } }

    /// <summary>A copy of the live particles; assigning replaces them (particles without energy are dropped).</summary>
    public Particle[] particles
    {
      get { return m_particles.ToArray(); }
      set
      {
        m_particles.Clear();
        if (value != null)
          foreach (Particle p in value) if (p.m_energy > 0f) m_particles.Add(p);
      }
    }

    /// <summary>Emits a random number of particles between minEmission and maxEmission.</summary>
    public void Emit() { Emit((int)Math.Round(Random.Range(minEmission, maxEmission))); }

    public void Emit(int count)
    {
      for (int i = 0; i < count; i++)
      {
        Particle p = new Particle();
        p.position = useWorldSpace && transform != null ? transform.position : new Vector3(0f, 0f, 0f);
        p.m_energy = Random.Range(minEnergy, maxEnergy);
        p.m_size = Random.Range(minSize, maxSize);
        if (p.m_energy > 0f) m_particles.Add(p);
      }
    }

    /// <summary>Runs the emitter ahead by t seconds (ageing and, while emit is on, emitting).</summary>
    public void Simulate(float t) { Step(t); }

    internal override void EngineUpdate() { Step(Time.deltaTime); }

    void Step(float dt)
    {
      if (dt <= 0f) return;
      for (int i = m_particles.Count - 1; i >= 0; i--)
      {
        Particle p = m_particles[i];
        p.m_energy -= dt;
        if (p.m_energy <= 0f) m_particles.RemoveAt(i);
        else m_particles[i] = p;
      }
      if (!emit) return;
      m_toEmit += Random.Range(minEmission, maxEmission) * dt;
      int n = (int)Math.Floor(m_toEmit);
      m_toEmit -= n;
      Emit(n);
    }

    /// <summary>An Instantiate copy starts without particles of its own.</summary>
    internal override void AfterCopy()
    {
      m_particles = new List<Particle>();
      m_toEmit = 0f;
    }
  }

  /// <summary>
  /// Shuriken system. Its Unity defaults (looping, 5 s duration, 5 s lifetime, 10 per second, play on awake)
  /// are kept in fields the host may set with Host.SetField: m_loop, m_duration, m_startLifetime, m_emissionRate, m_playOnAwake.
  /// </summary>
  public class ParticleSystem : Component
  {
    bool m_loop = true;
    float m_duration = 5f;
    float m_startLifetime = 5f;
    float m_emissionRate = 10f;
    bool m_playOnAwake = true;

    List<float> m_ages = new List<float>();
    bool m_started, m_playing;
    float m_time, m_toEmit;

    public bool enableEmission { get; set; } = true;

    public int particleCount { get { return m_ages.Count; } }

    /// <summary>True while it still has particles or will emit more.</summary>
    public new bool IsAlive() { return m_ages.Count > 0 || Emitting; }

    // A system that plays on awake is playing from the moment it is made (Unity), before its first update.
    bool Emitting { get { return (m_started ? m_playing : m_playOnAwake) && enableEmission && (m_loop || m_time < m_duration); } }

    internal override void EngineUpdate()
    {
      if (!m_started)
      {
        m_started = true;
        m_playing = m_playOnAwake;
      }
      float dt = Time.deltaTime;
      if (dt <= 0f) return;
      for (int i = m_ages.Count - 1; i >= 0; i--)
      {
        m_ages[i] += dt;
        if (m_ages[i] >= m_startLifetime) m_ages.RemoveAt(i);
      }
      if (!m_playing) return;
      float emitTime = m_loop ? dt : Math.Max(0f, Math.Min(dt, m_duration - m_time));
      m_time += dt;
      if (!enableEmission) return;
      m_toEmit += m_emissionRate * emitTime;
      int n = (int)Math.Floor(m_toEmit);
      m_toEmit -= n;
      for (int i = 0; i < n; i++) m_ages.Add(0f);
    }

    internal override void AfterCopy()
    {
      m_ages = new List<float>();
      m_started = m_playing = false;
      m_time = m_toEmit = 0f;
    }
  }
}
