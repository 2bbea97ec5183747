// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel, UITexture, UIAtlas): state the game sets and reads back; nothing is drawn.
using System;
using UnityEngine;

/// <summary>Something with a rectangle that may be anchored to another object's rectangle.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One edge of the rectangle: placed at <c>relative</c> (0 = target's left, 1 = its right) of the target's width, plus <c>absolute</c> pixels.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint { relative = 1f };

	public abstract float alpha { get; set; }

	/// <summary>The rectangle in its parent's space: x min, x max.</summary>
	internal abstract void GetLocalEdges(out float left, out float right);
	internal abstract void SetLocalEdges(float left, float right);

	/// <summary>Places the left and right edges from their anchors, when both have a target.</summary>
	public void ResetAndUpdateAnchors()
	{
		if (leftAnchor.target == null || rightAnchor.target == null || transform.parent == null)
			return;
		float left = EdgeFrom(leftAnchor), right = EdgeFrom(rightAnchor);
		SetLocalEdges(Mathf.Min(left, right), Mathf.Max(left, right));
	}

	float EdgeFrom(AnchorPoint anchor)
	{
		float tl = 0f, tr = 0f;
		UIRect rect = anchor.target.GetComponent<UIRect>();
		if (rect != null)
			rect.GetLocalEdges(out tl, out tr);
		// The target's edges are in the target's parent space; bring them into this rect's parent space.
		Transform space = anchor.target.parent;
		float l = NGUIMath.ToSpace(transform.parent, space, new Vector3(tl, 0f, 0f)).x;
		float r = NGUIMath.ToSpace(transform.parent, space, new Vector3(tr, 0f, 0f)).x;
		return Mathf.Lerp(l, r, anchor.relative) + anchor.absolute;
	}

	protected virtual void Update()
	{
		ResetAndUpdateAnchors();
	}
}

/// <summary>A rectangle with a colour, a draw depth and a size in pixels, centred on its transform.</summary>
public class UIWidget : UIRect
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public Color color { get => mColor; set => mColor = value; }

	public override float alpha
	{
		get => mColor.a;
		set { Color c = mColor; c.a = Mathf.Clamp01(value); mColor = c; }
	}

	public int depth { get => mDepth; set => mDepth = value; }

	public int width { get => mWidth; set => mWidth = Mathf.Max(2, value); }

	public int height { get => mHeight; set => mHeight = Mathf.Max(2, value); }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	bool mVisibleByAlpha = true;
	bool mVisibleByPanel = true;

	/// <summary>Whether its panel shows it and it is not faded out, as last worked out.</summary>
	public bool isVisible => mVisibleByAlpha && mVisibleByPanel;

	/// <summary>Records the widget's visibility; answers whether it changed.</summary>
	public bool UpdateVisibility(bool visibleByAlpha, bool visibleByPanel)
	{
		bool changed = mVisibleByAlpha != visibleByAlpha || mVisibleByPanel != visibleByPanel;
		mVisibleByAlpha = visibleByAlpha;
		mVisibleByPanel = visibleByPanel;
		return changed;
	}

	internal override void GetLocalEdges(out float left, out float right)
	{
		float half = mWidth * 0.5f * transform.localScale.x;
		left = transform.localPosition.x - half;
		right = transform.localPosition.x + half;
	}

	internal override void SetLocalEdges(float left, float right)
	{
		float sx = transform.localScale.x == 0f ? 1f : transform.localScale.x;
		width = Mathf.RoundToInt((right - left) / sx);
		Vector3 p = transform.localPosition;
		p.x = (left + right) * 0.5f;
		transform.localPosition = p;
	}
}

/// <summary>A widget that shows part of an image: filled along a direction, tinted by a gradient.</summary>
public class UIBasicSprite : UIWidget
{
	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial360,
	}

	[SerializeField] FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] float mFillAmount = 1f;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;

	public FillDirection fillDirection { get => mFillDirection; set => mFillDirection = value; }

	/// <summary>How much of the image shows, from 0 to 1.</summary>
	public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
}

/// <summary>A sprite taken by name from an atlas.</summary>
public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }

	public string spriteName { get => mSpriteName; set => mSpriteName = value; }
}

/// <summary>A set of sprites packed into one texture; sprites name the atlas they come from.</summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get => mTexture; set => mTexture = value; }
}

/// <summary>A widget showing text.</summary>
public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeFreely,
	}

	public enum Modifier
	{
		None,
		ToUppercase,
	}

	[SerializeField] string mText = string.Empty;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public Modifier modifier = Modifier.None;
	/// <summary>Whether [RRGGBB] colour codes in the text are read as colours rather than shown.</summary>
	public bool supportEncoding = true;
	/// <summary>The colour of the outline or shadow around the glyphs.</summary>
	public Color effectColor = Color.black;

	Func<string> mLocalizer;

	public string text
	{
		get => mText;
		set => mText = value ?? string.Empty;
	}

	/// <summary>Produces the text in the current language: run at once when set, and again on each OnLocalize message.</summary>
	public Func<string> localizer
	{
		get => mLocalizer;
		set
		{
			mLocalizer = value;
			OnLocalize();
		}
	}

	void OnLocalize()
	{
		if (mLocalizer != null)
			text = mLocalizer();
	}
}
