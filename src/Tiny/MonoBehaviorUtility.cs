using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for static code on a hidden object that lives for the whole run (made again if
/// the scene was torn down).
/// </summary>
public class MonoBehaviorUtility : MonoBehaviour
{
	/// <summary>
	/// The frame's delta time, set by the main loop.
	/// </summary>
	public static float dt;

	static MonoBehaviorUtility _instance;

	public static MonoBehaviorUtility Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("MonoBehaviorUtility");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<MonoBehaviorUtility>();
			}
			return _instance;
		}
	}

	public static Coroutine StartCR(IEnumerator routine)
	{
		if (routine == null)
		{
			return null;
		}
		return Instance.StartCoroutine(routine);
	}

	public static void StopCR(Coroutine routine)
	{
		if (routine != null && _instance != null)
		{
			_instance.StopCoroutine(routine);
		}
	}

	public static void StopCR(ref Coroutine routine)
	{
		StopCR(routine);
		routine = null;
	}

	/// <summary>
	/// Calls the function once the delay (in seconds of game time) has passed.
	/// </summary>
	public static Coroutine DelayedFunction(Action function, float delay)
	{
		return StartCR(DelayedFunctionCR(function, delay));
	}

	static IEnumerator DelayedFunctionCR(Action function, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		function.SafeInvoke();
	}

	public static Coroutine RunNextFrame(Action function)
	{
		return StartCR(RunNextFrameCR(function));
	}

	static IEnumerator RunNextFrameCR(Action function)
	{
		yield return null;
		function.SafeInvoke();
	}
}
