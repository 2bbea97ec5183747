using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Effects on one widget: a highlight that flashes it toward a color and fades back, a grey-scale
/// look, and a circle mask. The effect is applied to the widget's color, measured from the color
/// it had when the effect started.
/// </summary>
public class TinySprite
{
	[Serializable]
	public class HighlightArgs
	{
		public Color color = Color.white;
		public float highlightMax = 1f;
		public float time = 0.2f;
		/// <summary>
		/// Shape of the highlight over its time; without one it rises to the maximum and falls
		/// back to nothing.
		/// </summary>
		public AnimationCurve curve;
	}

	public UIWidget widget;
	public float highlightAmount;
	public Color highlightColor = Color.white;
	public bool greyScale;
	public bool circleMask;

	Color _baseColor = Color.white;
	Coroutine _highlightCR;

	public Transform transform
	{
		get { return widget != null ? widget.transform : null; }
	}

	public void Init(UIWidget widget)
	{
		this.widget = widget;
		if (widget != null)
		{
			_baseColor = widget.color;
		}
		highlightAmount = 0f;
		greyScale = false;
	}

	public static TinySprite[] Init(UIWidget[] widgets)
	{
		if (widgets == null)
		{
			return new TinySprite[0];
		}
		TinySprite[] sprites = new TinySprite[widgets.Length];
		for (int i = 0; i < widgets.Length; i++)
		{
			sprites[i] = new TinySprite();
			sprites[i].Init(widgets[i]);
		}
		return sprites;
	}

	/// <summary>
	/// Starts the highlight (a new one replaces one running); the coroutine ends with it.
	/// </summary>
	public Coroutine Highlight(HighlightArgs args, Action onFinished = null, float startDelay = 0f)
	{
		if (args == null)
		{
			return null;
		}
		return Highlight(args.color, args.highlightMax, args.time, args.curve, onFinished, startDelay);
	}

	public Coroutine Highlight(Color color, float highlightMax, float time, AnimationCurve curve = null, Action onFinished = null, float startDelay = 0f)
	{
		if (widget == null)
		{
			return null;
		}
		if (_highlightCR != null)
		{
			MonoBehaviorUtility.StopCR(ref _highlightCR);
		}
		else
		{
			_baseColor = widget.color;
		}
		_highlightCR = MonoBehaviorUtility.StartCR(HighlightCR(color, highlightMax, time, curve, onFinished, startDelay));
		return _highlightCR;
	}

	IEnumerator HighlightCR(Color color, float highlightMax, float time, AnimationCurve curve, Action onFinished, float startDelay)
	{
		if (startDelay > 0f)
		{
			yield return new WaitForSeconds(startDelay);
		}
		highlightColor = color;
		float t = 0f;
		while (t < time)
		{
			float p = Mathf.Clamp01(t / time);
			float v = curve != null ? curve.Evaluate(p) : 1f - Mathf.Abs(p * 2f - 1f);
			highlightAmount = v * highlightMax;
			Apply();
			yield return null;
			t += Time.deltaTime;
		}
		_highlightCR = null;
		highlightAmount = 0f;
		Apply();
		onFinished.SafeInvoke();
	}

	public void ClearHighlight()
	{
		if (_highlightCR != null)
		{
			MonoBehaviorUtility.StopCR(ref _highlightCR);
		}
		highlightAmount = 0f;
		Apply();
	}

	public void UseGreyScale(bool grey)
	{
		if (widget == null)
		{
			return;
		}
		if (grey && !greyScale && highlightAmount <= 0f)
		{
			_baseColor = widget.color;
		}
		greyScale = grey;
		Apply();
	}

	public void UseCircleMask(bool mask)
	{
		circleMask = mask;
	}

	/// <summary>
	/// Puts the effects on the widget: grey scale first, then the highlight blended over it.
	/// </summary>
	public void Apply()
	{
		if (widget == null)
		{
			return;
		}
		Color c = _baseColor;
		if (greyScale)
		{
			float grey = c.r * 0.3f + c.g * 0.59f + c.b * 0.11f;
			c = new Color(grey, grey, grey, c.a);
		}
		if (highlightAmount > 0f)
		{
			c = Color.Lerp(c, highlightColor.SetAlpha(c.a), Mathf.Clamp01(highlightAmount));
		}
		widget.color = c;
	}
}
