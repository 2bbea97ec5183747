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
/// answered as that prefab's component. Bundled assets come from the asset bundles kept in the
/// platform's bundle cache, once LoadInBundlesCR has loaded them.
/// </summary>
public static class TinyRes
{
	static readonly Dictionary<string, UnityEngine.Object> _cache = new Dictionary<string, UnityEngine.Object>();
	static readonly Dictionary<eAssetBundleType, AssetBundle> _bundles = new Dictionary<eAssetBundleType, AssetBundle>();

	public static void Initialize()
	{
		_cache.Clear();
		_bundles.Clear();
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

	public static T LoadResFromBundle<T>(eAssetBundleType bundleType, string name) where T : UnityEngine.Object
	{
		AssetBundle bundle;
		if (!_bundles.TryGetValue(bundleType, out bundle) || bundle == null)
		{
			Debug.LogError("[TinyRes] Bundle " + bundleType + " is not loaded, cannot load " + name);
			return null;
		}
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			GameObject prefab = bundle.LoadAsset<GameObject>(name);
			return prefab != null ? prefab.GetComponent(typeof(T)) as T : null;
		}
		return bundle.LoadAsset<T>(name);
	}

	/// <summary>
	/// Loads every bundle from the bundle cache, telling the caller of each as it arrives.
	/// </summary>
	public static IEnumerator LoadInBundlesCR(Action<eAssetBundleType> onBundleLoaded)
	{
		foreach (eAssetBundleType bundleType in Enum.GetValues(typeof(eAssetBundleType)))
		{
			if (!_bundles.ContainsKey(bundleType))
			{
				AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(TinyPlatform.BundleCachePath + "/" + bundleType);
				yield return request;
				if (request.assetBundle == null)
				{
					Debug.LogError("[TinyRes] Could not load bundle " + bundleType);
					continue;
				}
				_bundles[bundleType] = request.assetBundle;
			}
			onBundleLoaded.SafeInvoke(bundleType);
		}
	}
}
