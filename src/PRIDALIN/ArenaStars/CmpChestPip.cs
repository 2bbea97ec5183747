/*
 * Moves a small UI icon with a trail along a quadratic Bezier curve from a source transform to an
 * end point, sometimes after an explosion animation, scaling icon and trail as it goes and
 * optionally dragging a rarity-tinted particle tail. Spawn takes an instance from ObjFromPrefab,
 * looks up its child components the first time, resets its per-flight state from the arguments and
 * starts a coroutine. ExplodeThenFlyCR runs the explosion and then hands over to FlyToCR, which
 * moves the icon each frame and ends in Finished. Destroy kills the tail, calls onDeath and passes
 * the instance to TinyObjectPooling.Despawn. currentChestPips holds each pip from Spawn until
 * Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars {
	public class CmpChestPip : TinyCmp {
		/// <summary>
		/// Shared by all pips: Spawn adds each instance and Destroy removes it, so it lists the
		/// pips now alive.
		/// </summary>
		public static List<CmpChestPip> currentChestPips = new List<CmpChestPip>();

		const string CMP_NAME = "CmpChestPip";
		static GameObject prefab;

		/// <summary>
		/// Set by Instafind, so Spawn does the component lookup and TinySprite setup only once per
		/// instance, even when the same instance is spawned again.
		/// </summary>
		[NonSerialized] public bool instafound;
		[NonSerialized] public ParticleSystem KOTracer_ParticleSystem;
		[NonSerialized] public ParticleSystemRenderer KOTracer_ParticleSystemRenderer;
		[NonSerialized] public TrailRenderer KOTracer_TrailRenderer;
		[NonSerialized] public Transform CmpChestPip_Transform;
		[NonSerialized] public Transform MiniIcon_Transform;
		[NonSerialized] public Transform MiniIconBG_Transform;
		[NonSerialized] public Transform KOTracer_Transform;
		[NonSerialized] public UISprite MiniIcon_UISprite;
		[NonSerialized] public UISprite MiniIconBG_UISprite;
		[NonSerialized] public UIWidget CmpChestPip_UIWidget;
		public Action onDeath;

		public ChestPipArgs args;
		public Transform worldParent;
		public Vector2 start;
		public Vector2 end;
		public TinySprite ts;
		public float startWidth;
		public float pathTime;
		public float speedMult = 1;
		public float scaleMult = 1;
		public CmpParticleEffect tailEffect;
		private bool useUIWorldPos;

		private void Instafind() {
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref KOTracer_ParticleSystem, "KOTracer_ParticleSystem", dic);
			InstaFinderUtils.Set(ref KOTracer_ParticleSystemRenderer, "KOTracer_ParticleSystemRenderer", dic);
			InstaFinderUtils.Set(ref KOTracer_TrailRenderer, "KOTracer_TrailRenderer", dic);
			InstaFinderUtils.Set(ref CmpChestPip_Transform, "CmpChestPip_Transform", dic);
			InstaFinderUtils.Set(ref MiniIcon_Transform, "MiniIcon_Transform", dic);
			InstaFinderUtils.Set(ref MiniIconBG_Transform, "MiniIconBG_Transform", dic);
			InstaFinderUtils.Set(ref KOTracer_Transform, "KOTracer_Transform", dic);
			InstaFinderUtils.Set(ref MiniIcon_UISprite, "MiniIcon_UISprite", dic);
			InstaFinderUtils.Set(ref MiniIconBG_UISprite, "MiniIconBG_UISprite", dic);
			InstaFinderUtils.Set(ref CmpChestPip_UIWidget, "CmpChestPip_UIWidget", dic);
			UIWidget[] widgets = CmpChestPip_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach((w) => {
				_initialDepths.Add(w, w.depth);
			});
		}

		public static CmpChestPip Spawn(ChestPipArgs args, Transform worldParent,
				Vector2 end, Gradient tail, Gradient glow, Color iconColor, Action onDeath = null,
				float pathTime = -1, string alternateIcon = null, UIAtlas alternateAtlas = null,
				float scaleMult = 1, bool useUIWorldPos = false, int index = 0,
				eRarityType tailEffectRarity = eRarityType.Null) {

			var cmp = ObjFromPrefab<CmpChestPip>(ref prefab, CMP_NAME,
					ScreenOverlay.instance.Center_Transform) as CmpChestPip;
			// startWidth is read here, once, before FlyToCR ever writes the trail width. The base
			// width therefore stays the prefab's value and is not compounded by earlier flights'
			// scaling.
			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.startWidth = cmp.KOTracer_TrailRenderer.startWidth;
				cmp.ts = new TinySprite();
				cmp.ts.Init(cmp.MiniIcon_UISprite);
			}
			currentChestPips.Add(cmp);

			// With no args the pip is registered and given onDeath, but nothing moves it. It stays
			// until Destroy is called from outside.
			if (args == null) {
				cmp.onDeath = onDeath;
				return cmp;
			}

			// A tail effect left over from an earlier use of this instance is killed before a new
			// one may be made.
			if (cmp.tailEffect != null) {
				cmp.tailEffect.FullKill();
				cmp.tailEffect = null;
			}

			cmp.MiniIcon_UISprite.atlas = ArenaStars.GameDefinition.uiAtlas;
			cmp.speedMult = 1;
			cmp.scaleMult = scaleMult;
			// Clearing the trail stops a reused instance from drawing a streak from where its last
			// flight ended.
			cmp.KOTracer_TrailRenderer.Clear();
			cmp.worldParent = worldParent;
			cmp.useUIWorldPos = useUIWorldPos;

			cmp.start = StartPoint(worldParent, args, useUIWorldPos);
			cmp.onDeath = onDeath;
			cmp.args = args;
			// Any value above -1 wins, so the default -1 falls back to args.pathTime. A value of 0
			// is kept, and FlyToCR then skips its loop and finishes at once.
			cmp.pathTime = pathTime > -1 ? pathTime : cmp.args.pathTime;

			// Each index gets its own pair of depths, with the background one above the icon:
			// index 0 gives 54/55, index 1 gives 56/57.
			cmp.MiniIcon_UISprite.depth = 54 + index * 2;
			cmp.MiniIconBG_UISprite.depth = 55 + index * 2;

			cmp.end = end.AddOffset(args.endOffset);

			var col = cmp.KOTracer_ParticleSystem.colorOverLifetime;
			col.color = glow;

			cmp.KOTracer_TrailRenderer.colorGradient = tail;
			cmp.MiniIcon_UISprite.color = iconColor;
			cmp.MiniIcon_UISprite.spriteName = string.IsNullOrEmpty(alternateIcon) ? "UnitInfo_CloseButton_Icon" : alternateIcon;
			if (alternateAtlas != null) {
				cmp.MiniIcon_UISprite.atlas = alternateAtlas;
			}
			cmp.ts.UseCircleMask(args.useCircleMask);
			cmp.KOTracer_TrailRenderer.sortingLayerName = "FG";
			cmp.MiniIconBG_Transform.SetActive(args.useOutterBG);

			if (tailEffectRarity != eRarityType.Null) {
				var effectArgs = ArenaStars.GameDefinition.rarityTrail.Clone();
				effectArgs.useOverrideColor = true;
				effectArgs.overrideColor = ArenaStars.GameDefinition.GetRarityColor(tailEffectRarity);
				effectArgs.useOverrideRateOverDist = true;
				// Legendary gives 20, Epic gives 12, and any other rarity gives 6.
				effectArgs.overrideRateOverDist = tailEffectRarity == eRarityType.Legendary
					? 20
					: tailEffectRarity == eRarityType.Epic
						? 12 : 6;
				if (args != null) {
					cmp.tailEffect = CmpParticleEffect.Spawn(effectArgs, Vector2.zero, true);
					cmp.tailEffect.transform.SetParent(cmp.transform, false);
					cmp.tailEffect.transform.localPosition = Vector2.zero.AddOffset(args.spawnOffset);
				}
			}


			// A positive explosion lifetime means the explosion plays first. Otherwise the flight
			// starts straight away.
			if (args.visualExplodeStart.lifeTimeMin > 0) {
				GAME.RunCR(cmp.ExplodeThenFlyCR());
			} else {
				GAME.RunCR(cmp.FlyToCR());
			}

			return cmp;
		}

		/// <summary>
		/// The source's point plus the spawn offset, in UI space: taken as it is with useUIWorldPos,
		/// else converted through WorldToUI.
		/// </summary>
		private static Vector2 StartPoint(Transform worldParent, ChestPipArgs args, bool useUIWorldPos) {
			var point = worldParent.position.AddOffset(args.spawnOffset);
			return useUIWorldPos ? (Vector2)point : (Vector2)TinyUI.WorldToUI(point);
		}

		private IEnumerator ExplodeThenFlyCR() {
			yield return GAME.RunCR(args.visualExplodeStart.ProcessCR(transform,
					start, startWidth, KOTracer_TrailRenderer, scaleMult));
			// The flight then begins where the explosion left the transform, not at the spawn
			// point.
			start = transform.position;
			GAME.RunCR(FlyToCR());
		}

		private IEnumerator FlyToCR() {
			// A random offset and rotation move the curve's middle control point, so pips from the
			// same source bend along different paths.
			var offset = UnityEngine.Random.Range(args.offsetMin, args.offsetMax);
			var rot = UnityEngine.Random.Range(args.rotationMin, args.rotationMax);
			var mid = start.MidPointRandOffset(end, offset, rot);
			var bz = new TinyBezier2(start, mid, end);

			float elapsed = 0f;
			while (elapsed < pathTime) {
				elapsed += Time.deltaTime;
				// Clamped because the last deltaTime can push elapsed past pathTime; percent never goes
				// above 1, so the curve never runs past the end point.
				var percent = Mathf.Clamp01(elapsed / pathTime);
				// The start point is read again every frame, so the path bends to follow a moving
				// source. It is converted the same way as in Spawn (StartPoint).
				if (!args.ignoreFollowParent) {
					start = StartPoint(worldParent, args, useUIWorldPos);
					bz.A = start;
				}
				var animVal = args.pathCurve != null && args.pathCurve.length > 0
						? args.pathCurve.Evaluate(percent) : percent;
				var scaleVal = args.scaleCurve != null && args.scaleCurve.length > 0
						? args.scaleCurve.Evaluate(percent) : percent;
				// With no scale curve, the scale grows linearly with percent. For example,
				// scaleMin 0.5, scaleMax 1.5, scaleVal 0.5 and scaleMult 2 give 1 × 2 = 2, so the
				// trail starts at twice startWidth.
				var finalScale = Mathf.Lerp(args.scaleMin, args.scaleMax, scaleVal) * scaleMult;
				var finalWidth = finalScale * startWidth;
				KOTracer_TrailRenderer.startWidth = finalWidth;
				CmpChestPip_Transform.localScale = new Vector3(finalScale, finalScale);
				CmpChestPip_Transform.position = bz.Evaluate(animVal);
				// On the last step the loop does not yield, so Finished runs in the same frame as
				// the final position is set.
				if (elapsed < pathTime) {
					yield return null;
				}
			}
			Finished();
		}

		public void Finished() {
			Destroy();
		}

		/// <summary>
		/// Steps run in a fixed order: the tail effect is killed, the pip leaves currentChestPips,
		/// onDeath runs, and only then is the instance passed to base.Destroy and
		/// TinyObjectPooling.Despawn.
		/// </summary>
		public override void Destroy() {
			if (tailEffect != null) {
				tailEffect.FullKill();
				tailEffect = null;
			}
			currentChestPips.Remove(this);
			onDeath.SafeInvoke();
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
