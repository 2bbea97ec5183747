// Part of the stand-in for Unity's engine: ParticleSystem with its modules; particles are counted in time, not drawn.
using System;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	[Serializable]
	public struct MinMaxCurve
	{
		public ParticleSystemCurveMode mode;
		public float constantMin, constantMax;
		public float constant { get => constantMax; set { constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
		public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; }
		public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
		public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
	}

	[Serializable]
	public struct MinMaxGradient
	{
		public ParticleSystemGradientMode mode;
		public Color colorMin, colorMax;
		public Gradient gradientMin, gradientMax;
		public Color color { get => colorMax; set { colorMax = value; mode = ParticleSystemGradientMode.Color; } }
		public Gradient gradient { get => gradientMax; set { gradientMax = value; mode = ParticleSystemGradientMode.Gradient; } }
		public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
		public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
		public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
		public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
	}

	public sealed class ParticleSystem : Component
	{
		// Module state, kept on the system; the module structs are views onto it like Unity's.
		float duration = 5f, startLifetimeValue = 5f;
		bool looping = true, playOnAwakeFlag = true, emissionOn = true, colorOverLifetimeOn;
		MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
		MinMaxGradient colorOverLifetimeValue = new MinMaxGradient(new Gradient());
		MinMaxCurve rateOverTimeValue = 10f, rateOverDistanceValue = 0f;

		[NonSerialized] bool played, playing;
		[NonSerialized] float startTime, stopTime = float.PositiveInfinity, emissionOffAt = float.PositiveInfinity, clearedAt = float.NegativeInfinity;

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public float duration { get => ps.duration; set => ps.duration = value; }
			public bool loop { get => ps.looping; set => ps.looping = value; }
			public bool playOnAwake { get => ps.playOnAwakeFlag; set => ps.playOnAwakeFlag = value; }
			public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value.constantMax; }
			public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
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
			public MinMaxCurve rateOverTime { get => ps.rateOverTimeValue; set => ps.rateOverTimeValue = value; }
			public MinMaxCurve rateOverDistance { get => ps.rateOverDistanceValue; set => ps.rateOverDistanceValue = value; }
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.colorOverLifetimeOn; set => ps.colorOverLifetimeOn = value; }
			public MinMaxGradient color { get => ps.colorOverLifetimeValue; set => ps.colorOverLifetimeValue = value; }
		}

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		internal override void EngineActivated() { if (playOnAwakeFlag) Play(false); }
		internal override void EngineDeactivated() { Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear); }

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
			return end > clearedAt && now < end + startLifetimeValue;
		}

		public bool isPlaying => playing && AliveSelf();
		public bool isEmitting => playing && Time.time < EmitEnd();
		public bool isStopped => !AliveSelf();

		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren)
		{
			if (AliveSelf()) return true;
			if (withChildren)
				foreach (var ps in GetComponentsInChildren<ParticleSystem>())
					if (ps != this && ps.AliveSelf()) return true;
			return false;
		}

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			if (!playing || Time.time >= EmitEnd())
			{
				played = playing = true;
				startTime = Time.time;
				stopTime = float.PositiveInfinity;
				if (emissionOn) emissionOffAt = float.PositiveInfinity;
			}
			if (withChildren) foreach (var ps in Children()) ps.Play(false);
		}

		public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			if (playing) stopTime = Math.Min(Time.time, EmitEnd());
			playing = false;
			if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) clearedAt = Time.time;
			if (withChildren) foreach (var ps in Children()) ps.Stop(false, stopBehavior);
		}

		public void Clear() => Clear(true);
		public void Clear(bool withChildren)
		{
			clearedAt = Time.time;
			if (withChildren) foreach (var ps in Children()) ps.Clear(false);
		}

		System.Collections.Generic.IEnumerable<ParticleSystem> Children()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) yield return ps;
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
