/*
 * Shows one step of a rewarded-ad reward track. SetContent compares the step's index with the
 * player's current index to choose one of three looks. A passed step shows a check mark and no
 * amount. The current step is enlarged and highlighted. A later step shows its amount in full
 * colour. The amount comes from the shop's rewarded-ads growth config. The current step can also
 * play a pop-and-flash gather effect, either after a delay from SetContent or on demand via
 * GatherEffect.
 */
using PRIDALIN.ArenaStars;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpAdReward : TinyCmp
	{
		private const string CMP_NAME = "CmpAdReward";
		private static GameObject prefab;
		[System.NonSerialized]
		public bool instafound;
		[System.NonSerialized]
		public TinyLabel AmountLabel_TinyLabel;
		[System.NonSerialized]
		public Transform CmpAdReward_Transform;
		[System.NonSerialized]
		public Transform Highlight_Transform;
		[System.NonSerialized]
		public Transform Icon_Transform;
		[System.NonSerialized]
		public Transform CheckIcon_Transform;
		[System.NonSerialized]
		public Transform AmountLabel_Transform;
		[System.NonSerialized]
		public UILabel AmountLabel_UILabel;
		[System.NonSerialized]
		public UISprite Highlight_UISprite;
		[System.NonSerialized]
		public UISprite Icon_UISprite;
		[System.NonSerialized]
		public UISprite CheckIcon_UISprite;

		/// <summary>
		/// True when the player has moved past this step.
		/// </summary>
		public bool achieved;
		public bool isCurrentIndex;
		/// <summary>
		/// True for steps after the player's current one.
		/// </summary>
		public bool available;

		/// <summary>
		/// Assigns each field by name from a component dictionary, then records every child
		/// widget's depth in _initialDepths.
		/// </summary>
		private void Instafind()
		{
			InstaFinderUtils.Dic(gameObject, out var instaFinder);
			instafound = true;
			InstaFinderUtils.Set(ref AmountLabel_TinyLabel, "AmountLabel_TinyLabel", instaFinder);
			InstaFinderUtils.Set(ref CmpAdReward_Transform, "CmpAdReward_Transform", instaFinder);
			InstaFinderUtils.Set(ref Highlight_Transform, "Highlight_Transform", instaFinder);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", instaFinder);
			InstaFinderUtils.Set(ref CheckIcon_Transform, "CheckIcon_Transform", instaFinder);
			InstaFinderUtils.Set(ref AmountLabel_Transform, "AmountLabel_Transform", instaFinder);
			InstaFinderUtils.Set(ref AmountLabel_UILabel, "AmountLabel_UILabel", instaFinder);
			InstaFinderUtils.Set(ref Highlight_UISprite, "Highlight_UISprite", instaFinder);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", instaFinder);
			InstaFinderUtils.Set(ref CheckIcon_UISprite, "CheckIcon_UISprite", instaFinder);

			var widgets = CmpAdReward_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		public static CmpAdReward Spawn(Transform parent)
		{
			var cmp = TinyCmp.ObjFromPrefab<CmpAdReward>(ref prefab, CMP_NAME, parent) as CmpAdReward;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Scale is reset only on first creation; a reused instance keeps whatever scale it
				// had.
				cmp.transform.localScale = Vector3.one;
			}

			return cmp;
		}

		/// <summary>
		/// Example with playersCurrentIndex 2: index 1 is achieved, index 2 is current, index 3 is
		/// available. With the default of -1, every non-negative index is available and none is
		/// current.
		/// </summary>
		public void SetContent(AdRewardContent content, int index, int playersCurrentIndex = -1, bool showGatherEffect = false)
		{
			var old_achieved = achieved;
			var old_available = available;
			var amount = DefManager.shopDefsFile.rewardedAdsConfig.GetGrowthValue(content);
			AmountLabel_UILabel.text = amount.ToCommaString();
			achieved = playersCurrentIndex > index;
			isCurrentIndex = index == playersCurrentIndex;
			available = !achieved && index > playersCurrentIndex;
			var gatherEffect = isCurrentIndex;

			Icon_UISprite.spriteName = content.currency.IconName();
			// Icons for passed steps are greyed out; current and later steps stay white.
			Icon_UISprite.color = available || isCurrentIndex ? Color.white : Colors.DISABLED_COLOR;
			var scale = 1.5f;
			Icon_Transform.localScale = isCurrentIndex ? new Vector3(scale, scale, scale) : Vector3.one;
			CheckIcon_Transform.SetActive(achieved);
			AmountLabel_Transform.SetActive(available || isCurrentIndex);
			Highlight_Transform.SetActive(isCurrentIndex);

			if (achieved)
			{
				// Clears the text set above, so passed steps show only the check icon.
				AmountLabel_UILabel.text = string.Empty;
			}

			// Only the current step gathers, and only when the caller asks for it.
			if (showGatherEffect && gatherEffect)
			{
				// Waits 2 seconds, then pops and flashes exactly as GatherEffect does.
				MonoBehaviorUtility.DelayedFunction(() =>
				{
					TinyCR.Pop(transform, 0.2f, 0.2f);
					ScreenMain.instance.FullFlash(transform, ArenaStars.GameDefinition.fullFlashHighlight);
				}, 2f);
			}
		}

		public void GatherEffect()
		{
			TinyCR.Pop(transform, 0.2f, 0.2f);
			ScreenMain.instance.FullFlash(transform, ArenaStars.GameDefinition.fullFlashHighlight);
		}

		public override void Destroy()
		{
			base.Destroy();
			// Goes back to the pool under the same name Spawn uses.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
