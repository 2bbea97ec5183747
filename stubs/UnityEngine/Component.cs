// Part of the stand-in for Unity's engine: Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectRef;
		// Player-loop state, kept by PlayerLoop for MonoBehaviours.
		[NonSerialized] internal bool awoken, enableCalled, started, startQueued;

		// Engine components (not scripts) that react to their object turning on and off.
		internal virtual void EngineActivated() { }
		internal virtual void EngineDeactivated() { }

		public GameObject gameObject => gameObjectRef;
		public Transform transform => gameObjectRef?.transformRef;
		public override string name { get => gameObjectRef != null ? gameObjectRef.name : base.name; set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; } }
		public string tag { get => gameObjectRef.tag; set => gameObjectRef.tag = value; }
		public bool CompareTag(string t) => gameObjectRef.tag == t;

		public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
		public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
		public Component GetComponent(string type) => gameObjectRef.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => gameObjectRef.TryGetComponent(out component);
		public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => gameObjectRef.GetComponents(results);
		public Component[] GetComponents(Type type) => gameObjectRef.GetComponents(type);
		public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObjectRef.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) => gameObjectRef.GetComponentsInChildren(results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObjectRef.GetComponentsInChildren(includeInactive, results);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObjectRef.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectRef.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectRef.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectRef.BroadcastMessage(methodName, parameter, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectRef.SendMessageUpwards(methodName, value, options);
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && !destroyed && gameObjectRef != null && gameObjectRef.activeInHierarchy;
	}
}
