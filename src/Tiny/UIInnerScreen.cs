using System;
using UnityEngine;

/// <summary>
/// One of the screens side by side inside a swiping screen (the main screen's home, team and
/// store). The owner ticks the centered one, and each frame SetVisibility turns off the others out
/// of view.
/// </summary>
public class UIInnerScreen : MonoBehaviour
{
	[NonSerialized] public int index;
	[NonSerialized] public bool initialized;
	[NonSerialized] public bool isVisible = true;

	public virtual void Init(bool initialInit = false)
	{
	}

	public virtual void Tick(float dt)
	{
	}

	/// <summary>
	/// The screen came to rest in the middle.
	/// </summary>
	public virtual void OnCentered()
	{
	}

	public virtual void OnLanguageChanged()
	{
	}

	/// <summary>
	/// Shows the screen while some of it is within the screen's width of the middle, and the
	/// centered one (which the owner ticks) also while it is still sliding into view.
	/// </summary>
	public virtual void SetVisibility()
	{
		Transform container = transform.parent != null ? transform.parent : transform;
		float width = TinyUI.ScreenSize.x;
		Vector3 local = TinyUI.root != null ? TinyUI.root.InverseTransformPoint(container.position) : container.localPosition;
		bool visible = Mathf.Abs(local.x) < width || this == PRIDALIN.ArenaStars.ScreenMain.selectedInnerScreen;
		if (visible != isVisible || gameObject.activeSelf != visible)
		{
			isVisible = visible;
			gameObject.SetActive(visible);
		}
	}
}
