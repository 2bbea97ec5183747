using System;
using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Moves the management camera so that a box fits its view: it keeps its rotation, aims at
	/// the box's centre and backs off along its view until the box's height, or its width over
	/// the screen's aspect, fills the field of view.
	/// </summary>
	public class CamBoundsFocus : MonoBehaviour
	{
		public Camera cam;
		public float moveTime = 0.5f;
		public AnimationCurve moveCurve;

		[NonSerialized] public bool centeringToBounds;

		Coroutine _centerCR;


		public void Awake()
		{
			if(cam == null)
			{
				cam = GetComponent<Camera>();
			}
		}

		/// <summary>
		/// Glides to frame the bounds, then calls onFinished. A new call replaces one still
		/// moving.
		/// </summary>
		public void CenterOnBounds(Bounds bounds, Action onFinished = null)
		{
			if(_centerCR != null)
			{
				StopCoroutine(_centerCR);
			}

			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			Vector3 target = FramingPosition(bounds.center, bounds.size, cam.fieldOfView, aspect, transform.forward);
			_centerCR = StartCoroutine(CenterCR(target, onFinished));
		}

		/// <summary>
		/// Where a camera looking along forward stands to frame a box: on the line through the
		/// box's centre, in front of the box by the distance at which the larger of its height and
		/// its width over the aspect fills the vertical field of view (in degrees).
		/// </summary>
		public static Vector3 FramingPosition(Vector3 center, Vector3 size, float fieldOfView, float aspect, Vector3 forward)
		{
			float extent = Mathf.Max(size.y, aspect > 0f ? size.x / aspect : size.x) * 0.5f;
			float distance = extent / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) + size.z * 0.5f;
			return center - forward.normalized * distance;
		}

		IEnumerator CenterCR(Vector3 target, Action onFinished)
		{
			centeringToBounds = true;
			Vector3 start = transform.position;
			float time = 0f;
			while(time < moveTime)
			{
				time += Time.deltaTime;
				float t = Mathf.Clamp01(time / moveTime);
				if(moveCurve != null && moveCurve.length > 0)
				{
					t = moveCurve.Evaluate(t);
				}
				transform.position = Vector3.Lerp(start, target, t);
				yield return null;
			}
			transform.position = target;
			centeringToBounds = false;
			_centerCR = null;
			onFinished.SafeInvoke();
		}
	}
}
