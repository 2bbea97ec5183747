using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of inactive instances, one per pool name (the prefab's name unless given). Spawn hands
/// back a pooled instance when there is one and makes a new one otherwise; Despawn deactivates
/// the instance and keeps it under the pool root for the next Spawn of that pool.
/// </summary>
public static class TinyObjectPooling
{
	static readonly Dictionary<string, Stack<GameObject>> _pools = new Dictionary<string, Stack<GameObject>>();
	static readonly Dictionary<GameObject, string> _poolOf = new Dictionary<GameObject, string>();
	static Transform _poolRoot;

	static Transform PoolRoot
	{
		get
		{
			if (_poolRoot == null)
			{
				GameObject obj = new GameObject("TinyObjectPool");
				Object.DontDestroyOnLoad(obj);
				_poolRoot = obj.transform;
				// Pools made before a teardown hold destroyed objects.
				_pools.Clear();
				_poolOf.Clear();
			}
			return _poolRoot;
		}
	}

	public static GameObject Spawn(GameObject prefab, string poolName = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Transform parent = null)
	{
		if (prefab == null)
		{
			return null;
		}
		Transform poolRoot = PoolRoot;
		string key = poolName ?? prefab.name;
		GameObject obj = null;
		Stack<GameObject> pool;
		if (_pools.TryGetValue(key, out pool))
		{
			while (obj == null && pool.Count > 0)
			{
				obj = pool.Pop();
			}
		}
		if (obj == null)
		{
			obj = Object.Instantiate(prefab, position, rotation, parent);
			_poolOf[obj] = key;
		}
		else
		{
			obj.transform.SetParent(parent, false);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
		}
		return obj;
	}

	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation = default(Quaternion), Transform parent = null) where T : Component
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Spawn(prefab.gameObject, null, position, rotation, parent);
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// Returns the object to its pool: the pool it was spawned from, or the named one.
	/// </summary>
	public static void Despawn(GameObject obj, string poolName = null)
	{
		if (obj == null)
		{
			return;
		}
		Transform poolRoot = PoolRoot;
		string key;
		if (!_poolOf.TryGetValue(obj, out key))
		{
			key = poolName ?? obj.name;
			_poolOf[obj] = key;
		}
		Stack<GameObject> pool;
		if (!_pools.TryGetValue(key, out pool))
		{
			pool = new Stack<GameObject>();
			_pools[key] = pool;
		}
		if (pool.Contains(obj))
		{
			return;
		}
		obj.SetActive(false);
		obj.transform.SetParent(poolRoot, false);
		pool.Push(obj);
	}

	public static void Despawn(Component cmp, string poolName = null)
	{
		if (cmp == null)
		{
			return;
		}
		Despawn(cmp.gameObject, poolName);
	}
}
