/*
 * Draws a store section header with a title and an optional countdown row. Spawn creates or reuses
 * the object, binds its child components once, hides the countdown row and installs the title
 * provider. SetTimeString shows the row and writes the remaining-time text. Destroy returns the
 * object to the pool under CMP_NAME.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars {
	public class CmpIAPTopper : TinyCmp {
		private const string CMP_NAME = "CmpIAPTopper";
		/// <summary>
		/// One prefab reference shared by all headers, passed by reference to ObjFromPrefab.
		/// </summary>
		private static GameObject prefab = null;
		/// <summary>
		/// Instafind sets this flag, so later Spawn calls on the same object skip the component
		/// lookups.
		/// </summary>
		[NonSerialized] public bool instafound = false;
		[NonSerialized] public TinyLabel title_TinyLabel = null;
		[NonSerialized] public TinyLabel timeVal_TinyLabel = null;
		[NonSerialized] public TinyLabel timeLabel_TinyLabel = null;
		[NonSerialized] public Transform CmpIAPTopper_Transform = null;
		[NonSerialized] public Transform BG_Transform = null;
		[NonSerialized] public Transform title_Transform = null;
		[NonSerialized] public Transform LeftIcon1_Transform = null;
		[NonSerialized] public Transform LeftIcon2_Transform = null;
		[NonSerialized] public Transform RightIcon1_Transform = null;
		[NonSerialized] public Transform RightIcon2_Transform = null;
		[NonSerialized] public Transform timeContainer_Transform = null;
		[NonSerialized] public Transform timeBG_Transform = null;
		[NonSerialized] public Transform timeVal_Transform = null;
		[NonSerialized] public Transform timeLabel_Transform = null;
		[NonSerialized] public UILabel title_UILabel = null;
		[NonSerialized] public UILabel timeVal_UILabel = null;
		[NonSerialized] public UILabel timeLabel_UILabel = null;
		[NonSerialized] public UISprite BG_UISprite = null;
		[NonSerialized] public UISprite LeftIcon1_UISprite = null;
		[NonSerialized] public UISprite LeftIcon2_UISprite = null;
		[NonSerialized] public UISprite RightIcon1_UISprite = null;
		[NonSerialized] public UISprite RightIcon2_UISprite = null;
		[NonSerialized] public UISprite timeBG_UISprite = null;
		[NonSerialized] public UIWidget CmpIAPTopper_UIWidget = null;
		/// <summary>
		/// TOPPER_HEIGHT_PLUS_TIME is 50 larger than TOPPER_HEIGHT: 300 against 250.
		/// </summary>
		public const float TOPPER_HEIGHT = 250f;
		public const float TOPPER_HEIGHT_PLUS_TIME = 300f;

		/// <summary>
		/// Assigns each field from a name-to-component map by the key matching its name, then
		/// records every child widget's depth.
		/// </summary>
		private void Instafind() {
		Dictionary<string, Component> map;
		InstaFinderUtils.Dic(gameObject, out map);
		instafound = true;
		InstaFinderUtils.Set<TinyLabel>(ref title_TinyLabel, "title_TinyLabel", map);
		InstaFinderUtils.Set<TinyLabel>(ref timeVal_TinyLabel, "timeVal_TinyLabel", map);
		InstaFinderUtils.Set<TinyLabel>(ref timeLabel_TinyLabel, "timeLabel_TinyLabel", map);
		InstaFinderUtils.Set<Transform>(ref CmpIAPTopper_Transform, "CmpIAPTopper_Transform", map);
		InstaFinderUtils.Set<Transform>(ref BG_Transform, "BG_Transform", map);
		InstaFinderUtils.Set<Transform>(ref title_Transform, "title_Transform", map);
		InstaFinderUtils.Set<Transform>(ref LeftIcon1_Transform, "LeftIcon1_Transform", map);
		InstaFinderUtils.Set<Transform>(ref LeftIcon2_Transform, "LeftIcon2_Transform", map);
		InstaFinderUtils.Set<Transform>(ref RightIcon1_Transform, "RightIcon1_Transform", map);
		InstaFinderUtils.Set<Transform>(ref RightIcon2_Transform, "RightIcon2_Transform", map);
		InstaFinderUtils.Set<Transform>(ref timeContainer_Transform, "timeContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref timeBG_Transform, "timeBG_Transform", map);
		InstaFinderUtils.Set<Transform>(ref timeVal_Transform, "timeVal_Transform", map);
		InstaFinderUtils.Set<Transform>(ref timeLabel_Transform, "timeLabel_Transform", map);
		InstaFinderUtils.Set<UILabel>(ref title_UILabel, "title_UILabel", map);
		InstaFinderUtils.Set<UILabel>(ref timeVal_UILabel, "timeVal_UILabel", map);
		InstaFinderUtils.Set<UILabel>(ref timeLabel_UILabel, "timeLabel_UILabel", map);
		InstaFinderUtils.Set<UISprite>(ref BG_UISprite, "BG_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref LeftIcon1_UISprite, "LeftIcon1_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref LeftIcon2_UISprite, "LeftIcon2_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref RightIcon1_UISprite, "RightIcon1_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref RightIcon2_UISprite, "RightIcon2_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref timeBG_UISprite, "timeBG_UISprite", map);
		InstaFinderUtils.Set<UIWidget>(ref CmpIAPTopper_UIWidget, "CmpIAPTopper_UIWidget", map);

		// This relies on CmpIAPTopper_Transform being bound by the Set calls above.
		var widgets = CmpIAPTopper_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		/// <summary>
		/// title is a function and not a string, so the label can evaluate it again later instead
		/// of keeping one fixed text.
		/// </summary>
		public static CmpIAPTopper Spawn(Transform parent, Func<String> title) {
			var cmp = ObjFromPrefab<CmpIAPTopper>(ref prefab, CMP_NAME, parent) as CmpIAPTopper;
			if (!cmp.instafound) {
				cmp.Instafind();
			}
			// Hidden on every Spawn, so a reused header does not keep the previous countdown. Only
			// SetTimeString shows the row again.
			cmp.timeContainer_Transform.SetActive(false);
			// This replaces any title provider left over from an earlier spawn of the same object.
			cmp.title_UILabel.localizer = title;
			return cmp;
		}

		/// <summary>
		/// The caller passes finished text. It is written straight to the label with no localizer,
		/// so repeated calls simply overwrite it.
		/// </summary>
		public void SetTimeString(string timeLeft) {
			// This turns the row back on after Spawn hid it, and repeated calls leave it visible.
			timeContainer_Transform.SetActiveIfNot(true);
			timeVal_UILabel.text = timeLeft;
		}

		/// <summary>
		/// Runs the base teardown, then hands the object back to the pool under the same name Spawn
		/// uses.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
