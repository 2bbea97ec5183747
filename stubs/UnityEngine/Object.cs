// Part of the stand-in for Unity's engine: Object with Unity's null rules, Instantiate and Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		[NonSerialized] int instanceId = System.Threading.Interlocked.Increment(ref nextId);
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string objectName = "";
		[NonSerialized] public HideFlags hideFlags;

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
		public int GetInstanceID() => instanceId;
		public override string ToString() => destroyed ? "null" : $"{name} ({GetType().Name})";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => instanceId;

		static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return !IsAlive(b);
			if (ReferenceEquals(b, null)) return !IsAlive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => IsAlive(o);

		// Copy of an asset that is not a GameObject or Component (materials, meshes...).
		internal virtual Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.instanceId = System.Threading.Interlocked.Increment(ref nextId);
			copy.destroyed = copy.destroyQueued = false;
			copy.name = name + "(Clone)";
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);
		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);

		// Takes effect at the end of the current frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsAlive(obj)) return;
			if (t > 0f) PlayerLoop.QueueDestroy(obj, Time.time + t);
			else PlayerLoop.QueueDestroy(obj, -1f);
		}
		public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) PlayerLoop.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in PlayerLoop.FindLive(type, false)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in PlayerLoop.FindLive(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type) => new List<Object>(PlayerLoop.FindLive(type, false)).ToArray();
	}
}
