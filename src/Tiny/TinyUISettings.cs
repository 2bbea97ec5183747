using System;
using UnityEngine;

/// <summary>
/// Layout settings of the UI: the design size the prefabs are laid out for, the padding of the
/// swiping inner screens, and the shared animation curves.
/// </summary>
[Serializable]
public class TinyUISettings
{
	public float designWidth = 720f;
	public float designHeight = 1280f;

	/// <summary>
	/// Extra width each inner screen gets on the sides, in UI units.
	/// </summary>
	public float innerScreenPadding = 40f;

	/// <summary>
	/// How far a swipe must go before the next inner screen is centered.
	/// </summary>
	public float nextPageThreshold = 100f;

	public TinyUICurves curves = new TinyUICurves();

	/// <summary>
	/// Width of the screen in UI units: the design height times the device's aspect ratio, never
	/// narrower than the design width.
	/// </summary>
	public float Width
	{
		get
		{
			if (Screen.height <= 0)
			{
				return designWidth;
			}
			return Mathf.Max(designWidth, designHeight * Screen.width / (float)Screen.height);
		}
	}

	public float Height
	{
		get { return designHeight; }
	}
}

/// <summary>
/// The easing curves shared by the UI's transitions, all running from 0 to 1 over a time of 1.
/// </summary>
[Serializable]
public class TinyUICurves
{
	public AnimationCurve transIn = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
	public AnimationCurve transOut = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
	public AnimationCurve fastToSlow = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
	public AnimationCurve reallyFastToSlow = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f), new Keyframe(1f, 1f, 0f, 0f));
	public AnimationCurve slowToFast = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 0f));
	public AnimationCurve hugeOverShoot = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f), new Keyframe(0.6f, 1.25f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
}
