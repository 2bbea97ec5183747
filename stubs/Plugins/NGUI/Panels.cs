// Stand-in for NGUI's UIPanel, UIScrollView, UIDragScrollView and SpringPanel: clipped areas whose content is dragged and sprung into place.
using UnityEngine;

/// <summary>A clipped area: widgets under it show through the clip region, which moves with <c>clipOffset</c>.</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public int depth;
	public int sortingOrder;
	/// <summary>How far the clip region has been moved from its base, in the panel's space.</summary>
	public Vector2 clipOffset;
	/// <summary>Centre x, y and size z, w of the clip region in the panel's space; a zero size clips to the screen.</summary>
	public Vector4 baseClipRegion;

	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }

	public float width => baseClipRegion.z > 0f ? baseClipRegion.z : Screen.width;

	public float height => baseClipRegion.w > 0f ? baseClipRegion.w : Screen.height;

	/// <summary>Centre of the clip region as it now stands, in the panel's space.</summary>
	internal Vector2 clipCenter => new Vector2(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y);

	/// <summary>Sets the clip region: centred at (x, y), <paramref name="w"/> by <paramref name="h"/>.</summary>
	public void SetRect(float x, float y, float w, float h)
	{
		baseClipRegion = new Vector4(x, y, w, h);
	}

	/// <summary>The clip region's corners in the world: bottom left, top left, top right, bottom right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 c = clipCenter;
			float hw = width * 0.5f, hh = height * 0.5f;
			return new[]
			{
				NGUIMath.ToSpace(null, transform, new Vector3(c.x - hw, c.y - hh)),
				NGUIMath.ToSpace(null, transform, new Vector3(c.x - hw, c.y + hh)),
				NGUIMath.ToSpace(null, transform, new Vector3(c.x + hw, c.y + hh)),
				NGUIMath.ToSpace(null, transform, new Vector3(c.x + hw, c.y - hh)),
			};
		}
	}

	internal override void GetLocalEdges(out float left, out float right)
	{
		Vector2 c = clipCenter;
		left = transform.localPosition.x + c.x - width * 0.5f;
		right = transform.localPosition.x + c.x + width * 0.5f;
	}

	internal override void SetLocalEdges(float left, float right)
	{
		baseClipRegion.z = right - left;
		baseClipRegion.x = (left + right) * 0.5f - transform.localPosition.x - clipOffset.x;
	}

	/// <summary>Moves the panel by <paramref name="delta"/> in its parent's space while the clip region stays where it is on screen.</summary>
	internal void MoveContent(Vector3 delta)
	{
		transform.localPosition = transform.localPosition + delta;
		clipOffset = new Vector2(clipOffset.x - delta.x, clipOffset.y - delta.y);
	}
}

/// <summary>A panel whose content the player drags along one axis; it keeps the content inside the clip region.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;
	/// <summary>The spring strength used when content springs back inside the clip region.</summary>
	public float restrictStrength = 13f;

	bool mPressed;
	bool mDragStarted;

	public UIPanel panel => GetComponent<UIPanel>();

	/// <summary>The spring moving this panel, if one was ever started.</summary>
	public SpringPanel SpringPanel => GetComponent<SpringPanel>();

	/// <summary>True while a touch that has moved the content is held down.</summary>
	public bool isDragging => mPressed && mDragStarted;

	Vector3 AxisOnly(Vector3 v) => movement == Movement.Horizontal ? new Vector3(v.x, 0f, 0f) : new Vector3(0f, v.y, 0f);

	/// <summary>Puts the start of the content (its left edge, or its top edge when vertical) at the start of the clip region.</summary>
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null)
			return;
		StopSpring();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector2 c = p.clipCenter;
		Vector3 shift = movement == Movement.Horizontal
			? new Vector3(b.min.x - (c.x - p.width * 0.5f), 0f, 0f)
			: new Vector3(0f, b.max.y - (c.y + p.height * 0.5f), 0f);
		p.MoveContent(-shift);
	}

	/// <summary>Moves the content back so the clip region shows no space past its ends; at once when <paramref name="instant"/>, else by a spring. Answers whether it had to move.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null)
			return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector2 c = p.clipCenter;
		float shift;
		if (movement == Movement.Horizontal)
			shift = Overshoot(c.x - p.width * 0.5f, c.x + p.width * 0.5f, b.min.x, b.max.x, false);
		else
			shift = Overshoot(c.y - p.height * 0.5f, c.y + p.height * 0.5f, b.min.y, b.max.y, true);
		if (Mathf.Abs(shift) < 0.001f)
			return false;
		Vector3 delta = AxisOnly(new Vector3(shift, shift, 0f));
		if (instant)
		{
			StopSpring();
			p.MoveContent(delta);
		}
		else
			SpringPanel.Begin(gameObject, transform.localPosition + delta, restrictStrength);
		return true;
	}

	// How far the content must move so the view [vMin, vMax] lies within [cMin, cMax]; content shorter than the view keeps its start (left, or top when fromTop) at the view's start.
	static float Overshoot(float vMin, float vMax, float cMin, float cMax, bool fromTop)
	{
		if (cMax - cMin <= vMax - vMin)
			return fromTop ? vMax - cMax : vMin - cMin;
		if (vMin < cMin)
			return vMin - cMin;
		if (vMax > cMax)
			return vMax - cMax;
		return 0f;
	}

	void StopSpring()
	{
		SpringPanel sp = SpringPanel;
		if (sp != null)
			sp.enabled = false;
	}

	/// <summary>A touch on the content went down or up. On release after a drag the content is kept in bounds and a centring child list re-centres.</summary>
	public void Press(bool pressed)
	{
		if (!enabled)
			return;
		if (pressed)
		{
			StopSpring();
			mPressed = true;
			mDragStarted = false;
			return;
		}
		bool dragged = mPressed && mDragStarted;
		mPressed = false;
		mDragStarted = false;
		if (!dragged)
			return;
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null)
			center.Recenter();
		else
			RestrictWithinBounds(false);
	}

	/// <summary>The held touch moved by <paramref name="delta"/>: the content follows it along the scroll axis.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed || panel == null)
			return;
		mDragStarted = true;
		panel.MoveContent(AxisOnly(delta));
	}
}

/// <summary>Passes touches on its object to a scroll view, so dragging the object drags the list.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null)
			scrollView = GetComponentInParent<UIScrollView>();
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled)
			scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled)
			scrollView.Drag(delta);
	}
}

/// <summary>Moves a panel to a target position, fast at first and slower as it nears; stops and reports when it arrives.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	/// <summary>The higher, the quicker: the share of the remaining way covered per second grows with it.</summary>
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Starts (or re-aims) the spring on the panel object <paramref name="go"/>.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		float share = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = Vector3.Lerp(before, target, share);
		bool arrived = (after - target).magnitude < 0.1f;
		if (arrived)
			after = target;
		if (panel != null)
			panel.MoveContent(after - before);
		else
			transform.localPosition = after;
		if (arrived)
		{
			enabled = false;
			onFinished?.Invoke();
		}
	}
}
