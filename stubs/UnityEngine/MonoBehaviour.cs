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
		// What the coroutine waits on: nothing (next frame), a time, another coroutine, the frame's end.
		internal float resumeAt = -1f;
		internal Coroutine waitFor;
		internal bool endOfFrame;
		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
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
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) PlayerLoop.Stop(routine); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in PlayerLoop.CoroutinesOf(this)) if (c.root == routine) PlayerLoop.Stop(c);
		}
		public void StopAllCoroutines()
		{
			foreach (var c in PlayerLoop.CoroutinesOf(this)) PlayerLoop.Stop(c);
		}

		public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);
	}
}
