using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One reward revealed from an opened chest: its icon and amount, and for a card the card's
	/// progress bar from what the player had to what the reward adds. A reward the screen marks
	/// as new shows the "new" badge.
	/// </summary>
	public class CmpUnlockedItem : TinyCmp
	{
		const string CMP_NAME = "CmpUnlockedItem";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpUnlockedItem_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform NewContainer_Transform;
		[NonSerialized] public Transform ProgressBarDock_Transform;
		[NonSerialized] public Transform amountLabel_Transform;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel nameLabel_UILabel;
		[NonSerialized] public UILabel amountLabel_UILabel;
		[NonSerialized] public UIWidget BottomContainer_UIWidget;
		[NonSerialized] public UIWidget CmpUnlockedItem_UIWidget;

		[NonSerialized] public eRewardType rewardType;
		[NonSerialized] public eRarityType rarity;
		[NonSerialized] public CardDef cardDef;
		[NonSerialized] public int finalRewardAmount;
		/// <summary>
		/// Which on-screen slot the item travels to; the chest screen moves it down as older items
		/// leave.
		/// </summary>
		[NonSerialized] public int destinationIndex;
		[NonSerialized] public CmpUnitProgressBar progressBar;

		private TinySprite[] _effects;
		private Coroutine _countCR;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpUnlockedItem_Transform, "CmpUnlockedItem_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref NewContainer_Transform, "NewContainer_Transform", dic);
			InstaFinderUtils.Set(ref ProgressBarDock_Transform, "ProgressBarDock_Transform", dic);
			InstaFinderUtils.Set(ref amountLabel_Transform, "amountLabel_Transform", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref nameLabel_UILabel, "nameLabel_UILabel", dic);
			InstaFinderUtils.Set(ref amountLabel_UILabel, "amountLabel_UILabel", dic);
			InstaFinderUtils.Set(ref BottomContainer_UIWidget, "BottomContainer_UIWidget", dic);
			InstaFinderUtils.Set(ref CmpUnlockedItem_UIWidget, "CmpUnlockedItem_UIWidget", dic);
		}

		public static CmpUnlockedItem Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpUnlockedItem>(ref prefab, CMP_NAME, parent) as CmpUnlockedItem;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp._effects = TinySprite.Init(new UIWidget[] { cmp.Icon_UISprite });
				cmp.progressBar = CmpUnitProgressBar.Spawn(cmp.ProgressBarDock_Transform);
			}
			return cmp;
		}

		/// <summary>
		/// Call before the reward is added to the player's cards, so the bar starts from what the
		/// player had.
		/// </summary>
		public void SetContent(RewardInst reward)
		{
			rewardType = reward.rewardType;
			finalRewardAmount = reward.amount;
			cardDef = null;
			rarity = eRarityType.Common;
			destinationIndex = 0;
			NewContainer_Transform.SetActive(false);
			amountLabel_UILabel.text = string.Empty;
			ProgressBarDock_Transform.SetActive(false);

			switch (rewardType)
			{
				case eRewardType.SoftCurrency:
					Icon_UISprite.spriteName = "Icon_Reward_Coins";
					nameLabel_UILabel.text = TinyLoc.GetText("ui_soft_currency_name");
					break;
				case eRewardType.HardCurrency:
					Icon_UISprite.spriteName = "Icon_Reward_Gems";
					nameLabel_UILabel.text = TinyLoc.GetText("ui_hard_currency_name");
					break;
				case eRewardType.Card:
					cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
					rarity = cardDef.rarity;
					Icon_UISprite.spriteName = cardDef.IconName;
					nameLabel_UILabel.text = cardDef.Name;
					ShowCardProgress();
					break;
				default:
					Icon_UISprite.spriteName = string.Empty;
					nameLabel_UILabel.text = string.Empty;
					break;
			}
		}

		private void ShowCardProgress()
		{
			CardInst owned = PlayerManager.cards != null ? PlayerManager.cards.GetInst(cardDef.id) : null;
			int level = owned != null ? owned.level : 1;
			int progress = owned != null ? owned.progress : 0;
			bool requiresArtifact;
			var progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, cardDef.rarity, out requiresArtifact);
			bool maxed = progression == null || requiresArtifact;
			progressBar.SetContent(level, progress, maxed ? 0 : progression.amount, maxed, cardDef.rarity, null, false, finalRewardAmount);
			ProgressBarDock_Transform.SetActive(true);
		}

		/// <summary>
		/// Counts the amount label up from zero to the reward over time seconds.
		/// </summary>
		public void CountUpFinalRewards(float time)
		{
			GAME.StopCR(ref _countCR);
			_countCR = GAME.RunCR(TinyCR.IntCounter((value) =>
				{
					amountLabel_UILabel.text = value.ToCommaString();
				},
				0, finalRewardAmount, time, TinyUI.curves.slowToFast, 0, () =>
				{
					amountLabel_UILabel.text = finalRewardAmount.ToCommaString();
					TinyCR.Pop(amountLabel_Transform, 0.2f, 0.2f);
				}));
		}

		/// <summary>
		/// Flashes the item's icon in the given colour with the args' timing.
		/// </summary>
		public void Highlight(TinySprite.HighlightArgs args, Color color)
		{
			var tinted = new TinySprite.HighlightArgs
			{
				color = color,
				curve = args.curve,
				highlightMax = args.highlightMax,
				time = args.time
			};
			_effects.RunFuncOnAll(x => x.Highlight(tinted));
		}

		public override void Destroy()
		{
			GAME.StopCR(ref _countCR);
			cardDef = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
