// Part of the stand-in for Unity's engine: Input, fed by the stand-in device (Device) between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public static class Input
	{
		static Vector3 pointer;
		static bool held, down, up, releaseNext;
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition => pointer;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

		static readonly Queue<Vector2> touches = new Queue<Vector2>();
		static readonly Queue<KeyCode> presses = new Queue<KeyCode>();
		internal static void QueueTouch(Vector2 p) => touches.Enqueue(p);
		internal static void QueueKey(KeyCode k) => presses.Enqueue(k);
		internal static void SetAxis(string name, float v) => axes[name] = v;

		internal static void BeginFrame()
		{
			down = up = false;
			if (releaseNext) { held = false; up = true; releaseNext = false; }
			else if (touches.Count > 0)
			{
				var p = touches.Dequeue();
				pointer = new Vector3(p.x, p.y, 0f);
				held = down = true;
				releaseNext = true;
			}
			keysUp.Clear();
			foreach (var k in keysHeld) keysUp.Add(k);
			keysHeld.Clear();
			keysDown.Clear();
			while (presses.Count > 0) keysDown.Add(presses.Dequeue());
		}

		internal static void EndFrame()
		{
			foreach (var k in keysDown) keysHeld.Add(k);
		}

		internal static void ResetAll()
		{
			held = down = up = releaseNext = false;
			pointer = Vector3.zero;
			keysHeld.Clear(); keysDown.Clear(); keysUp.Clear(); axes.Clear(); touches.Clear(); presses.Clear();
		}
	}

	// Stand-in only: the phone's touch panel and keys, driven by the start program and tests.
	public static class Device
	{
		// The pointer goes down at this screen point on the next frame and comes up the frame after.
		public static void Touch(Vector2 screenPos) => Input.QueueTouch(screenPos);
		// The key goes down on the next frame and up the frame after.
		public static void PressKey(KeyCode key) => Input.QueueKey(key);
		// Holds an axis ("Horizontal", "Vertical") at a value until set again.
		public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);
		// Every address the game asked the phone to open (Application.OpenURL), oldest first.
		public static readonly List<string> OpenedUrls = new List<string>();
	}
}
