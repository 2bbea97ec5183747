// Part of the stand-in for Unity's engine: Object with Unity's null rules, Instantiate and Destroy.
using System;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		[NonSerialized] int instanceId = System.Threading.Interlocked.Increment(ref nextId);
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string objectName = "";

		public virtual string name { get => objectName; set => objectName = value ?? ""; }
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

		// Takes effect at the end of the current frame.
		public static void Destroy(Object obj)
		{
			if (IsAlive(obj)) PlayerLoop.QueueDestroy(obj);
		}
		/// <summary>
		/// The body is empty here, whereas Unity moves the object into a scene that survives scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
	}
}
