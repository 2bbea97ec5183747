using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Calls a delegate only when it is set.
/// </summary>
public static class TinyDelegateExtensions
{
	public static void SafeInvoke(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void SafeInvoke<T1>(this Action<T1> action, T1 a)
	{
		if (action != null)
		{
			action(a);
		}
	}

	public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 a, T2 b)
	{
		if (action != null)
		{
			action(a, b);
		}
	}

	public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 a, T2 b, T3 c)
	{
		if (action != null)
		{
			action(a, b, c);
		}
	}
}

/// <summary>
/// Strings, numbers shown as text, and times.
/// </summary>
public static class TinyStringExtensions
{
	public static readonly DateTime EpochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	/// <summary>
	/// The string without the last occurrence of the part ("a/b/" less "/" is "a/b").
	/// </summary>
	public static string RemoveLastOccurance(this string s, string part)
	{
		if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(part))
		{
			return s;
		}
		int index = s.LastIndexOf(part, StringComparison.Ordinal);
		return index < 0 ? s : s.Remove(index, part.Length);
	}

	public static DateTime UnixTimeSecondsToDateTime(this int unixSeconds)
	{
		return EpochTime.AddSeconds(unixSeconds);
	}

	public static DateTime UnixTimeSecondsToDateTime(this long unixSeconds)
	{
		return EpochTime.AddSeconds(unixSeconds);
	}

	/// <summary>
	/// Whole number with thousands separators: 2500 is "2,500".
	/// </summary>
	public static string ToCommaString(this int value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static string ToCommaString(this float value)
	{
		return Mathf.RoundToInt(value).ToCommaString();
	}

	public static string ToCommaString(this long value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static string ToCommaString(this uint value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	public static string ToCommaString(this ulong value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A time left in its two largest units: "2d 5h", "3h 12m", "4m 30s", "45s" (never negative).
	/// </summary>
	public static string ToHMSTimeLeftString(this TimeSpan span)
	{
		if (span.Ticks < 0)
		{
			span = TimeSpan.Zero;
		}
		if (span.Days > 0)
		{
			return span.Days + "d " + span.Hours + "h";
		}
		if (span.Hours > 0)
		{
			return span.Hours + "h " + span.Minutes + "m";
		}
		if (span.Minutes > 0)
		{
			return span.Minutes + "m " + span.Seconds + "s";
		}
		return span.Seconds + "s";
	}

	public static string ToHMSTimeLeftString(this double seconds)
	{
		return TimeSpan.FromSeconds(seconds).ToHMSTimeLeftString();
	}

	public static string ToHMSTimeLeftString(this int seconds)
	{
		return TimeSpan.FromSeconds(seconds).ToHMSTimeLeftString();
	}

	/// <summary>
	/// The localized text of the token with its {TIME} filled with the time left.
	/// </summary>
	public static string ToHMSTimeLeftStringLocalized(this TimeSpan span, string token)
	{
		return TinyLoc.GetText(token).Replace("{TIME}", span.ToHMSTimeLeftString());
	}

	/// <summary>
	/// The date as the player reads it: "Mar 5, 2026".
	/// </summary>
	public static string GetDateString(this DateTime date)
	{
		return date.ToString("MMM d, yyyy", CultureInfo.InvariantCulture);
	}
}

/// <summary>
/// Lists and arrays.
/// </summary>
public static class TinyCollectionExtensions
{
	/// <summary>True when some element answers the match.</summary>
	public static bool Contains<T>(this IEnumerable<T> items, Func<T, bool> match)
	{
		foreach (T item in items)
		{
			if (match(item))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs the function on each element (nulls skipped), stopping once stopWhen answers true.
	/// </summary>
	public static void RunFuncOnAll<T>(this IEnumerable<T> items, Action<T> func, Func<T, bool> stopWhen = null)
	{
		if (items == null || func == null)
		{
			return;
		}
		foreach (T item in items)
		{
			if (item == null)
			{
				continue;
			}
			func(item);
			if (stopWhen != null && stopWhen(item))
			{
				return;
			}
		}
	}

	public static void Foreach<T>(this IEnumerable<T> items, Action<T> func)
	{
		if (items == null || func == null)
		{
			return;
		}
		foreach (T item in items)
		{
			func(item);
		}
	}

	public static bool IsNullOrEmpty<T>(this ICollection<T> items)
	{
		return items == null || items.Count == 0;
	}

	public static bool IsEmpty<T>(this ICollection<T> items)
	{
		return items.Count == 0;
	}

	public static T RandElement<T>(this IList<T> items)
	{
		if (items == null || items.Count == 0)
		{
			return default(T);
		}
		return items[UnityEngine.Random.Range(0, items.Count)];
	}

	/// <summary>
	/// Removes and returns the last element.
	/// </summary>
	public static T Pop<T>(this List<T> items)
	{
		if (items.Count == 0)
		{
			return default(T);
		}
		T last = items[items.Count - 1];
		items.RemoveAt(items.Count - 1);
		return last;
	}

	/// <summary>
	/// Removes and returns the first element.
	/// </summary>
	public static T Dequeue<T>(this List<T> items)
	{
		if (items.Count == 0)
		{
			return default(T);
		}
		T first = items[0];
		items.RemoveAt(0);
		return first;
	}

	/// <summary>
	/// The first element that matches, or default.
	/// </summary>
	public static T FindElement<T>(this IList<T> items, Func<T, bool> match)
	{
		if (items != null)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (match(items[i]))
				{
					return items[i];
				}
			}
		}
		return default(T);
	}

	/// <summary>
	/// The element at the index clamped into the list (default for an empty list).
	/// </summary>
	public static T ClampedElement<T>(this IList<T> items, int index)
	{
		if (items == null || items.Count == 0)
		{
			return default(T);
		}
		return items[Mathf.Clamp(index, 0, items.Count - 1)];
	}

	public static T GetValueClampedAt<T>(this IList<T> items, int index)
	{
		return items.ClampedElement(index);
	}

	public static void Shuffle<T>(this IList<T> items)
	{
		for (int i = items.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = items[i];
			items[i] = items[j];
			items[j] = tmp;
		}
	}
}

/// <summary>
/// Transforms and game objects.
/// </summary>
public static class TinyTransformExtensions
{
	public static void SetActive(this Transform t, bool active)
	{
		if (t != null)
		{
			t.gameObject.SetActive(active);
		}
	}

	public static void SetActive(this Component c, bool active)
	{
		if (c != null)
		{
			c.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Sets the active state only when it differs.
	/// </summary>
	public static void SetActiveIfNot(this GameObject obj, bool active)
	{
		if (obj != null && obj.activeSelf != active)
		{
			obj.SetActive(active);
		}
	}

	public static void SetActiveIfNot(this Component c, bool active)
	{
		if (c != null)
		{
			c.gameObject.SetActiveIfNot(active);
		}
	}

	/// <summary>
	/// Enables or disables the behaviour only when that changes it.
	/// </summary>
	public static void SetEnabledIfNot(this Behaviour b, bool enabled)
	{
		if (b != null && b.enabled != enabled)
		{
			b.enabled = enabled;
		}
	}

	/// <summary>
	/// Turns the object off and on again, so its widgets and grids lay themselves out anew.
	/// </summary>
	public static void GoodOldDoubleToggle(this Transform t)
	{
		bool active = t.gameObject.activeSelf;
		t.gameObject.SetActive(!active);
		t.gameObject.SetActive(active);
	}

	/// <summary>
	/// Puts the local position, rotation and scale back to the identity.
	/// </summary>
	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static void SetLocalX(this Transform t, float x)
	{
		t.localPosition = t.localPosition.SetX(x);
	}

	public static void SetLocalY(this Transform t, float y)
	{
		t.localPosition = t.localPosition.SetY(y);
	}

	public static void IncLocalY(this Transform t, float dy)
	{
		t.localPosition = t.localPosition.AddY(dy);
	}

	public static void SetX(this Transform t, float x)
	{
		t.position = t.position.SetX(x);
	}

	public static void SetY(this Transform t, float y)
	{
		t.position = t.position.SetY(y);
	}

	/// <summary>
	/// The other transform's height in this transform's parent space.
	/// </summary>
	public static float LocalYRelativeTo(this Transform t, Transform other)
	{
		Vector3 world = other.position;
		return t.parent != null ? t.parent.InverseTransformPoint(world).y : world.y;
	}

	/// <summary>
	/// Gives the transform a quick bump in size.
	/// </summary>
	public static Coroutine Pop(this Transform t, float time = 0.2f, float amount = 0.2f)
	{
		return TinyCR.Pop(t, time, amount);
	}

	/// <summary>
	/// The child object of that name: among the direct children, or anywhere below with deep.
	/// </summary>
	public static GameObject GetChild(this GameObject obj, string name, bool deep = false)
	{
		if (obj == null)
		{
			return null;
		}
		Transform t = obj.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		if (deep)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject found = t.GetChild(i).gameObject.GetChild(name, true);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	public static GameObject GetFirstChild(this GameObject obj)
	{
		if (obj == null || obj.transform.childCount == 0)
		{
			return null;
		}
		return obj.transform.GetChild(0).gameObject;
	}
}

/// <summary>
/// Vectors, colors and bounds.
/// </summary>
public static class TinyVectorExtensions
{
	public static Vector3 SetX(this Vector3 v, float x) { v.x = x; return v; }
	public static Vector3 SetY(this Vector3 v, float y) { v.y = y; return v; }
	public static Vector3 SetZ(this Vector3 v, float z) { v.z = z; return v; }
	public static Vector2 SetX(this Vector2 v, float x) { v.x = x; return v; }
	public static Vector2 SetY(this Vector2 v, float y) { v.y = y; return v; }

	public static Vector3 AddX(this Vector3 v, float x) { v.x += x; return v; }
	public static Vector3 AddY(this Vector3 v, float y) { v.y += y; return v; }
	public static Vector2 AddX(this Vector2 v, float x) { v.x += x; return v; }
	public static Vector2 AddY(this Vector2 v, float y) { v.y += y; return v; }

	public static Vector3 ModY(this Vector3 v, float y) { v.y += y; return v; }
	public static Vector2 ModY(this Vector2 v, float y) { v.y += y; return v; }

	public static Vector3 AddOffset(this Vector3 v, Vector3 offset) { return v + offset; }
	public static Vector3 AddOffset(this Vector3 v, Vector2 offset) { return new Vector3(v.x + offset.x, v.y + offset.y, v.z); }
	public static Vector3 AddOffset(this Vector3 v, float x, float y, float z = 0f) { return new Vector3(v.x + x, v.y + y, v.z + z); }
	public static Vector2 AddOffset(this Vector2 v, Vector2 offset) { return v + offset; }
	public static Vector2 AddOffset(this Vector2 v, float x, float y) { return new Vector2(v.x + x, v.y + y); }

	public static Vector2 Vec2(this Vector3 v) { return new Vector2(v.x, v.y); }
	public static Vector2 xy(this Vector3 v) { return new Vector2(v.x, v.y); }

	/// <summary>
	/// The midpoint between the two points pushed sideways by the offset, its direction turned by
	/// the rotation in degrees: the control point of a curved path.
	/// </summary>
	public static Vector2 MidPointRandOffset(this Vector2 start, Vector2 end, float offset, float rotation)
	{
		Vector2 mid = (start + end) * 0.5f;
		Vector2 dir = end - start;
		if (dir.sqrMagnitude < 1e-8f)
		{
			dir = Vector2.right;
		}
		dir = dir / dir.magnitude;
		float rad = (90f + rotation) * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		Vector2 side = new Vector2(dir.x * cos - dir.y * sin, dir.x * sin + dir.y * cos);
		return mid + side * offset;
	}

	public static Color SetAlpha(this Color c, float a)
	{
		c.a = a;
		return c;
	}

	public static Bounds AddCenterOffset(this Bounds b, Vector3 offset)
	{
		b.center = b.center + offset;
		return b;
	}

	public static Vector3 ClampedPositionInBounds(this Bounds b, Vector3 position)
	{
		Vector3 min = b.min;
		Vector3 max = b.max;
		return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
	}

	public static Vector3 RandomPointWithinBounds(this Bounds b)
	{
		Vector3 min = b.min;
		Vector3 max = b.max;
		return new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z));
	}
}

/// <summary>
/// Renderers.
/// </summary>
public static class TinyRendererExtensions
{
	static MaterialPropertyBlock _block;

	/// <summary>
	/// Tints the renderer through its property block, leaving the shared material alone.
	/// </summary>
	public static void SetRendererTintColor(this Renderer renderer, Color color)
	{
		if (renderer == null)
		{
			return;
		}
		if (_block == null)
		{
			_block = new MaterialPropertyBlock();
		}
		renderer.GetPropertyBlock(_block);
		_block.SetColor("_Color", color);
		renderer.SetPropertyBlock(_block);
	}
}
