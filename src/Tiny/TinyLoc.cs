using System;
using System.Collections.Generic;
using UnityEngine;

public enum eTinyLocLanguage
{
	English,
	French,
	German,
	Spanish,
	Portuguese,
	Italian,
	Russian,
	Japanese,
	Korean,
	Chinese
}

/// <summary>
/// A piece of a localized text to replace, such as "{QUESTNAME}", and what replaces it.
/// </summary>
[Serializable]
public class TinyLocSubStringToken
{
	public string subString;
	public string replacement;

	public TinyLocSubStringToken(string subString, string replacement)
	{
		this.subString = subString;
		this.replacement = replacement;
	}
}

/// <summary>
/// A localization token that applies from a value up, so a number can be put into words ("Fast"
/// from 2, "Very Fast" from 3).
/// </summary>
[Serializable]
public class ValueToken
{
	public float value;
	public string token;

	/// <summary>
	/// The text of the token with the highest threshold the value reaches (the lowest one when it
	/// reaches none).
	/// </summary>
	public static string GetText(ValueToken[] tokens, float value)
	{
		if (tokens == null || tokens.Length == 0)
		{
			return string.Empty;
		}
		ValueToken best = null;
		ValueToken lowest = tokens[0];
		for (int i = 0; i < tokens.Length; i++)
		{
			ValueToken t = tokens[i];
			if (t.value < lowest.value)
			{
				lowest = t;
			}
			if (t.value <= value && (best == null || t.value > best.value))
			{
				best = t;
			}
		}
		return TinyLoc.GetText((best ?? lowest).token);
	}
}

/// <summary>
/// Localized texts. Each language is a text file of "key=value" lines (Resources/Loc/Language.txt);
/// "\n" in a value is a line break and lines starting with '#' are comments.
/// A language without a file falls back to English, and a key without a text shows as "#key#".
/// </summary>
public static class TinyLoc
{
	public const eTinyLocLanguage DefaultLanguage = eTinyLocLanguage.English;
	const string LOC_PATH = "Loc";

	static Dictionary<string, string> _texts;
	static eTinyLocLanguage _currentLanguage = DefaultLanguage;

	/// <summary>
	/// Raised after a language has been loaded.
	/// </summary>
	public static event Action OnLanguageChanged;

	public static eTinyLocLanguage currentLanguage
	{
		get { return _currentLanguage; }
	}

	public static eTinyLocLanguage[] languages
	{
		get { return (eTinyLocLanguage[])Enum.GetValues(typeof(eTinyLocLanguage)); }
	}

	/// <summary>
	/// Loads the language's texts and makes it current; with notify the shown UIs are told so
	/// they can redraw.
	/// </summary>
	public static void LoadLanguage(eTinyLocLanguage language, bool notify = true)
	{
		string text = ReadLanguageFile(language);
		if (text == null && language != DefaultLanguage)
		{
			Debug.LogWarning("[TinyLoc] No texts for " + language + ", using " + DefaultLanguage);
			text = ReadLanguageFile(DefaultLanguage);
		}
		_texts = Parse(text ?? string.Empty);
		_currentLanguage = language;
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged();
		}
		if (notify)
		{
			TinyUI.LocalizationChanged(language);
		}
	}

	public static bool HasText(string key)
	{
		EnsureLoaded();
		return key != null && _texts.ContainsKey(key);
	}

	/// <summary>
	/// The text of the key in the current language, with each token's substring replaced.
	/// </summary>
	public static string GetText(string key, params TinyLocSubStringToken[] tokens)
	{
		EnsureLoaded();
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		string text;
		if (!_texts.TryGetValue(key, out text))
		{
			return "#" + key + "#";
		}
		if (tokens != null)
		{
			for (int i = 0; i < tokens.Length; i++)
			{
				if (tokens[i] != null && !string.IsNullOrEmpty(tokens[i].subString))
				{
					text = text.Replace(tokens[i].subString, tokens[i].replacement ?? string.Empty);
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Every key starting with the prefix, in order.
	/// </summary>
	public static List<string> GetTokensBeginningWith(string prefix)
	{
		EnsureLoaded();
		var keys = new List<string>();
		foreach (string key in _texts.Keys)
		{
			if (key.StartsWith(prefix, StringComparison.Ordinal))
			{
				keys.Add(key);
			}
		}
		keys.Sort(StringComparer.Ordinal);
		return keys;
	}

	static void EnsureLoaded()
	{
		if (_texts == null)
		{
			LoadLanguage(_currentLanguage, false);
		}
	}

	static string ReadLanguageFile(eTinyLocLanguage language)
	{
		TextAsset asset = Resources.Load<TextAsset>(LOC_PATH + "/" + language);
		return asset != null ? asset.text : null;
	}

	static Dictionary<string, string> Parse(string text)
	{
		var texts = new Dictionary<string, string>();
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq <= 0)
			{
				continue;
			}
			string key = line.Substring(0, eq).Trim();
			texts[key] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
		return texts;
	}
}
