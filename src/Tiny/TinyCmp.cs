using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the small pooled UI components (Cmp*). Each class spawns its instances from one
/// prefab named after it through ObjFromPrefab, and its Destroy override returns them to the pool
/// named after it, where the next ObjFromPrefab finds them again.
/// </summary>
public class TinyCmp : MonoBehaviour
{
	public const string CMP_PATH = "Cmps";

	/// <summary>
	/// The depth each widget of the component had in its prefab, filled by the finder code, so
	/// SetDepthOffset can raise them all relative to that.
	/// </summary>
	protected Dictionary<UIWidget, int> _initialDepths = new Dictionary<UIWidget, int>();

	/// <summary>
	/// Spawns an instance of the component's prefab under the parent, reusing a pooled one when
	/// there is one. The prefab is loaded into the caller's field the first time.
	/// </summary>
	public static TinyCmp ObjFromPrefab(ref GameObject prefab, string cmpName, Transform parent)
	{
		if (prefab == null)
		{
			prefab = TinyRes.LoadRes<GameObject>(CMP_PATH + "/" + cmpName);
			if (prefab == null)
			{
				return null;
			}
		}
		GameObject obj = TinyObjectPooling.Spawn(prefab, cmpName, Vector3.zero, Quaternion.identity, parent);
		Transform t = obj.transform;
		if (parent != null)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
		}
		t.localScale = Vector3.one;
		return obj.GetComponent<TinyCmp>();
	}

	public static T ObjFromPrefab<T>(ref GameObject prefab, string cmpName, Transform parent) where T : TinyCmp
	{
		return ObjFromPrefab(ref prefab, cmpName, parent) as T;
	}

	/// <summary>
	/// Spawns the given number of instances and returns them all to their pool at once, so they
	/// are ready before the first time they are needed.
	/// </summary>
	public static void PreloadTinyCmps(Func<TinyCmp> spawn, int count)
	{
		var spawned = new List<TinyCmp>();
		for (int i = 0; i < count; i++)
		{
			TinyCmp cmp = spawn();
			if (cmp != null)
			{
				spawned.Add(cmp);
			}
		}
		CleanupTinyCmpList(spawned);
	}

	/// <summary>
	/// Destroys (returns to their pools) every component of the list and empties it.
	/// </summary>
	public static void CleanupTinyCmpList<T>(List<T> cmps) where T : TinyCmp
	{
		if (cmps == null)
		{
			return;
		}
		for (int i = 0; i < cmps.Count; i++)
		{
			if (cmps[i] != null)
			{
				cmps[i].Destroy();
			}
		}
		cmps.Clear();
	}

	/// <summary>
	/// Puts every recorded widget at its prefab depth plus the offset.
	/// </summary>
	public virtual void SetDepthOffset(int offset)
	{
		foreach (KeyValuePair<UIWidget, int> pair in _initialDepths)
		{
			if (pair.Key != null)
			{
				pair.Key.depth = pair.Value + offset;
			}
		}
	}

	/// <summary>
	/// Stops what the component runs and puts its widgets back at their prefab depths; the
	/// subclass then returns it to its pool.
	/// </summary>
	public virtual void Destroy()
	{
		StopAllCoroutines();
		SetDepthOffset(0);
	}
}
