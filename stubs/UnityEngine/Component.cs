// Part of the stand-in for Unity's engine: Component and Behaviour.
using System;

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
		/// <summary>
		/// A component with no GameObject keeps and answers its own name in this stub, whereas in
		/// Unity a component always belongs to a GameObject and its name is always that object's
		/// name.
		/// </summary>
		public override string name { get => gameObjectRef != null ? gameObjectRef.name : base.name; set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; } }
		public string tag { get => gameObjectRef.tag; set => gameObjectRef.tag = value; }

		public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
		public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
		public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObjectRef.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObjectRef.SendMessage(methodName, null, options);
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
