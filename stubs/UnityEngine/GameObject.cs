// Part of the stand-in for Unity's engine: GameObject, its components and active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformRef;
		bool activeSelfFlag = true;
		// Prefabs and objects under construction: no messages, not in the scene.
		internal bool isAsset;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = PlayerLoop.buildingAssets > 0;
			transformRef = new Transform();
			Attach(transformRef);
			if (!isAsset) PlayerLoop.AddRoot(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => transformRef;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy
		{
			get
			{
				for (var t = transformRef; t != null; t = t.parentRef)
					if (!t.gameObjectRef.activeSelfFlag) return false;
				return true;
			}
		}
		public bool isStatic { get; set; }

		public void SetActive(bool value)
		{
			if (value == activeSelfFlag) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (isAsset || destroyed || was == now) return;
			if (now) PlayerLoop.Activate(this);
			else PlayerLoop.Deactivate(this);
		}

		internal void Attach(Component c)
		{
			c.gameObjectRef = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(transformRef)) return transformRef;
				return ReplaceTransform(type);
			}
			var c = PlayerLoop.CreateComponent(type);
			Attach(c);
			if (!isAsset && activeInHierarchy) PlayerLoop.ComponentAdded(c);
			return c;
		}

		// A RectTransform takes the place of the plain Transform, keeping hierarchy and pose.
		Transform ReplaceTransform(Type type)
		{
			var old = transformRef;
			var t = (Transform)PlayerLoop.CreateComponent(type);
			t.gameObjectRef = this;
			t.CopyPoseFrom(old);
			t.parentRef = old.parentRef;
			if (t.parentRef != null) t.parentRef.children[t.parentRef.children.IndexOf(old)] = t;
			t.children.AddRange(old.children);
			foreach (var ch in t.children) ch.parentRef = t;
			old.children.Clear();
			old.destroyed = true;
			components[components.IndexOf(old)] = t;
			transformRef = t;
			return t;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in components) if (c is T t && !c.destroyed) results.Add(t);
		}
		public Component[] GetComponents(Type type)
		{
			var l = new List<Component>();
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) l.Add(c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transformRef, includeInactive, l, true);
			return l.Count > 0 ? l[0] : default;
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			var l = new List<Component>();
			CollectType(transformRef, type, includeInactive, l);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transformRef, includeInactive, l, false);
			return l.ToArray();
		}
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			Collect(transformRef, includeInactive, results, false);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var l = new List<Component>();
			CollectType(transformRef, type, includeInactive, l);
			return l.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> into, bool firstOnly)
		{
			if (!includeInactive && !t.gameObjectRef.activeInHierarchy) return;
			foreach (var c in t.gameObjectRef.components)
				if (c is T x && !c.destroyed) { into.Add(x); if (firstOnly) return; }
			foreach (var ch in t.children.ToArray())
			{
				if (!includeInactive && !ch.gameObjectRef.activeSelf) continue;
				Collect(ch, includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}
		static void CollectType(Transform t, Type type, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !t.gameObjectRef.activeInHierarchy) return;
			foreach (var c in t.gameObjectRef.components) if (type.IsInstanceOfType(c) && !c.destroyed) into.Add(c);
			foreach (var ch in t.children.ToArray()) CollectType(ch, type, includeInactive, into);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transformRef; t != null; t = t.parentRef)
			{
				if (!t.gameObjectRef.activeInHierarchy) continue;
				var c = t.gameObjectRef.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (var t = transformRef; t != null; t = t.parentRef)
				if (includeInactive || t.gameObjectRef.activeInHierarchy)
					foreach (var c in t.gameObjectRef.components) if (c is T x && !c.destroyed) l.Add(x);
			return l.ToArray();
		}

		public bool CompareTag(string t) => tag == t;

		// Calls the named method on every MonoBehaviour of this object that has it.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy && !isAsset) return;
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= PlayerLoop.CallMessage(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {methodName} has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var t in transformRef.AllBelow()) t.gameObjectRef.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = transformRef; t != null; t = t.parentRef) t.gameObjectRef.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			foreach (var g in PlayerLoop.AllGameObjects)
				if (g.activeInHierarchy && g.name == name) return g;
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var g in PlayerLoop.AllGameObjects)
				if (g.activeInHierarchy && g.tag == tag) return g;
			return null;
		}
	}
}
