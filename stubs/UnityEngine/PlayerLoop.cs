// Part of the stand-in for Unity's engine: the player loop (stand-in only; the start program and tests drive it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float fixedStep = 1f / 30f;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static double lastFrameAt;
		// Exceptions thrown by messages and coroutines; logged and kept, as Unity logs and goes on.
		public static readonly List<Exception> Errors = new List<Exception>();
		// Set by Quit (Application.Quit) or by the start program; Run and RunUntil stop.
		public static bool quitting;
		static bool quitSent;

		internal static int buildingAssets;
		internal static float levelLoadTime;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static int pendingNet;
		static readonly SemaphoreSlim netSignal = new SemaphoreSlim(0);

		class Invocation { public MonoBehaviour target; public string method; public float at; }

		// ---- frames ----

		public static void Frame()
		{
			// While a WWW request is in flight, a frame lasts up to fixedStep of real time, so game time keeps pace with the network.
			double wait = lastFrameAt + fixedStep - clock.Elapsed.TotalSeconds;
			if (wait > 0 && Volatile.Read(ref pendingNet) > 0) netSignal.Wait(TimeSpan.FromSeconds(wait));
			lastFrameAt = clock.Elapsed.TotalSeconds;
			while (netSignal.CurrentCount > 0) netSignal.Wait(0);
			Time.frameCount++;
			// Each frame advances game time by exactly fixedStep, however much real time passed,
			// whereas Unity measures deltaTime from the real length of the frame; with fixedStep
			// 1/30 and timeScale 0.5, deltaTime is 1/60 and Time.time grows by that much each
			// frame.
			Time.unscaledDeltaTime = fixedStep;
			Time.unscaledTime += fixedStep;
			Time.deltaTime = fixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			// No FixedUpdate or physics step runs anywhere in this loop, unlike Unity, which calls
			// FixedUpdate before Update.
			RunStarts();
			foreach (var b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Call(b, Messages.Of(b).Update);
			RunInvokes();
			StepCoroutines(false);
			RunStarts();
			foreach (var b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Call(b, Messages.Of(b).LateUpdate);
			// Cameras would draw here.
			foreach (var b in behaviours.ToArray())
				if (b.started && b.isActiveAndEnabled) Call(b, Messages.Of(b).OnRenderObject);
			StepCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - fixedStep * 0.5f;
			while (!quitting && Time.unscaledTime < end) Frame();
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds;
			while (!done())
			{
				if (quitting || Time.unscaledTime >= end) return false;
				Frame();
			}
			return true;
		}

		public static void Quit()
		{
			quitting = true;
			if (quitSent) return;
			quitSent = true;
			foreach (var b in behaviours.ToArray()) if (!b.destroyed) Call(b, Messages.Of(b).OnApplicationQuit);
		}

		public static void Pause(bool paused)
		{
			foreach (var b in behaviours.ToArray())
			{
				if (b.destroyed) continue;
				Call(b, Messages.Of(b).OnApplicationFocus, !paused);
				Call(b, Messages.Of(b).OnApplicationPause, paused);
			}
		}

		public static void Reset()
		{
			foreach (var g in roots.ToArray()) if (!g.destroyed) DestroyNow(g);
			roots.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear();
			Errors.Clear();
			quitting = quitSent = false;
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			levelLoadTime = 0f;
			Input.ResetAll();
			Screen.SetResolution(720, 1280, true);
			Device.OpenedUrls.Clear();
		}

		// Live objects: each root, then its children in order, depth first.
		public static List<GameObject> AllGameObjects
		{
			get
			{
				var l = new List<GameObject>();
				foreach (var r in roots.ToArray())
					if (!r.destroyed) foreach (var t in r.transformRef.AllBelow()) l.Add(t.gameObjectRef);
				return l;
			}
		}

		internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
		{
			foreach (var g in AllGameObjects)
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
			}
		}

		internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
		internal static void RemoveRoot(GameObject g) => roots.Remove(g);
		internal static void SetRootIndex(GameObject g, int i)
		{
			if (!roots.Remove(g)) return;
			roots.Insert(Math.Max(0, Math.Min(i, roots.Count)), g);
		}

		internal static void NetBegin() => Interlocked.Increment(ref pendingNet);
		internal static void NetEnd() { Interlocked.Decrement(ref pendingNet); netSignal.Release(); }

		// ---- component life ----

		internal static Component CreateComponent(Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("Not a component type: " + type);
			return (Component)Activator.CreateInstance(type, true);
		}

		// A component added to an active live object wakes at once.
		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) { Register(mb); Wake(mb); }
			else c.EngineActivated();
		}

		static void Register(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, Messages.Of(mb).Awake);
			}
			if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.gameObjectRef.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, Messages.Of(mb).OnEnable);
				if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
			}
		}

		static void Sleep(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, Messages.Of(mb).OnDisable);
			}
			if (stopCoroutines) foreach (var c in CoroutinesOf(mb)) Stop(c);
		}

		internal static void Activate(GameObject g)
		{
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) { Register(mb); Wake(mb); }
				else if (!(c is MonoBehaviour) && !c.destroyed && g.activeInHierarchy) c.EngineActivated();
			foreach (var ch in g.transformRef.children.ToArray())
				if (ch.gameObjectRef.activeSelf && g.activeInHierarchy) Activate(ch.gameObjectRef);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Sleep(mb, true);
				else if (!(c is MonoBehaviour) && !c.destroyed) c.EngineDeactivated();
			foreach (var ch in g.transformRef.children.ToArray())
				if (ch.gameObjectRef.activeSelf) Deactivate(ch.gameObjectRef);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			var g = mb.gameObjectRef;
			if (g == null || g.isAsset || mb.destroyed || !g.activeInHierarchy) return;
			if (mb.enabledFlag) Wake(mb); else Sleep(mb, false);
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				var batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (var mb in batch)
				{
					mb.startQueued = false;
					if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					var r = Call(mb, Messages.Of(mb).Start);
					if (r is IEnumerator e) StartCoroutine(mb, e);
				}
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o)
		{
			if (o.destroyQueued) return;
			o.destroyQueued = true;
			destroyQueue.Add(o);
		}

		// OnDestroy may destroy more; those go too.
		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var due = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in due) if (!o.destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			switch (o)
			{
				case GameObject g:
					if (!g.isAsset && g.activeInHierarchy) Deactivate(g);
					foreach (var ch in g.transformRef.children.ToArray()) DestroyNow(ch.gameObjectRef);
					foreach (var c in g.components.ToArray()) EndComponent(c);
					g.components.Clear();
					var t = g.transformRef;
					if (t.parentRef != null) { t.parentRef.children.Remove(t); t.parentRef = null; }
					roots.Remove(g);
					g.destroyed = true;
					break;
				case Transform tr:
					Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
					break;
				case Component c:
					EndComponent(c);
					c.gameObjectRef?.components.Remove(c);
					break;
				default:
					o.destroyed = true;
					break;
			}
		}

		static void EndComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				Sleep(mb, true);
				foreach (var c2 in CoroutinesOf(mb)) Stop(c2);
				if (mb.awoken) Call(mb, Messages.Of(mb).OnDestroy);
				behaviours.Remove(mb);
				invokes.RemoveAll(i => i.target == mb);
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, root = routine, lastFrame = Time.frameCount };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static List<Coroutine> CoroutinesOf(MonoBehaviour mb) => coroutines.FindAll(c => c.owner == mb && !c.done);

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			c.stack.Clear();
			coroutines.Remove(c);
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.endOfFrame != endOfFrame) continue;
				if (!endOfFrame && c.lastFrame == Time.frameCount) continue;
				if (c.resumeAt >= 0 && Time.time < c.resumeAt - 1e-4f) continue;
				if (c.waitFor != null && !c.waitFor.done) continue;
				c.lastFrame = Time.frameCount;
				Step(c);
			}
		}

		static void Step(Coroutine c)
		{
			c.resumeAt = -1f; c.waitFor = null; c.endOfFrame = false;
			while (!c.done)
			{
				if (c.stack.Count == 0) { Stop(c); return; }
				var top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); Stop(c); return; }
				if (c.done) return;
				if (!moved) { c.stack.Pop(); continue; }
				switch (top.Current)
				{
					case null: return;
					case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: c.endOfFrame = true; return;
					case Coroutine other: if (!other.done) c.waitFor = other; return;
					// An AsyncOperation resumes the coroutine on the next frame whether or not it
					// has finished, while Unity waits until the operation completes.
					case AsyncOperation _: return;
					case IEnumerator nested: c.stack.Push(nested); continue;
					default: return;
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time) =>
			invokes.Add(new Invocation { target = mb, method = method, at = Time.time + time });

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.target.destroyed || !i.target.gameObjectRef.activeInHierarchy) continue;
				var m = FindMethod(i.target.GetType(), i.method, 0);
				if (m == null) Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
				else Call(i.target, m);
			}
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type t, string name, int paramCount)
		{
			for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
				foreach (var m in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) return m;
			return null;
		}

		// SendMessage: a method taking the value, or taking nothing.
		internal static bool CallMessage(MonoBehaviour mb, string name, object value)
		{
			var m = FindMethod(mb.GetType(), name, 1);
			if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{ Call(mb, m, value); return true; }
			m = FindMethod(mb.GetType(), name, 0);
			if (m != null) { Call(mb, m); return true; }
			return false;
		}

		static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			catch (Exception e) { Report(e); }
			return null;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		sealed class Messages
		{
			static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
			/// <summary>
			/// Only these messages are looked up, so OnGUI, collision and trigger messages are
			/// never called here, unlike Unity.
			/// </summary>
			public MethodInfo Awake, Start, Update, LateUpdate, OnRenderObject, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
			public static Messages Of(MonoBehaviour mb)
			{
				var t = mb.GetType();
				lock (cache)
				{
					if (!cache.TryGetValue(t, out var m))
					{
						m = new Messages
						{
							Awake = FindMethod(t, "Awake", 0), Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0),
							LateUpdate = FindMethod(t, "LateUpdate", 0), OnRenderObject = FindMethod(t, "OnRenderObject", 0), OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0),
							OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
							OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1),
						};
						cache[t] = m;
					}
					return m;
				}
			}
		}
	}
}
