using System;

/// <summary>
/// Messages from the Java side of an Android build, as "name:argument".
/// </summary>
public static class TinyPlugin
{
	public static event Action<string, string> OnMessage;

	public static void HandleJavaMessage(string message)
	{
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		int colon = message.IndexOf(':');
		string name = colon < 0 ? message : message.Substring(0, colon);
		string arg = colon < 0 ? string.Empty : message.Substring(colon + 1);
		UnityEngine.Debug.Log("[TinyPlugin] " + name + " " + arg);
		if (OnMessage != null)
		{
			OnMessage(name, arg);
		}
	}
}
