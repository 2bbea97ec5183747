using System;
using System.Collections;
using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// Small tween coroutines. Each waits its delay, then runs over the given time in game seconds,
/// shaping its progress with the curve (linear without one), and ends exactly on the final value.
/// </summary>
public static class TinyCR
{
	static float Shape(AnimationCurve curve, float t)
	{
		return curve != null ? curve.Evaluate(t) : t;
	}

	/// <summary>
	/// Feeds the setter the shaped progress from 0 to 1.
	/// </summary>
	static IEnumerator Tween(Action<float> onProgress, float time, AnimationCurve curve, float delay, Action onFinished, bool realTime = false)
	{
		if (delay > 0f)
		{
			yield return realTime ? (object)new WaitForSecondsRealtime(delay) : new WaitForSeconds(delay);
		}
		float elapsed = 0f;
		while (elapsed < time)
		{
			onProgress(Shape(curve, elapsed / time));
			yield return null;
			elapsed += realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		}
		onProgress(Shape(curve, 1f));
		onFinished.SafeInvoke();
	}

	public static IEnumerator Fade(Action<float> setAlpha, float from, float to, float time, AnimationCurve hint = null, float delay = 0f, Action onFinished = null)
	{
		return Tween(t => setAlpha(Mathf.LerpUnclamped(from, to, t)), time, hint, delay, onFinished);
	}

	/// <summary>
	/// With realTime the count runs in real seconds, unaffected by the time scale.
	/// </summary>
	public static IEnumerator FloatCounter(Action<float> onValue, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action onFinished = null, bool realTime = false)
	{
		return Tween(t => onValue(Mathf.LerpUnclamped(from, to, t)), time, curve, delay, onFinished, realTime);
	}

	/// <summary>
	/// Counts in whole steps: the callback runs only when the rounded value changes.
	/// </summary>
	public static IEnumerator IntCounter(Action<int> onValue, int from, int to, float time, AnimationCurve curve = null, float delay = 0f, Action onFinished = null)
	{
		int last = int.MinValue;
		return Tween(t =>
		{
			int val = Mathf.RoundToInt(Mathf.LerpUnclamped(from, to, t));
			if (val != last)
			{
				last = val;
				onValue(val);
			}
		}, time, curve, delay, onFinished);
	}

	/// <summary>
	/// Moves the transform between two positions, local ones unless world is set.
	/// </summary>
	public static IEnumerator Move(Transform t, Vector3 from, Vector3 to, float time, AnimationCurve curve = null, bool world = false, float delay = 0f, Action onFinished = null)
	{
		return Tween(p =>
		{
			Vector3 pos = Vector3.LerpUnclamped(from, to, p);
			if (world)
			{
				t.position = pos;
			}
			else
			{
				t.localPosition = pos;
			}
		}, time, curve, delay, onFinished);
	}

	/// <summary>
	/// Moves the transform in world space from where it is to a target asked for every frame, so
	/// it follows a target that moves.
	/// </summary>
	public static IEnumerator MoveItWorld(Transform t, Func<Vector3> target, float time, float delay = 0f, AnimationCurve curve = null, Action onFinished = null)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		Vector3 from = t.position;
		float elapsed = 0f;
		while (elapsed < time)
		{
			t.position = Vector3.LerpUnclamped(from, target(), Shape(curve, elapsed / time));
			yield return null;
			elapsed += Time.deltaTime;
		}
		t.position = target();
		onFinished.SafeInvoke();
	}

	/// <summary>
	/// Scales the transform between two scales. With resetAfter the start scale is put back at
	/// the end; with setStart the start scale is applied before the delay.
	/// </summary>
	public static IEnumerator Scale(Transform t, Vector3 from, Vector3 to, float time, AnimationCurve curve = null, bool resetAfter = false, float delay = 0f, bool setStart = true, Action onFinished = null)
	{
		if (setStart)
		{
			t.localScale = from;
		}
		yield return Tween(p => t.localScale = Vector3.LerpUnclamped(from, to, p), time, curve, delay, null);
		if (resetAfter)
		{
			t.localScale = from;
		}
		onFinished.SafeInvoke();
	}

	/// <summary>
	/// Grows the transform from one scale to another over half the time and back over the other
	/// half.
	/// </summary>
	public static IEnumerator Bulge(Transform t, Vector3 from, Vector3 to, float time, AnimationCurve curveOut = null, AnimationCurve curveIn = null, float delay = 0f, Action onFinished = null)
	{
		float half = time * 0.5f;
		yield return Tween(p => t.localScale = Vector3.LerpUnclamped(from, to, p), half, curveOut, delay, null);
		yield return Tween(p => t.localScale = Vector3.LerpUnclamped(to, from, p), half, curveIn, 0f, null);
		onFinished.SafeInvoke();
	}

	/// <summary>
	/// Starts a quick bump of the transform's scale by the amount (0.1 is 10% bigger at the peak),
	/// back to one after the time.
	/// </summary>
	public static Coroutine Pop(Transform t, float time = 0.2f, float amount = 0.2f)
	{
		if (t == null)
		{
			return null;
		}
		return MonoBehaviorUtility.StartCR(Bulge(t, Vector3.one, Vector3.one * (1f + amount), time));
	}

	/// <summary>
	/// Starts filling a progress bar from one count to another out of the goal, writing
	/// "count/goal" to the label as it goes; onLabelChange runs each time the count shown changes.
	/// Without animate the bar and label are set at once.
	/// </summary>
	public static Coroutine FillEffect(float from, float to, float goal, UILabel label, UISprite fill, AnimationCurve curve = null, float time = 1f,
		eSoundFXType tickSound = eSoundFXType.None, Action onFinished = null, Action onLabelChange = null, bool animate = true)
	{
		Action<int> show = count =>
		{
			if (label != null)
			{
				label.text = count.ToCommaString() + "/" + goal.ToCommaString();
			}
			if (fill != null)
			{
				fill.fillAmount = goal > 0 ? Mathf.Clamp01(count / (float)goal) : 0f;
			}
		};
		if (!animate || Mathf.RoundToInt(from) == Mathf.RoundToInt(to))
		{
			show(Mathf.RoundToInt(to));
			onFinished.SafeInvoke();
			return null;
		}
		return MonoBehaviorUtility.StartCR(IntCounter(count =>
		{
			show(count);
			if (count != Mathf.RoundToInt(from))
			{
				if (tickSound != eSoundFXType.None)
				{
					TinyAudio.PlaySound(TinyAudio.LookupSound, (int)tickSound);
				}
				onLabelChange.SafeInvoke();
			}
		}, Mathf.RoundToInt(from), Mathf.RoundToInt(to), time, curve, 0f, onFinished));
	}
}
