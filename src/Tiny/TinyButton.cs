using System;
using UnityEngine;

/// <summary>
/// Makes its object a button: a touch delivered by NGUI's camera (OnPress, then OnClick) plays
/// the click sound, bulges the button and calls clickCallback. A button of a UI that does not
/// have the focus (one under a popup) ignores touches.
/// </summary>
public class TinyButton : MonoBehaviour
{
	[NonSerialized] public Action clickCallback;

	/// <summary>
	/// Sound played on click; 0 for none.
	/// </summary>
	public int clickSoundId;
	public bool bulgeOnClick = true;
	/// <summary>
	/// Skips the shrink while pressed (for full-screen dims).
	/// </summary>
	public bool ignoreOnPressFeedback;
	/// <summary>
	/// The caller plays the click sound itself.
	/// </summary>
	public bool playSoundDirectFromCode;

	[NonSerialized] public bool isEnabled = true;
	[NonSerialized] public bool pressed;

	BoxCollider2D _boxCollider;

	/// <summary>
	/// The collider touches land on.
	/// </summary>
	public BoxCollider2D boxCollider
	{
		get
		{
			if (_boxCollider == null)
			{
				_boxCollider = GetComponent<BoxCollider2D>();
			}
			return _boxCollider;
		}
	}

	const float PRESSED_SCALE = 0.95f;

	Vector3 _releasedScale = Vector3.one;
	TinySprite _highlight;

	/// <summary>
	/// Turns the button's touches (and its collider) on or off.
	/// </summary>
	public void EnableButton(bool enable)
	{
		isEnabled = enable;
		if (boxCollider != null)
		{
			boxCollider.enabled = enable;
		}
		if (!enable && pressed)
		{
			Release();
		}
	}

	bool AcceptsTouches()
	{
		if (!enabled || !isEnabled || !gameObject.activeInHierarchy)
		{
			return false;
		}
		UIBase owner = GetComponentInParent<UIBase>();
		if (owner != null && !TinyUI.IsOverlay(owner) && !owner.hasFocus && TinyUI.IsShowingPopup())
		{
			return false;
		}
		return true;
	}

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			TinyUI.RegisterUiPress();
			if (!AcceptsTouches())
			{
				return;
			}
			pressed = true;
			if (!ignoreOnPressFeedback)
			{
				_releasedScale = transform.localScale;
				transform.localScale = _releasedScale * PRESSED_SCALE;
			}
		}
		else if (pressed)
		{
			Release();
		}
	}

	void Release()
	{
		pressed = false;
		if (!ignoreOnPressFeedback)
		{
			transform.localScale = _releasedScale;
		}
	}

	void OnClick()
	{
		if (!AcceptsTouches())
		{
			return;
		}
		RunButtonCode();
	}

	/// <summary>
	/// Does what a click does: sound, bulge, callback.
	/// </summary>
	public void RunButtonCode()
	{
		if (clickSoundId != 0 && !playSoundDirectFromCode)
		{
			TinyAudio.PlaySound(TinyAudio.LookupSound, clickSoundId);
		}
		if (bulgeOnClick)
		{
			ButtonBulge();
		}
		clickCallback.SafeInvoke();
	}

	public void ButtonBulge()
	{
		TinyCR.Pop(transform, 0.1f, 0.1f);
	}

	/// <summary>
	/// Highlights the button's widget, if it has one.
	/// </summary>
	public void TryHighlight(TinySprite.HighlightArgs args)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null)
		{
			return;
		}
		if (_highlight == null || _highlight.widget != widget)
		{
			_highlight = new TinySprite();
			_highlight.Init(widget);
		}
		_highlight.Highlight(args);
	}
}
