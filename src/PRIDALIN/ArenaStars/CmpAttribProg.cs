/*
 * Shows one attribute as a value label and a fill bar that counts from a start value to an end
 * value. SetContent stores the values and empties the bar. FillStats must come after it, because
 * the coroutine it starts through GAME.RunCR reads startVal, endVal, maxVal and decimalPlaces from
 * the fields. Spawn binds the child components and, on first use, wraps all widgets into
 * tinySprites, which the finished count highlights. Destroy hands the object back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpAttribProg : TinyCmp
	{
		const string CMP_NAME = "CmpAttribProg";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyLabel attribName_TinyLabel;
		[NonSerialized] public TinyLabel attribValue_TinyLabel;
		[NonSerialized] public Transform CmpAttribProg_Transform;
		[NonSerialized] public Transform backing_Transform;
		[NonSerialized] public Transform attributeIcon_Transform;
		[NonSerialized] public Transform attribName_Transform;
		[NonSerialized] public Transform attribBarBG_Transform;
		[NonSerialized] public Transform attribValue_Transform;
		[NonSerialized] public Transform attribBarFill_Transform;
		[NonSerialized] public UILabel attribName_UILabel;
		[NonSerialized] public UILabel attribValue_UILabel;
		[NonSerialized] public UISprite backing_UISprite;
		[NonSerialized] public UISprite attributeIcon_UISprite;
		[NonSerialized] public UISprite attribBarBG_UISprite;
		[NonSerialized] public UISprite attribBarFill_UISprite;
		
		/// <summary>
		/// Binds each field from this object's component dictionary by the name shown, then marks
		/// the object as found so Spawn skips this next time.
		/// </summary>
		private void Instafind()
		{
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set<TinyLabel>(ref attribName_TinyLabel, "attribName_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref attribValue_TinyLabel, "attribValue_TinyLabel", dic);
			InstaFinderUtils.Set<Transform>(ref CmpAttribProg_Transform, "CmpAttribProg_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref backing_Transform, "backing_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref attributeIcon_Transform, "attributeIcon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref attribName_Transform, "attribName_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref attribBarBG_Transform, "attribBarBG_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref attribValue_Transform, "attribValue_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref attribBarFill_Transform, "attribBarFill_Transform", dic);
			InstaFinderUtils.Set<UILabel>(ref attribName_UILabel, "attribName_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref attribValue_UILabel, "attribValue_UILabel", dic);
			InstaFinderUtils.Set<UISprite>(ref backing_UISprite, "backing_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref attributeIcon_UISprite, "attributeIcon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref attribBarBG_UISprite, "attribBarBG_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref attribBarFill_UISprite, "attribBarFill_UISprite", dic);
		}
		public static CmpAttribProg Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpAttribProg>( ref prefab, CMP_NAME, parent ) as CmpAttribProg;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Covers every active widget on or under the root, including the bar, icon and
				// labels.
				cmp.tinySprites = TinySprite.Init(cmp.transform.GetComponentsInChildren<UIWidget>());
			}
			return cmp;
		}
		
		/// <summary>
		/// Only stores values and resets the bar to empty. Nothing counts or changes on screen
		/// until FillStats runs.
		/// </summary>
		public void SetContent(string title, string iconName, float startVal, float endVal, int decimalPlaces, float maxVal)
		{
			
			attribName_UILabel.text = title;
			attributeIcon_UISprite.spriteName = iconName;
			attribBarFill_UISprite.fillAmount = 0;

			this.startVal = startVal;
			this.endVal	= endVal;
			this.maxVal = maxVal;
			this.decimalPlaces = decimalPlaces;		
		    
	    }

		public Coroutine FillStats(float fillTime, AnimationCurve curve)
		{
			return GAME.RunCR(barFillCR(fillTime, curve));
		}

		/// <summary>
		/// Each counter step writes the value and sets the fill to newVal / maxVal, so 50 against a
		/// max of 200 fills a quarter of the bar. The finish callback writes endVal itself so the
		/// label ends on the exact target, then highlights every widget and pops the value label.
		/// </summary>
		public IEnumerator barFillCR(float fillTime, AnimationCurve curve)
		{
			yield return TinyCR.FloatCounter((float newVal) => {
				// With zero decimal places the value is cast to int, which truncates toward zero,
				// so 7.9 shows "7". Otherwise a fixed-point format such as "F2" is used, so 3.146
				// shows "3.15".
				if(decimalPlaces == 0)
				{
					attribValue_UILabel.text = ((int)newVal).ToString();
				}

				else
				{
					attribValue_UILabel.text = newVal.ToString($"F{decimalPlaces}");
				}

				float normalizedValue = (float)newVal / maxVal;
				attribBarFill_UISprite.fillAmount = normalizedValue;


			}, startVal, endVal, fillTime, curve, 0, () =>{
				if(decimalPlaces == 0)
				{
					attribValue_UILabel.text = ((int)endVal).ToString();
				}

				else
				{
					attribValue_UILabel.text = endVal.ToString($"F{decimalPlaces}");
				}
				tinySprites.RunFuncOnAll(x=>{
				x.Highlight(GameDefinition.buttonClickHighlight);});
				
				TinyCR.Pop(attribValue_Transform, 0.1f, 0.5f);
			}, false);
			
		}

		/// <summary>
		/// Runs the base teardown, then despawns under CMP_NAME, the same name Spawn uses.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn( this, CMP_NAME );
		}

		public TinySprite[] tinySprites;
		public float startVal;
		public float endVal;
		public float maxVal;
		public int decimalPlaces;
		public float fillTime;
	}
}
