using System;
using UnityEngine;

public enum eLabelColorType
{
	White,
	Gold,
	RoyalYellow,
	PrincessPurple,
	Red,
	HurryUpHue
}

public enum eLabelStrokeType
{
	None,
	Black,
	Orange,
	Yellow
}

/// <summary>
/// Sits beside a UILabel: shows a localization token's text (again when the language changes)
/// and sets the label's color and stroke (its effect color) from the game's named styles.
/// </summary>
public class TinyLabel : MonoBehaviour
{
	[NonSerialized] public UILabel label;
	[NonSerialized] public eLabelColorType colorType = eLabelColorType.White;
	[NonSerialized] public eLabelStrokeType strokeType = eLabelStrokeType.None;
	[NonSerialized] public Color strokeColor = Color.black;

	string _token;

	UILabel Label
	{
		get
		{
			if (label == null)
			{
				label = GetComponent<UILabel>();
			}
			return label;
		}
	}

	/// <summary>
	/// The localization token the label shows; setting it shows its text.
	/// </summary>
	public string Token
	{
		get { return _token; }
		set
		{
			_token = value;
			Refresh();
		}
	}

	void OnEnable()
	{
		TinyLoc.OnLanguageChanged += Refresh;
		if (!string.IsNullOrEmpty(_token))
		{
			Refresh();
		}
	}

	void OnDisable()
	{
		TinyLoc.OnLanguageChanged -= Refresh;
	}

	void Refresh()
	{
		if (!string.IsNullOrEmpty(_token) && Label != null)
		{
			Label.text = TinyLoc.GetText(_token);
		}
	}

	public static Color GetColor(eLabelColorType type)
	{
		switch (type)
		{
			case eLabelColorType.Gold: return new Color(1f, 0.8f, 0.2f, 1f);
			case eLabelColorType.RoyalYellow: return new Color(1f, 0.87f, 0.28f, 1f);
			case eLabelColorType.PrincessPurple: return new Color(0.8f, 0.45f, 1f, 1f);
			case eLabelColorType.Red: return new Color(1f, 0.25f, 0.25f, 1f);
			case eLabelColorType.HurryUpHue: return new Color(1f, 0.45f, 0.2f, 1f);
			default: return Color.white;
		}
	}

	public static Color GetStrokeColor(eLabelStrokeType type)
	{
		switch (type)
		{
			case eLabelStrokeType.Orange: return new Color(0.85f, 0.4f, 0.05f, 1f);
			case eLabelStrokeType.Yellow: return new Color(0.9f, 0.75f, 0.1f, 1f);
			case eLabelStrokeType.Black: return Color.black;
			default: return new Color(0f, 0f, 0f, 0f);
		}
	}

	/// <summary>
	/// Sets the text color, keeping the label's alpha.
	/// </summary>
	public void SetColor(eLabelColorType type)
	{
		colorType = type;
		if (Label != null)
		{
			Label.color = GetColor(type).SetAlpha(Label.color.a);
		}
	}

	public void SetColorAndStroke(eLabelColorType type, eLabelStrokeType stroke)
	{
		SetColor(type);
		strokeType = stroke;
		strokeColor = GetStrokeColor(stroke);
		if (Label != null)
		{
			Label.effectColor = strokeColor;
		}
	}
}
