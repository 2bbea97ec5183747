// Part of the stand-in for Unity's engine: AnimationCurve and Gradient, evaluated from their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = new List<Keyframe>(keys);
			m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
		}

		public int length => m_Keys.Count;

		// Cubic Hermite between neighbouring keys; clamped to the end keys outside their range.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 0;
			while (m_Keys[i + 1].time < time) i++;
			Keyframe a = m_Keys[i], b = m_Keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * m0 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, t), new Keyframe(timeEnd, valueEnd, t, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		[SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_ColorKeys = Sorted(colorKeys, k => k.time);
			m_AlphaKeys = Sorted(alphaKeys, k => k.time);
		}

		static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			var l = new List<T>(keys ?? new T[0]);
			l.Sort((a, b) => time(a).CompareTo(time(b)));
			return l.ToArray();
		}

		/// <summary>
		/// Colours and alphas always blend linearly between neighbouring keys here, whereas Unity's
		/// Gradient also has a Fixed mode that holds each key's colour until the next key.
		/// </summary>
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (m_ColorKeys.Length > 0)
			{
				int i = Segment(m_ColorKeys.Length, k => m_ColorKeys[k].time, time, out float f);
				c = i + 1 < m_ColorKeys.Length ? Color.Lerp(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, f) : m_ColorKeys[i].color;
			}
			float a = 1f;
			if (m_AlphaKeys.Length > 0)
			{
				int i = Segment(m_AlphaKeys.Length, k => m_AlphaKeys[k].time, time, out float f);
				a = i + 1 < m_AlphaKeys.Length ? Mathf.Lerp(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, f) : m_AlphaKeys[i].alpha;
			}
			return new Color(c.r, c.g, c.b, a);
		}

		// Index of the key at or before the time, and how far toward the next key the time lies.
		static int Segment(int n, Func<int, float> time, float t, out float f)
		{
			f = 0f;
			if (t <= time(0)) return 0;
			if (t >= time(n - 1)) return n - 1;
			int i = 0;
			while (time(i + 1) < t) i++;
			float span = time(i + 1) - time(i);
			f = span > 0 ? (t - time(i)) / span : 1f;
			return i;
		}
	}
}
