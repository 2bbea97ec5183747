// Part of the stand-in for Unity's engine: Camera with its projections (nothing is drawn).
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		/// <summary>
		/// Always the full screen size here, since this stub has no viewport rect; Unity's
		/// pixelWidth and pixelHeight follow the camera's rect.
		/// </summary>
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		// The enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (var o in PlayerLoop.FindLive(typeof(Camera), false))
					if (o is Camera c && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float HalfHeightAt(float z) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var t = transform;
			var local = Quaternion.Inverse(t.rotation) * (p - t.position);
			float h = HalfHeightAt(local.z);
			if (h == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var t = transform;
			float h = HalfHeightAt(v.z);
			var local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return t.position + t.rotation * local;
		}
		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 s)
		{
			var near = ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, nearClipPlane));
			return orthographic ? new Ray(near, transform.forward) : new Ray(near, near - transform.position);
		}
	}
}
