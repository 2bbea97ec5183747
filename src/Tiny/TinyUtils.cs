using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Data files on the device: objects saved as JSON (optionally Base64-wrapped) at a full path,
/// normally under Application.persistentDataPath.
/// </summary>
public static class TinyUtils
{
	/// <summary>
	/// The object stored in the file, or null when there is none or it cannot be read.
	/// </summary>
	public static T LoadDataFile<T>(string path, bool encoded = false) where T : class
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return null;
		}
		try
		{
			string text = File.ReadAllText(path);
			if (encoded)
			{
				text = Encoding.UTF8.GetString(Convert.FromBase64String(text));
			}
			return JsonUtility.FromJson<T>(text);
		}
		catch (Exception ex)
		{
			Debug.LogWarning("[TinyUtils] Could not read " + path + ": " + ex.Message);
			return null;
		}
	}

	public static void SaveDataFile<T>(string path, T data, bool encoded = false, bool prettyPrint = false)
	{
		string text = JsonUtility.ToJson(data, prettyPrint);
		if (encoded)
		{
			text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}
		string dir = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dir))
		{
			Directory.CreateDirectory(dir);
		}
		File.WriteAllText(path, text);
	}

	public static void DeleteDataFile(string path)
	{
		if (!string.IsNullOrEmpty(path) && File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
