// Part of the stand-in for Unity's engine: ParticleSystem with its modules; particles are counted in time, not drawn.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct MinMaxCurve
	{
		public float constant;
		public MinMaxCurve(float constant) { this.constant = constant; }
		public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
	}

	[Serializable]
	public struct MinMaxGradient
	{
		public Color colorMin, colorMax;
		public Gradient gradient;
		public Color color { get => colorMax; set => colorMin = colorMax = value; }
		public MinMaxGradient(Color color) : this() { colorMin = colorMax = color; }
		public MinMaxGradient(Gradient gradient) : this() { this.gradient = gradient; }
		public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
	}

	public sealed class ParticleSystem : Component
	{
		// Module state, kept on the system; the module structs are views onto it, like Unity's.
		float duration = 5f, startLifetime = 5f;
		bool looping = true, playOnAwake = true, emissionOn = true;
		MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
		MinMaxGradient colorOverLifetimeValue = new MinMaxGradient(new Gradient());
		MinMaxCurve rateOverDistanceValue = 0f;

		[NonSerialized] bool played, playing;
		[NonSerialized] float startTime, stopTime = float.PositiveInfinity, emissionOffAt = float.PositiveInfinity, clearedAt = float.NegativeInfinity;

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public bool loop { get => ps.looping; set => ps.looping = value; }
			public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			// Switching emission off ends emission now; particles already out live on.
			public bool enabled
			{
				get => ps.emissionOn;
				set
				{
					if (value == ps.emissionOn) return;
					ps.emissionOn = value;
					ps.emissionOffAt = value ? float.PositiveInfinity : Time.time;
				}
			}
			public MinMaxCurve rateOverDistance { get => ps.rateOverDistanceValue; set => ps.rateOverDistanceValue = value; }
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient color { get => ps.colorOverLifetimeValue; set => ps.colorOverLifetimeValue = value; }
		}

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		// Plays when its object turns on; turning off stops and clears it.
		internal override void EngineActivated() { if (playOnAwake) Play(); }
		internal override void EngineDeactivated() { Stop(); clearedAt = Time.time; }

		// Emission ends at the first of: the end of a non-looping run, Stop, emission switched off.
		float EmitEnd()
		{
			float end = looping ? float.PositiveInfinity : startTime + duration;
			return Math.Min(end, Math.Min(stopTime, emissionOffAt));
		}
		bool AliveSelf()
		{
			if (!played) return false;
			float now = Time.time, end = EmitEnd();
			if (now < end) return true;
			return end > clearedAt && now < end + startLifetime;
		}

		public bool isPlaying => playing && AliveSelf();

		// Still emitting, or particles still alive, here or in a child system.
		public bool IsAlive()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
				if (ps.AliveSelf()) return true;
			return false;
		}

		void Play()
		{
			if (playing && Time.time < EmitEnd()) return;
			played = playing = true;
			startTime = Time.time;
			stopTime = float.PositiveInfinity;
			if (emissionOn) emissionOffAt = float.PositiveInfinity;
		}

		// Stops emitting, here and in child systems; particles already out live on.
		public void Stop()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps.playing) ps.stopTime = Math.Min(Time.time, ps.EmitEnd());
				ps.playing = false;
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
