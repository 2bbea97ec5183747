/*
 * Draws a unit's level and a progress bar toward the next level, and can animate the bar from its
 * current value to a higher one. Spawn builds it from a shared prefab, and Instafind, run once per
 * object, fills the component fields and records child widget depths. SetContent stores progress,
 * the added amount and the requirement in public fields, then draws the bar at the combined value
 * or in its maxed style. FillEffect and SetEmpty read those stored fields, so they only make sense
 * after SetContent. FillEffect animates the text and fill from progress up to the combined value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpUnitProgressBar : TinyCmp
	{
		const string CMP_NAME = "CmpUnitProgressBar";
		private static GameObject prefab;

		[System.NonSerialized] public bool instafound = false;
		[System.NonSerialized] //root transform
		public Transform CmpUnitProgressBar_Transform;

		[System.NonSerialized]
		public TinyLabel progressText_TinyLabel;

		[System.NonSerialized]
		public TinyLabel lvLabel_TinyLabel;

		[System.NonSerialized]
		public TinyLabel levelLabel_TinyLabel;

		[System.NonSerialized]
		public TinyLabel lvLabelAlt_TinyLabel;

		[System.NonSerialized]
		public TinyLabel levelLabelAlt_TinyLabel;

		[System.NonSerialized]
		public Transform progressText_Transform;

		[System.NonSerialized]
		public Transform lvLabel_Transform;

		[System.NonSerialized]
		public Transform levelLabel_Transform;

		[System.NonSerialized]
		public Transform AlternateLevel_Transform;

		[System.NonSerialized]
		public Transform lvLabelAlt_Transform;

		[System.NonSerialized]
		public Transform levelLabelAlt_Transform;

		[System.NonSerialized]
		public Transform MaxLevelContainer_Transform;

		[System.NonSerialized]
		public Transform maxBarGlow_Transform;

		[System.NonSerialized]
		public Transform progressBorder_Transform;

		[System.NonSerialized]
		public Transform progressFillingBacking_Transform;

		[System.NonSerialized]
		public Transform progressFilling_Transform;

		[System.NonSerialized]
		public UILabel progressText_UILabel;

		[System.NonSerialized]
		public UILabel lvLabel_UILabel;

		[System.NonSerialized]
		public UILabel levelLabel_UILabel;

		[System.NonSerialized]
		public UILabel lvLabelAlt_UILabel;

		[System.NonSerialized]
		public UILabel levelLabelAlt_UILabel;

		[System.NonSerialized]
		public UILiveEffect maxBarGlow_UILiveEffect;

		[System.NonSerialized]
		public UILiveEffect progressFilling_UILiveEffect;

		[System.NonSerialized]
		public UISprite maxBarGlow_UISprite;

		[System.NonSerialized]
		public UISprite progressBorder_UISprite;

		[System.NonSerialized]
		public UISprite progressFillingBacking_UISprite;

		[System.NonSerialized]
		public UISprite progressFilling_UISprite;

		[System.NonSerialized]
		public UIWidget AlternateLevel_UIWidget;

		/// <summary>
		/// progress, addedProgress and reqProgress are copied from SetContent's arguments;
		/// FillEffect and SetEmpty read them afterwards.
		/// </summary>
		public int progress;
		public int addedProgress;
		/// <summary>
		/// Sum of progress and addedProgress, kept as a float so dividing it by reqProgress yields
		/// a fraction rather than an integer quotient.
		/// </summary>
		public float finalProgress;
		public int reqProgress;
		public bool useAlternateLevel;

		private void Instafind()
		{
			Dictionary<string, Component> objs;
			InstaFinderUtils.Dic(gameObject, out objs);
			instafound = true;
			InstaFinderUtils.Set(ref progressText_TinyLabel, nameof(progressText_TinyLabel), objs);
			InstaFinderUtils.Set(ref lvLabel_TinyLabel, nameof(lvLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref levelLabel_TinyLabel, nameof(levelLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref lvLabelAlt_TinyLabel, nameof(lvLabelAlt_TinyLabel), objs);
			InstaFinderUtils.Set(ref levelLabelAlt_TinyLabel, nameof(levelLabelAlt_TinyLabel), objs);
			InstaFinderUtils.Set(ref CmpUnitProgressBar_Transform, nameof(CmpUnitProgressBar_Transform), objs);
			InstaFinderUtils.Set(ref progressText_Transform, nameof(progressText_Transform), objs);
			InstaFinderUtils.Set(ref lvLabel_Transform, nameof(lvLabel_Transform), objs);
			InstaFinderUtils.Set(ref levelLabel_Transform, nameof(levelLabel_Transform), objs);
			InstaFinderUtils.Set(ref AlternateLevel_Transform, nameof(AlternateLevel_Transform), objs);
			InstaFinderUtils.Set(ref lvLabelAlt_Transform, nameof(lvLabelAlt_Transform), objs);
			InstaFinderUtils.Set(ref levelLabelAlt_Transform, nameof(levelLabelAlt_Transform), objs);
			InstaFinderUtils.Set(ref MaxLevelContainer_Transform, nameof(MaxLevelContainer_Transform), objs);
			InstaFinderUtils.Set(ref maxBarGlow_Transform, nameof(maxBarGlow_Transform), objs);
			InstaFinderUtils.Set(ref progressBorder_Transform, nameof(progressBorder_Transform), objs);
			InstaFinderUtils.Set(ref progressFillingBacking_Transform, nameof(progressFillingBacking_Transform), objs);
			InstaFinderUtils.Set(ref progressFilling_Transform, nameof(progressFilling_Transform), objs);
			InstaFinderUtils.Set(ref progressText_UILabel, nameof(progressText_UILabel), objs);
			InstaFinderUtils.Set(ref lvLabel_UILabel, nameof(lvLabel_UILabel), objs);
			InstaFinderUtils.Set(ref levelLabel_UILabel, nameof(levelLabel_UILabel), objs);
			InstaFinderUtils.Set(ref lvLabelAlt_UILabel, nameof(lvLabelAlt_UILabel), objs);
			InstaFinderUtils.Set(ref levelLabelAlt_UILabel, nameof(levelLabelAlt_UILabel), objs);
			InstaFinderUtils.Set(ref maxBarGlow_UILiveEffect, nameof(maxBarGlow_UILiveEffect), objs);
			InstaFinderUtils.Set(ref progressFilling_UILiveEffect, nameof(progressFilling_UILiveEffect), objs);
			InstaFinderUtils.Set(ref maxBarGlow_UISprite, nameof(maxBarGlow_UISprite), objs);
			InstaFinderUtils.Set(ref progressBorder_UISprite, nameof(progressBorder_UISprite), objs);
			InstaFinderUtils.Set(ref progressFillingBacking_UISprite, nameof(progressFillingBacking_UISprite), objs);
			InstaFinderUtils.Set(ref progressFilling_UISprite, nameof(progressFilling_UISprite), objs);
			InstaFinderUtils.Set(ref AlternateLevel_UIWidget, nameof(AlternateLevel_UIWidget), objs);

			// Records each child widget's starting depth in the inherited _initialDepths, using
			// the root transform set above.
			UIWidget[] widgets = CmpUnitProgressBar_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		public static CmpUnitProgressBar Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpUnitProgressBar>(ref prefab, CMP_NAME, parent) as CmpUnitProgressBar;
			// The instafound guard keeps the lookup and depth recording to one run per object.
			if (!cmp.instafound) cmp.Instafind();
			return cmp;
		}

		/// <summary>
		/// Resets the shared parts first, hiding the max container and the fill effect, so every
		/// call starts from the same state before the maxed or unmaxed branch draws.
		/// </summary>
		public void SetContent(int level, int progress, int reqProgress, bool maxed, eRarityType rarity = eRarityType.Null, Func<bool> effectVisible = null, bool useAlternateLevel = false, int addedProgress = 0)
		{
			this.progress = progress;
			this.reqProgress = reqProgress;
			this.addedProgress = addedProgress;

			// The useAlternateLevel argument chooses the level layout: AlternateLevel when true,
			// the standard lv and level labels when false.
			AlternateLevel_Transform.SetActive(useAlternateLevel);
			lvLabel_Transform.SetActive(!useAlternateLevel);
			levelLabel_Transform.SetActive(!useAlternateLevel);
			progressFilling_UILiveEffect.SetEnabledIfNot(false);
			MaxLevelContainer_Transform.SetActive(false);

			// Both level labels get the same number, so whichever layout is shown is already
			// filled in.
			var toShow = level.ToString();
			levelLabel_UILabel.text = toShow;
			levelLabelAlt_UILabel.text = toShow;

			finalProgress = progress + addedProgress;

			if(!maxed)
			{
				progressText_TinyLabel.SetColorAndStroke(eLabelColorType.White, eLabelStrokeType.None);
				// Example: progress 1200, addedProgress 300 and reqProgress 2000 give
				// finalProgress 1500, text showing 1500 over 2000, and a fill of 0.75.
				progressText_UILabel.text = $"{((int)finalProgress).ToCommaString()}/{reqProgress.ToCommaString()}";
				progressFilling_UISprite.color = ArenaStars.GameDefinition.GetNamedColor(eColorName.PrincessPurple);
				// Clamp01 caps the fill at 1 once the combined value reaches the requirement, e.g.
				// 2100 of 2000 gives 1, which then switches on the fill effect.
				progressFilling_UISprite.fillAmount = Mathf.Clamp01(finalProgress / reqProgress);
				if(progressFilling_UISprite.fillAmount >= 1) progressFilling_UILiveEffect.SetEnabledIfNot(true);
			}
			else
			{
				// Maxed style: a full yellow bar, the max container shown, and text holding only
				// progress, with no requirement or added amount.
				MaxLevelContainer_Transform.SetActive(true);
				progressFilling_UISprite.color = ArenaStars.GameDefinition.GetNamedColor(eColorName.RoyalYellow);
				progressFilling_UISprite.fillAmount = 1;
				progressText_UILabel.text = progress.ToCommaString();
				progressText_TinyLabel.SetColorAndStroke(eLabelColorType.RoyalYellow, eLabelStrokeType.Orange);
			}
		}

		/// <summary>
		/// Shows zero over the last stored reqProgress with an empty fill; the stored progress
		/// fields are left untouched.
		/// </summary>
		public void SetEmpty()
		{
			progressText_UILabel.text = $"0/{reqProgress.ToCommaString()}";
			progressFilling_UISprite.fillAmount = 0;
		}

		/// <summary>
		/// Animates over fillTime seconds, on the slowToFast curve, from the stored progress up to
		/// finalProgress, so SetContent must run first; the returned Coroutine lets a caller wait
		/// for it.
		/// </summary>
		public Coroutine FillEffect(float fillTime = 2f, eSoundFXType onFullSound = eSoundFXType.None)
		{
			return GAME.RunCR(TinyCR.FloatCounter(newProgress => 
			{
				// Each step shows the counter rounded to a whole number and the clamped fill, e.g.
				// going from 1200 to 1500 against 2000 moves the fill from 0.6 to 0.75.
				float newProgressFill = newProgress / reqProgress;
				progressText_UILabel.text = $"{Mathf.RoundToInt(newProgress).ToCommaString()}/{reqProgress.ToCommaString()}";
				progressFilling_UISprite.fillAmount = Mathf.Clamp01(newProgressFill);
			}, progress, finalProgress, fillTime, TinyUI.curves.slowToFast, 0f, () => 
			{
				// When the count ends, the text and fill are set to the exact final values and the
				// text pops. onFullSound plays only if a sound other than None was given and
				// progress is at least reqProgress.
				progressText_UILabel.text = $"{((int)finalProgress).ToCommaString()}/{reqProgress.ToCommaString()}";
				progressFilling_UISprite.fillAmount = Mathf.Clamp01(finalProgress / reqProgress);
				TinyCR.Pop(progressText_Transform, 0.2f, 0.2f);
				if(progress >= reqProgress && onFullSound != eSoundFXType.None) Game.PlaySound(onFullSound, null, -1);
			}, false));
		}

		/// <summary>
		/// Base teardown first, then the bar goes back to the pool under CMP_NAME, matching Spawn.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
