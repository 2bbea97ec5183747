using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// Base of every screen and popup shown by TinyUI. TinyUI drives the life cycle: SetContent, Init,
/// TransInCR (TransitioningIn, then Focused, or Unfocused while another UI is over it), Tick each
/// frame while shown, and on Close TransOutCR (TransitioningOut), Cleanup, OnClosed (Hidden). The object is kept and reused the next time it is shown.
/// </summary>
public class UIBase : MonoBehaviour
{
	/// <summary>
	/// The display states by the names some screens use.
	/// </summary>
	public static class State
	{
		public const DisplayState Active = DisplayState.Focused;
	}

	[NonSerialized] public DisplayState state = DisplayState.Hidden;
	[NonSerialized] public bool hasFocus;
	[NonSerialized] public bool inServerRequest;
	[NonSerialized] public object content;

	/// <summary>
	/// Escape closes the top UI only when this is set and CanCloseWithEscape agrees.
	/// </summary>
	public bool closeWithEscape = false;

	/// <summary>
	/// Seconds taken by the fade and move helpers.
	/// </summary>
	public float windowTransSpeed = 0.2f;

	/// <summary>
	/// Size of the UI's touch area in local units.
	/// </summary>
	[NonSerialized] public Vector2 dimensions;

	UIPanel _panel;
	public UIPanel panel
	{
		get
		{
			if (_panel == null)
			{
				_panel = GetComponent<UIPanel>();
			}
			return _panel;
		}
	}

	/// <summary>
	/// Set by TinyUI when the UI is shown over the others instead of replacing them.
	/// </summary>
	public virtual bool IsPopup
	{
		get { return GetType().Name.StartsWith("Popup"); }
	}

	readonly Dictionary<Transform, Vector3> _movedHomes = new Dictionary<Transform, Vector3>();

	public virtual void SetContent(object content = null)
	{
		this.content = content;
	}

	public virtual void Init()
	{
	}

	public virtual void Tick(float dt)
	{
	}

	public virtual void Cleanup()
	{
	}

	public virtual IEnumerator TransInCR()
	{
		yield return null;
	}

	public virtual IEnumerator TransOutCR()
	{
		yield return null;
	}

	/// <summary>
	/// Runs after the UI has transitioned out and left the stack.
	/// </summary>
	public virtual void OnClosed()
	{
	}

	public virtual void OnGainFocus()
	{
	}

	public virtual void OnLoseFocus()
	{
	}

	public virtual void OnScreenSizeChange()
	{
	}

	public virtual void LocalizationChanged(eTinyLocLanguage newLanguage)
	{
	}

	public virtual bool CanCloseWithEscape()
	{
		return closeWithEscape;
	}

	public void SetFocus(bool focus)
	{
		if (hasFocus == focus)
		{
			return;
		}
		hasFocus = focus;
		if (state == DisplayState.Focused || state == DisplayState.Unfocused)
		{
			state = focus ? DisplayState.Focused : DisplayState.Unfocused;
		}
		if (focus)
		{
			OnGainFocus();
		}
		else
		{
			OnLoseFocus();
		}
	}

	public void Close()
	{
		TinyUI.Close(this);
	}

	/// <summary>
	/// Flashes every widget under the target (a white flash without args).
	/// </summary>
	public void FullFlash(Transform target, TinySprite.HighlightArgs args = null)
	{
		if (target == null)
		{
			return;
		}
		TinySprite.HighlightArgs flash = args ?? new TinySprite.HighlightArgs();
		TinySprite.Init(target.GetComponentsInChildren<UIWidget>()).RunFuncOnAll(s => s.Highlight(flash));
	}

	#region Transition helpers

	public IEnumerator FadeInCR(UIWidget widget, float to = 1f, float from = 0f, Action onFinished = null)
	{
		return TinyCR.Fade(a => widget.alpha = a, from, to, windowTransSpeed, TinyUI.curves.transIn, 0f, onFinished);
	}

	public IEnumerator FadeInCR(UIPanel panel, float to = 1f, float from = 0f, Action onFinished = null)
	{
		return TinyCR.Fade(a => panel.alpha = a, from, to, windowTransSpeed, TinyUI.curves.transIn, 0f, onFinished);
	}

	public IEnumerator FadeOutCR(UIWidget widget, float to = 0f, Action onFinished = null)
	{
		return TinyCR.Fade(a => widget.alpha = a, widget.alpha, to, windowTransSpeed, TinyUI.curves.transOut, 0f, onFinished);
	}

	public IEnumerator FadeOutCR(UIPanel panel, float to = 0f, Action onFinished = null)
	{
		return TinyCR.Fade(a => panel.alpha = a, panel.alpha, to, windowTransSpeed, TinyUI.curves.transOut, 0f, onFinished);
	}

	/// <summary>
	/// Slides the transform up from below the screen to where it sits in the prefab.
	/// </summary>
	public IEnumerator MoveInCR(Transform t)
	{
		Vector3 home = MovedHome(t);
		Vector3 hidden = home.AddY(-TinyUI.cachedSize.y);
		return TinyCR.Move(t, hidden, home, windowTransSpeed, TinyUI.curves.transIn);
	}

	/// <summary>
	/// Slides the transform down out of the screen.
	/// </summary>
	public IEnumerator MoveOutCR(Transform t)
	{
		Vector3 home = MovedHome(t);
		Vector3 hidden = home.AddY(-TinyUI.cachedSize.y);
		return TinyCR.Move(t, t.localPosition, hidden, windowTransSpeed, TinyUI.curves.transOut);
	}

	Vector3 MovedHome(Transform t)
	{
		Vector3 home;
		if (!_movedHomes.TryGetValue(t, out home))
		{
			home = t.localPosition;
			_movedHomes[t] = home;
		}
		return home;
	}

	#endregion
}
