// Part of the stand-in for Unity's engine: GameObject, its components and active state.
using System;
using System.Collections.Generic;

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

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// While PlayerLoop.buildingAssets is above zero, new objects become assets: they are
			// never added as scene roots, and SetActive and AddComponent raise no activation or
			// component-added callbacks for them. Unity has no such mode, since its constructor
			// always places the new object in the active scene.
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
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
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

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transformRef, includeInactive, l, true);
			return l.Count > 0 ? l[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(transformRef, includeInactive, l, false);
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
	}
}
