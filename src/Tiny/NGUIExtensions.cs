using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The maker's helpers on NGUI's widgets, labels, sprites and scroll views.
/// </summary>
public static class NGUIExtensions
{
	/// <summary>
	/// Moves the value toward the target like a critically damped spring (as Mathf.SmoothDamp),
	/// keeping its speed in velocity between calls.
	/// </summary>
	public static float SmoothTo(this float current, float target, ref float velocity, float smoothTime)
	{
		float dt = Time.deltaTime;
		smoothTime = Mathf.Max(0.0001f, smoothTime);
		float omega = 2f / smoothTime;
		float x = omega * dt;
		float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
		float change = current - target;
		float temp = (velocity + omega * change) * dt;
		velocity = (velocity - omega * temp) * exp;
		float result = target + (change + temp) * exp;
		// Never overshoot the target.
		if ((target - current > 0f) == (result > target))
		{
			result = target;
			velocity = dt > 0f ? (result - target) / dt : 0f;
		}
		return result;
	}

	/// <summary>
	/// Lets the behind-fill (the part just lost) catch up smoothly with the fill.
	/// </summary>
	public static void SmoothFillMatch(this UIBasicSprite fill, UIBasicSprite behindFill, ref float velocity, float smoothTime)
	{
		if (fill == null || behindFill == null)
		{
			return;
		}
		if (behindFill.fillAmount <= fill.fillAmount)
		{
			behindFill.fillAmount = fill.fillAmount;
			velocity = 0f;
			return;
		}
		behindFill.fillAmount = SmoothTo(behindFill.fillAmount, fill.fillAmount, ref velocity, smoothTime);
	}

	/// <summary>
	/// Flashes the widget white and bumps its size; the returned coroutine ends with the flash.
	/// </summary>
	public static Coroutine FlashAndPop(this UIWidget widget, float flashTime = 0.2f, float popAmount = 0.2f)
	{
		if (widget == null)
		{
			return null;
		}
		TinySprite flash = new TinySprite();
		flash.Init(widget);
		flash.Highlight(Color.white, 1f, flashTime);
		TinyCR.Pop(widget.transform, flashTime, popAmount);
		return MonoBehaviorUtility.StartCR(WaitCR(flashTime));
	}

	static IEnumerator WaitCR(float time)
	{
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Counts the label's number up (or down) from one value to another.
	/// </summary>
	public static Coroutine CountUp(this UILabel label, int from, int to, float time, AnimationCurve curve = null)
	{
		if (label == null)
		{
			return null;
		}
		return MonoBehaviorUtility.StartCR(TinyCR.IntCounter(v => label.text = v.ToCommaString(), from, to, time, curve));
	}

	/// <summary>
	/// Stretches the widget over the whole screen.
	/// </summary>
	public static void SetMaxDimensions(this UIWidget widget)
	{
		TinyUI.SetMaxDimensions(widget);
	}

	/// <summary>
	/// The middle of the widget's bottom edge, in its parent's space.
	/// </summary>
	public static Vector3 GetMidBottom(this UIWidget widget)
	{
		Transform t = widget.transform;
		Vector3 p = t.localPosition;
		return new Vector3(p.x, p.y - widget.height * 0.5f * t.localScale.y, p.z);
	}

	/// <summary>
	/// The widget's rectangle in world space.
	/// </summary>
	public static Bounds GetWorldBounds(this UIWidget widget)
	{
		Transform t = widget.transform;
		Vector3 a = t.TransformPoint(new Vector3(-widget.width * 0.5f, -widget.height * 0.5f, 0f));
		Vector3 b = t.TransformPoint(new Vector3(widget.width * 0.5f, widget.height * 0.5f, 0f));
		Bounds bounds = new Bounds(a, Vector3.zero);
		bounds.Encapsulate(b);
		return bounds;
	}

	/// <summary>
	/// Before a scroll view's list is filled: stops it and puts it back at the start.
	/// </summary>
	public static void BeforePopulate(this UIScrollView scrollView, UIWidget dragArea = null, BoxCollider2D dragCollider = null)
	{
		if (scrollView == null)
		{
			return;
		}
		scrollView.enabled = false;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// After the list is filled: lays the grid out, stretches the drag area (widget and collider)
	/// over the content so a drag anywhere on it scrolls, and lets the view scroll again from the
	/// start.
	/// </summary>
	public static void AfterPopulate(this UIScrollView scrollView, UIGrid grid = null, UIWidget dragArea = null, BoxCollider2D dragCollider = null)
	{
		if (scrollView == null)
		{
			return;
		}
		if (grid != null)
		{
			grid.Reposition();
			if (dragArea != null || dragCollider != null)
			{
				Bounds content = NGUIMath.CalculateRelativeWidgetBounds(grid.transform);
				int w = Mathf.CeilToInt(content.size.x);
				int h = Mathf.CeilToInt(content.size.y);
				if (dragArea != null)
				{
					dragArea.SetDimensions(Mathf.Max(w, dragArea.width), Mathf.Max(h, dragArea.height));
				}
				if (dragCollider != null)
				{
					dragCollider.size = new Vector2(Mathf.Max(w, dragCollider.size.x), Mathf.Max(h, dragCollider.size.y));
				}
			}
		}
		scrollView.enabled = true;
		scrollView.ResetPosition();
		scrollView.RestrictWithinBounds(true);
	}
}
