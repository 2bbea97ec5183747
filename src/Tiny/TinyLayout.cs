using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quadratic Bezier curve through A, bent toward B, ending at C.
/// </summary>
public class TinyBezier2
{
	public Vector2 A;
	public Vector2 B;
	public Vector2 C;

	public TinyBezier2(Vector2 a, Vector2 b, Vector2 c)
	{
		A = a;
		B = b;
		C = c;
	}

	public Vector2 Evaluate(float t)
	{
		float u = 1f - t;
		return A * (u * u) + B * (2f * u * t) + C * (t * t);
	}
}

/// <summary>
/// A fixed set of items of which the first few are in use (visible) and the rest wait hidden.
/// </summary>
public class TinyClassStack<T> where T : class
{
	readonly List<T> _items = new List<T>();
	readonly List<bool> _wasVisible = new List<bool>();
	int _visibleCount;

	public int VisibleCount
	{
		get { return _visibleCount; }
	}

	public void Init(List<T> items, int visibleCount)
	{
		_items.Clear();
		_items.AddRange(items);
		_visibleCount = Mathf.Clamp(visibleCount, 0, _items.Count);
		_wasVisible.Clear();
		for (int i = 0; i < _items.Count; i++)
		{
			_wasVisible.Add(false);
		}
	}

	public T GetVisibleAtIndex(int index)
	{
		return index >= 0 && index < _visibleCount ? _items[index] : null;
	}

	public void RunFuncOnVisible(Action<T, int> func)
	{
		for (int i = 0; i < _visibleCount; i++)
		{
			func(_items[i], i);
		}
	}

	public void RunFuncOnHidden(Action<T> func)
	{
		for (int i = _visibleCount; i < _items.Count; i++)
		{
			func(_items[i]);
		}
	}

	/// <summary>
	/// Tells each visible item whether it shows now (and whether it just started to) and the
	/// bounds of its place.
	/// </summary>
	public void UpdateVisibility(List<bool> isVisible, List<Bounds> places, Action<int, bool, bool, Bounds, T> setVisibility)
	{
		for (int i = 0; i < _visibleCount; i++)
		{
			bool visible = isVisible != null && i < isVisible.Count && isVisible[i];
			Bounds place = places != null && i < places.Count ? places[i] : new Bounds();
			bool justBecameVisible = visible && !_wasVisible[i];
			_wasVisible[i] = visible;
			setVisibility(i, visible, justBecameVisible, place, _items[i]);
		}
	}
}

/// <summary>
/// A ring of places around this transform (the carousel of the princess skins). The selected
/// index is in front; places up to wrapAroundCount away on either side are visible.
/// </summary>
public class TinyCmpCycleGrid : MonoBehaviour
{
	public int divisions = 1;
	public int selectedIndex;
	public int wrapAroundCount = 2;
	public float radius = 3f;
	public float placeSize = 1.5f;
	public float transitionTime = 0.3f;

	[NonSerialized] public List<bool> isVisible = new List<bool>();
	[NonSerialized] public List<Bounds> finalDivisions = new List<Bounds>();
	[NonSerialized] public bool inTransition;

	/// <summary>
	/// The angle of the ring, in places (the selected index once settled).
	/// </summary>
	[NonSerialized] public float currentRotation;

	public void UpdateDivisions()
	{
		int count = Mathf.Max(1, divisions);
		if (!inTransition)
		{
			currentRotation = selectedIndex;
		}
		isVisible.Clear();
		finalDivisions.Clear();
		for (int i = 0; i < count; i++)
		{
			float offset = i - currentRotation;
			// The shortest way round the ring.
			offset -= Mathf.Round(offset / count) * count;
			float angle = offset / count * Mathf.PI * 2f;
			Vector3 local = new Vector3(Mathf.Sin(angle) * radius, 0f, radius - Mathf.Cos(angle) * radius);
			finalDivisions.Add(new Bounds(transform.TransformPoint(local), Vector3.one * placeSize));
			isVisible.Add(Mathf.Abs(offset) <= wrapAroundCount);
		}
	}

	/// <summary>
	/// Turns the ring until the index is in front.
	/// </summary>
	public IEnumerator TransitionCR(int index, Action onFinished = null)
	{
		inTransition = true;
		float from = currentRotation;
		yield return TinyCR.FloatCounter(v =>
		{
			currentRotation = v;
			UpdateDivisions();
		}, from, index, transitionTime, TinyUI.curves.transIn);
		selectedIndex = index;
		inTransition = false;
		UpdateDivisions();
		onFinished.SafeInvoke();
	}
}

/// <summary>
/// Lays out its active children one after another (down, or across when not vertical), each
/// taking the room its widgets need.
/// </summary>
public class TinyCmpGrid : MonoBehaviour
{
	public bool vertical = true;
	public float padding = 0f;

	public void Init()
	{
		float cursor = 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
			if (vertical)
			{
				child.localPosition = new Vector3(child.localPosition.x, -cursor - b.max.y, child.localPosition.z);
				cursor += b.size.y + padding;
			}
			else
			{
				child.localPosition = new Vector3(cursor - b.min.x, child.localPosition.y, child.localPosition.z);
				cursor += b.size.x + padding;
			}
		}
	}
}

/// <summary>
/// Scrolls the scroll view it is in so a child comes to the middle (or, in a vertical view, to the
/// top less a padding).
/// </summary>
public class TinyCenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public Action<GameObject> onCenter;
	[NonSerialized] public GameObject centeredObject;

	public void CenterOn(Transform target, float topPadding = 0f)
	{
		Center(target, topPadding, false);
	}

	public void InstaCenterOn(Transform target)
	{
		Center(target, 0f, true);
	}

	void Center(Transform target, float topPadding, bool instant)
	{
		if (target == null)
		{
			return;
		}
		centeredObject = target.gameObject;
		// The scroll view it is in, showing or not: one further up (the screen's) is not its to move.
		UIScrollView sv = null;
		for (Transform t = transform; t != null && sv == null; t = t.parent)
		{
			sv = t.GetComponent<UIScrollView>();
		}
		UIPanel panel = sv != null ? sv.panel : null;
		if (panel != null)
		{
			Transform pt = panel.transform;
			Vector3 p = pt.InverseTransformPoint(target.position);
			Vector2 center = new Vector2(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y);
			Vector3 offset;
			if (sv.movement == UIScrollView.Movement.Horizontal)
			{
				offset = new Vector3(p.x - center.x, 0f, 0f);
			}
			else
			{
				float top = center.y + panel.height * 0.5f - topPadding;
				float targetTop = p.y + NGUIMath.CalculateRelativeWidgetBounds(target).max.y;
				offset = new Vector3(0f, targetTop - top, 0f);
			}
			Vector3 goal = pt.localPosition - offset;
			if (instant)
			{
				pt.localPosition = goal;
				panel.clipOffset = panel.clipOffset + new Vector2(offset.x, offset.y);
			}
			else
			{
				SpringPanel.Begin(panel.gameObject, goal, springStrength);
			}
		}
		onCenter.SafeInvoke(centeredObject);
	}
}

/// <summary>
/// A tap on its object centers the scroll view on the grid cell the object is in.
/// </summary>
public class TinyCenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		UICenterOnChild center = GetComponentInParent<UICenterOnChild>();
		if (center != null)
		{
			center.CenterOn(CellUnder(center.transform));
			return;
		}
		TinyCenterOnChild tinyCenter = GetComponentInParent<TinyCenterOnChild>();
		if (tinyCenter != null)
		{
			tinyCenter.CenterOn(CellUnder(tinyCenter.transform));
		}
	}

	Transform CellUnder(Transform grid)
	{
		Transform t = transform;
		while (t.parent != null && t.parent != grid)
		{
			t = t.parent;
		}
		return t;
	}
}
