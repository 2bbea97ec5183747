using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles the game's art is split into.
/// </summary>
public enum eAssetBundleType
{
	fx
}

/// <summary>
/// Loads resources by path, once each. A component type is loaded as the prefab at the path and
/// answered as that prefab's component. Bundled assets live under "Bundles/type/" and can be
/// loaded only once their bundle is in.
/// </summary>
public static class TinyRes
{
	const string BUNDLES_PATH = "Bundles";

	static readonly Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();
	static readonly HashSet<eAssetBundleType> _loadedBundles = new HashSet<eAssetBundleType>();

	public static void Initialize()
	{
		_cache.Clear();
		_loadedBundles.Clear();
	}

	public static T LoadRes<T>(string path) where T : UnityEngine.Object
	{
		string key = typeof(T).Name + ":" + path;
		UnityEngine.Object cached;
		if (_cache.TryGetValue(key, out cached) && cached != null)
		{
			return cached as T;
		}
		T res;
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			GameObject prefab = Resources.Load<GameObject>(path);
			res = prefab != null ? prefab.GetComponent(typeof(T)) as T : null;
		}
		else
		{
			res = Resources.Load<T>(path);
		}
		if (res == null)
		{
			Debug.LogWarning("[TinyRes] Missing resource " + path + " (" + typeof(T).Name + ")");
			return null;
		}
		_cache[key] = res;
		return res;
	}

	public static T LoadResFromBundle<T>(eAssetBundleType bundle, string name) where T : UnityEngine.Object
	{
		if (!_loadedBundles.Contains(bundle))
		{
			Debug.LogError("[TinyRes] Bundle " + bundle + " is not loaded, cannot load " + name);
			return null;
		}
		return LoadRes<T>(BUNDLES_PATH + "/" + bundle + "/" + name);
	}

	/// <summary>
	/// Brings every bundle in, one per frame, telling the caller of each as it arrives.
	/// </summary>
	public static IEnumerator LoadInBundlesCR(Action<eAssetBundleType> onBundleLoaded)
	{
		foreach (eAssetBundleType bundle in Enum.GetValues(typeof(eAssetBundleType)))
		{
			if (!_loadedBundles.Contains(bundle))
			{
				yield return null;
				_loadedBundles.Add(bundle);
			}
			onBundleLoaded.SafeInvoke(bundle);
		}
	}
}
