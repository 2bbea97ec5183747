/*
 * Animates a star from a world object to a UI point on the screen overlay, then reports arrival.
 * Spawn converts both ends to UI space and starts FlyCR. FlyCR moves the star along a randomly
 * bent quadratic curve and scales it over pathTime. At the end it despawns the star and only then
 * calls the arrival callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The star that flies from a knocked-out princess to her team's KO pip on the overlay, along
	/// a curved path like a chest pip, and reports its arrival.
	/// </summary>
	public class CmpKOStar : TinyCmp
	{
		const string CMP_NAME = "CmpKOStar";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpKOStar_Transform;
		[NonSerialized] public Transform Star_Transform;
		[NonSerialized] public UISprite Star_UISprite;
		[NonSerialized] public UIWidget CmpKOStar_UIWidget;

		/// <summary>
		/// Flight state, set by Spawn and read by FlyCR; _flyCR lets Destroy stop a flight that is
		/// still running.
		/// </summary>
		private ChestPipArgs _args;
		private Transform _from;
		private Vector2 _start;
		private Vector2 _end;
		private Action _onArrived;
		private Coroutine _flyCR;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpKOStar_Transform, "CmpKOStar_Transform", dic);
			InstaFinderUtils.Set(ref Star_Transform, "Star_Transform", dic);
			InstaFinderUtils.Set(ref Star_UISprite, "Star_UISprite", dic);
			InstaFinderUtils.Set(ref CmpKOStar_UIWidget, "CmpKOStar_UIWidget", dic);
		}

		/// <summary>
		/// Flies from the world object's screen point to end (a UI world position). Null args only
		/// ready an instance for the pool.
		/// </summary>
		public static CmpKOStar Spawn(ChestPipArgs args, Transform from, Vector2 end, Action onArrived)
		{
			// Parented to the overlay when one exists, otherwise spawned with no parent.
			Transform parent = ScreenOverlay.instance != null ? ScreenOverlay.instance.transform : null;
			var cmp = ObjFromPrefab<CmpKOStar>(ref prefab, CMP_NAME, parent) as CmpKOStar;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			// With null args or source the instance is only made ready: no flight starts and
			// onArrived is not stored.
			if (args == null || from == null)
			{
				return cmp;
			}

			cmp._args = args;
			cmp._from = from;
			cmp._onArrived = onArrived;
			// The start is the source's world position plus spawnOffset, converted to UI space;
			// end is already in UI space and only gets endOffset.
			cmp._start = TinyUI.WorldToUI(from.position.AddOffset(args.spawnOffset));
			cmp._end = end.AddOffset(args.endOffset);
			// Placed at the start at once, so a reused star does not show for a frame where its
			// last flight ended.
			cmp.CmpKOStar_Transform.position = cmp._start;
			cmp._flyCR = GAME.RunCR(cmp.FlyCR());
			return cmp;
		}

		private IEnumerator FlyCR()
		{
			// The random offset and rotation fix the curve's middle control point once for the
			// whole flight.
			var offset = UnityEngine.Random.Range(_args.offsetMin, _args.offsetMax);
			var rot = UnityEngine.Random.Range(_args.rotationMin, _args.rotationMax);
			var bz = new TinyBezier2(_start, _start.MidPointRandOffset(_end, offset, rot), _end);

			float t = 0f;
			// A pathTime of zero or less skips the loop, so the star arrives at once without
			// moving.
			while (t < _args.pathTime)
			{
				t += Time.deltaTime;
				float p = Mathf.Clamp01(t / _args.pathTime);
				// Unless ignoreFollowParent is set, the start point tracks the source every frame
				// while the middle point stays put.
				if (!_args.ignoreFollowParent && _from != null)
				{
					bz.A = TinyUI.WorldToUI(_from.position.AddOffset(_args.spawnOffset));
				}
				// Missing or empty curves fall back to linear progress; with pathTime 0.5 and t
				// 0.25, p is 0.5.
				float along = _args.pathCurve != null && _args.pathCurve.length > 0 ? _args.pathCurve.Evaluate(p) : p;
				float sizeP = _args.scaleCurve != null && _args.scaleCurve.length > 0 ? _args.scaleCurve.Evaluate(p) : p;
				float scale = Mathf.Lerp(_args.scaleMin, _args.scaleMax, sizeP);
				CmpKOStar_Transform.localScale = new Vector3(scale, scale, 1f);
				CmpKOStar_Transform.position = bz.Evaluate(along);
				// On the final step there is no yield, so arrival runs in the same frame the star
				// reaches the end.
				if (t < _args.pathTime)
				{
					yield return null;
				}
			}

			// Nulled first so Destroy's StopCR does not stop this running coroutine. The callback
			// is copied because Destroy clears _onArrived, then it is invoked after the despawn.
			_flyCR = null;
			Action arrived = _onArrived;
			Destroy();
			arrived.SafeInvoke();
		}

		public override void Destroy()
		{
			GAME.StopCR(ref _flyCR);
			_onArrived = null;
			_from = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
