// Part of the stand-in for Unity's engine: MonoBehaviour, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int lastFrame = -1;
		// What the coroutine waits on: nothing (next frame), a time, another coroutine, an operation, the frame's end.
		internal float resumeAt = -1f;
		internal Coroutine waitFor;
		internal AsyncOperation waitOp;
		internal bool endOfFrame;
		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (gameObjectRef == null || !gameObjectRef.activeInHierarchy || gameObjectRef.isAsset)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine);
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = PlayerLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) PlayerLoop.Stop(routine); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in PlayerLoop.CoroutinesOf(this)) if (c.root == routine) PlayerLoop.Stop(c);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (var c in PlayerLoop.CoroutinesOf(this))
				if (c.root.GetType().Name.StartsWith("<" + methodName + ">")) PlayerLoop.Stop(c);
		}
		public void StopAllCoroutines()
		{
			foreach (var c in PlayerLoop.CoroutinesOf(this)) PlayerLoop.Stop(c);
		}

		public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => PlayerLoop.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);
		public bool IsInvoking() => PlayerLoop.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => PlayerLoop.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
