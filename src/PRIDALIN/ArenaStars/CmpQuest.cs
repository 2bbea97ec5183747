/*
 * Drives one quest card in the UI, switching between an in-progress view, a claimable prize, a
 * no-reward panel and a collected panel, based on a PlayerQuestInst. Spawn creates or reuses the
 * card and wires its child widgets once, SetContent binds a quest and picks the first visible
 * panel, and Tick must then be called every frame to refresh text, colours and the countdown and
 * to start animations. The displayed progress and level are kept apart from the quest's real
 * values, so CountUpCR can animate the bar toward them, crossing reward tiers one at a time.
 * CollectClicked sends the claim to the server and applies the result when the response arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	public class CmpQuest : TinyCmp
	{
		static GameObject prefab;
		private const string CMP_NAME = "CmpQuest";

		/// <summary>
		/// The fields from here to instafound are filled by Instafind, looked up by name from a
		/// dictionary built over this object's hierarchy; they are NonSerialized so Unity never
		/// stores them and they are valid only after that lookup.
		/// </summary>
		[System.NonSerialized] public UnityEngine.BoxCollider2D QuestPrizeBackingDark_BoxCollider2D;
		[System.NonSerialized] public TinyButton QuestPrizeBackingDark_TinyButton;
		[System.NonSerialized] public TinyLabel NoRewardLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel InProgressFillLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel InProgressInfoLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel InProgressTimeLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel InProgressLevelLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel InProgressLevel_TinyLabel;
		[System.NonSerialized] public TinyLabel QuestPrizeLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel PrizeCollectedLabel_TinyLabel;
		[System.NonSerialized] public TinyLabel QuestTitleLabel_TinyLabel;
		[System.NonSerialized] public UnityEngine.Transform CmpQuest_Transform;
		[System.NonSerialized] public UnityEngine.Transform Backing_Transform;
		[System.NonSerialized] public UnityEngine.Transform NoRewardContainer_Transform;
		[System.NonSerialized] public UnityEngine.Transform NoRewardBackingDark_Transform;
		[System.NonSerialized] public UnityEngine.Transform NoRewardBackingLight_Transform;
		[System.NonSerialized] public UnityEngine.Transform NoRewardLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressContainer_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressBackingLight_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressBackingDark_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressFillBacking_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressFillBar_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressFillLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressCrownBlackLine_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressCrownHighlight_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressQuestTypeIcon_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressRewardBlackLine_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressRewardHighlight_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressReward_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressInfoLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressTimeLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressLevelBacking_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressLevelLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform InProgressLevel_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeContainer_Transform;
		[System.NonSerialized] public UnityEngine.Transform glowSprite_Transform;
		[System.NonSerialized] public UnityEngine.Transform glowSpriteSoft_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeBackingDark_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeBackingLight_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeChestBlackLine_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeChestHighlight_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrize_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestPrizeCollectSpinnerContainer_Transform;
		[System.NonSerialized] public UnityEngine.Transform PrizeCollectedContainer_Transform;
		[System.NonSerialized] public UnityEngine.Transform PrizeCollectedBackingDark_Transform;
		[System.NonSerialized] public UnityEngine.Transform PrizeCollectedBackingLight_Transform;
		[System.NonSerialized] public UnityEngine.Transform PrizeCollectedLabel_Transform;
		[System.NonSerialized] public UnityEngine.Transform Coin1_Transform;
		[System.NonSerialized] public UnityEngine.Transform Coin2_Transform;
		[System.NonSerialized] public UnityEngine.Transform Gem1_Transform;
		[System.NonSerialized] public UnityEngine.Transform Coin3_Transform;
		[System.NonSerialized] public UnityEngine.Transform Chest1_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestTitleBacking_Transform;
		[System.NonSerialized] public UnityEngine.Transform QuestTitleLabel_Transform;
		[System.NonSerialized] public UILabel NoRewardLabel_UILabel;
		[System.NonSerialized] public UILabel InProgressFillLabel_UILabel;
		[System.NonSerialized] public UILabel InProgressInfoLabel_UILabel;
		[System.NonSerialized] public UILabel InProgressTimeLabel_UILabel;
		[System.NonSerialized] public UILabel InProgressLevelLabel_UILabel;
		[System.NonSerialized] public UILabel InProgressLevel_UILabel;
		[System.NonSerialized] public UILabel QuestPrizeLabel_UILabel;
		[System.NonSerialized] public UILabel PrizeCollectedLabel_UILabel;
		[System.NonSerialized] public UILabel QuestTitleLabel_UILabel;
		[System.NonSerialized] public UILiveEffect glowSprite_UILiveEffect;
		[System.NonSerialized] public UILiveEffect QuestPrizeLabel_UILiveEffect;
		[System.NonSerialized] public UISprite Backing_UISprite;
		[System.NonSerialized] public UISprite NoRewardBackingDark_UISprite;
		[System.NonSerialized] public UISprite NoRewardBackingLight_UISprite;
		[System.NonSerialized] public UISprite InProgressBackingLight_UISprite;
		[System.NonSerialized] public UISprite InProgressBackingDark_UISprite;
		[System.NonSerialized] public UISprite InProgressFillBacking_UISprite;
		[System.NonSerialized] public UISprite InProgressFillBar_UISprite;
		[System.NonSerialized] public UISprite InProgressCrownBlackLine_UISprite;
		[System.NonSerialized] public UISprite InProgressCrownHighlight_UISprite;
		[System.NonSerialized] public UISprite InProgressQuestTypeIcon_UISprite;
		[System.NonSerialized] public UISprite InProgressRewardBlackLine_UISprite;
		[System.NonSerialized] public UISprite InProgressRewardHighlight_UISprite;
		[System.NonSerialized] public UISprite InProgressReward_UISprite;
		[System.NonSerialized] public UISprite InProgressLevelBacking_UISprite;
		[System.NonSerialized] public UISprite glowSprite_UISprite;
		[System.NonSerialized] public UISprite glowSpriteSoft_UISprite;
		[System.NonSerialized] public UISprite QuestPrizeBackingDark_UISprite;
		[System.NonSerialized] public UISprite QuestPrizeBackingLight_UISprite;
		[System.NonSerialized] public UISprite QuestPrizeChestBlackLine_UISprite;
		[System.NonSerialized] public UISprite QuestPrizeChestHighlight_UISprite;
		[System.NonSerialized] public UISprite QuestPrize_UISprite;
		[System.NonSerialized] public UISprite PrizeCollectedBackingDark_UISprite;
		[System.NonSerialized] public UISprite PrizeCollectedBackingLight_UISprite;
		[System.NonSerialized] public UISprite Coin1_UISprite;
		[System.NonSerialized] public UISprite Coin2_UISprite;
		[System.NonSerialized] public UISprite Gem1_UISprite;
		[System.NonSerialized] public UISprite Coin3_UISprite;
		[System.NonSerialized] public UISprite Chest1_UISprite;
		[System.NonSerialized] public UISprite QuestTitleBacking_UISprite;
		/// <summary>
		/// True once Instafind has run on this instance; Spawn checks it so a reused instance is
		/// not wired a second time.
		/// </summary>
		[System.NonSerialized] public bool instafound;

		/// <summary>
		/// The quest currently bound by SetContent; null means Tick does nothing.
		/// </summary>
		public PlayerQuestInst questInst;

		/// <summary>
		/// Progress and level as currently drawn on the card, which may lag behind
		/// questInst.progress and questInst.level until CountUpCR has animated up to them.
		/// </summary>
		private int _currentProgress;
		private int _currentLevel;
		/// <summary>
		/// Handle of the running count-up coroutine, or null when none is running; Tick starts a
		/// new one only while this is null, and the coroutine clears it when it ends.
		/// </summary>
		private Coroutine _countUpCR;
		private TinySprite _rewardSprite;
		private TinySprite _questTypeIcon;
		private CmpSpinner _collectSpinner;
		/// <summary>
		/// Set once the end-of-quest panels have been shown, so ShowEndOfQuestState runs its panel
		/// switch and flash only once per SetContent.
		/// </summary>
		private bool _shownEndState = false;
		/// <summary>
		/// Blocks repeated collect clicks while a claim request is outstanding.
		/// </summary>
		private bool _waitingForServerCall = false;

		void Instafind()
		{
			// Builds the name-to-component dictionary d for this object's hierarchy; every Set
			// call below pulls its field out of d by the exact key string, so a renamed child or
			// component no longer matches its key.
			InstaFinderUtils.Dic(this.gameObject, out var d);
            this.instafound = true;
            InstaFinderUtils.Set(ref this.QuestPrizeBackingDark_BoxCollider2D, "QuestPrizeBackingDark_BoxCollider2D", d);
            InstaFinderUtils.Set(ref this.QuestPrizeBackingDark_TinyButton, "QuestPrizeBackingDark_TinyButton", d);
            InstaFinderUtils.Set(ref this.NoRewardLabel_TinyLabel, "NoRewardLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.InProgressFillLabel_TinyLabel, "InProgressFillLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.InProgressInfoLabel_TinyLabel, "InProgressInfoLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.InProgressTimeLabel_TinyLabel, "InProgressTimeLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.InProgressLevelLabel_TinyLabel, "InProgressLevelLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.InProgressLevel_TinyLabel, "InProgressLevel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.QuestPrizeLabel_TinyLabel, "QuestPrizeLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedLabel_TinyLabel, "PrizeCollectedLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.QuestTitleLabel_TinyLabel, "QuestTitleLabel_TinyLabel", d);
            InstaFinderUtils.Set(ref this.CmpQuest_Transform, "CmpQuest_Transform", d);
            InstaFinderUtils.Set(ref this.Backing_Transform, "Backing_Transform", d);
            InstaFinderUtils.Set(ref this.NoRewardContainer_Transform, "NoRewardContainer_Transform", d);
            InstaFinderUtils.Set(ref this.NoRewardBackingDark_Transform, "NoRewardBackingDark_Transform", d);
            InstaFinderUtils.Set(ref this.NoRewardBackingLight_Transform, "NoRewardBackingLight_Transform", d);
            InstaFinderUtils.Set(ref this.NoRewardLabel_Transform, "NoRewardLabel_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressContainer_Transform, "InProgressContainer_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressBackingLight_Transform, "InProgressBackingLight_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressBackingDark_Transform, "InProgressBackingDark_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressFillBacking_Transform, "InProgressFillBacking_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressFillBar_Transform, "InProgressFillBar_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressFillLabel_Transform, "InProgressFillLabel_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressCrownBlackLine_Transform, "InProgressCrownBlackLine_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressCrownHighlight_Transform, "InProgressCrownHighlight_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressQuestTypeIcon_Transform, "InProgressQuestTypeIcon_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressRewardBlackLine_Transform, "InProgressRewardBlackLine_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressRewardHighlight_Transform, "InProgressRewardHighlight_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressReward_Transform, "InProgressReward_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressInfoLabel_Transform, "InProgressInfoLabel_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressTimeLabel_Transform, "InProgressTimeLabel_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressLevelBacking_Transform, "InProgressLevelBacking_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressLevelLabel_Transform, "InProgressLevelLabel_Transform", d);
            InstaFinderUtils.Set(ref this.InProgressLevel_Transform, "InProgressLevel_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeContainer_Transform, "QuestPrizeContainer_Transform", d);
            InstaFinderUtils.Set(ref this.glowSprite_Transform, "glowSprite_Transform", d);
            InstaFinderUtils.Set(ref this.glowSpriteSoft_Transform, "glowSpriteSoft_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeBackingDark_Transform, "QuestPrizeBackingDark_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeBackingLight_Transform, "QuestPrizeBackingLight_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeChestBlackLine_Transform, "QuestPrizeChestBlackLine_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeChestHighlight_Transform, "QuestPrizeChestHighlight_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrize_Transform, "QuestPrize_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeLabel_Transform, "QuestPrizeLabel_Transform", d);
            InstaFinderUtils.Set(ref this.QuestPrizeCollectSpinnerContainer_Transform, "QuestPrizeCollectSpinnerContainer_Transform", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedContainer_Transform, "PrizeCollectedContainer_Transform", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedBackingDark_Transform, "PrizeCollectedBackingDark_Transform", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedBackingLight_Transform, "PrizeCollectedBackingLight_Transform", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedLabel_Transform, "PrizeCollectedLabel_Transform", d);
            InstaFinderUtils.Set(ref this.Coin1_Transform, "Coin1_Transform", d);
            InstaFinderUtils.Set(ref this.Coin2_Transform, "Coin2_Transform", d);
            InstaFinderUtils.Set(ref this.Gem1_Transform, "Gem1_Transform", d);
            InstaFinderUtils.Set(ref this.Coin3_Transform, "Coin3_Transform", d);
            InstaFinderUtils.Set(ref this.Chest1_Transform, "Chest1_Transform", d);
            InstaFinderUtils.Set(ref this.QuestTitleBacking_Transform, "QuestTitleBacking_Transform", d);
            InstaFinderUtils.Set(ref this.QuestTitleLabel_Transform, "QuestTitleLabel_Transform", d);
            InstaFinderUtils.Set(ref this.NoRewardLabel_UILabel, "NoRewardLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.InProgressFillLabel_UILabel, "InProgressFillLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.InProgressInfoLabel_UILabel, "InProgressInfoLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.InProgressTimeLabel_UILabel, "InProgressTimeLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.InProgressLevelLabel_UILabel, "InProgressLevelLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.InProgressLevel_UILabel, "InProgressLevel_UILabel", d);
            InstaFinderUtils.Set(ref this.QuestPrizeLabel_UILabel, "QuestPrizeLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedLabel_UILabel, "PrizeCollectedLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.QuestTitleLabel_UILabel, "QuestTitleLabel_UILabel", d);
            InstaFinderUtils.Set(ref this.glowSprite_UILiveEffect, "glowSprite_UILiveEffect", d);
            InstaFinderUtils.Set(ref this.QuestPrizeLabel_UILiveEffect, "QuestPrizeLabel_UILiveEffect", d);
            InstaFinderUtils.Set(ref this.Backing_UISprite, "Backing_UISprite", d);
            InstaFinderUtils.Set(ref this.NoRewardBackingDark_UISprite, "NoRewardBackingDark_UISprite", d);
            InstaFinderUtils.Set(ref this.NoRewardBackingLight_UISprite, "NoRewardBackingLight_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressBackingLight_UISprite, "InProgressBackingLight_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressBackingDark_UISprite, "InProgressBackingDark_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressFillBacking_UISprite, "InProgressFillBacking_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressFillBar_UISprite, "InProgressFillBar_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressCrownBlackLine_UISprite, "InProgressCrownBlackLine_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressCrownHighlight_UISprite, "InProgressCrownHighlight_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressQuestTypeIcon_UISprite, "InProgressQuestTypeIcon_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressRewardBlackLine_UISprite, "InProgressRewardBlackLine_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressRewardHighlight_UISprite, "InProgressRewardHighlight_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressReward_UISprite, "InProgressReward_UISprite", d);
            InstaFinderUtils.Set(ref this.InProgressLevelBacking_UISprite, "InProgressLevelBacking_UISprite", d);
            InstaFinderUtils.Set(ref this.glowSprite_UISprite, "glowSprite_UISprite", d);
            InstaFinderUtils.Set(ref this.glowSpriteSoft_UISprite, "glowSpriteSoft_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestPrizeBackingDark_UISprite, "QuestPrizeBackingDark_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestPrizeBackingLight_UISprite, "QuestPrizeBackingLight_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestPrizeChestBlackLine_UISprite, "QuestPrizeChestBlackLine_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestPrizeChestHighlight_UISprite, "QuestPrizeChestHighlight_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestPrize_UISprite, "QuestPrize_UISprite", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedBackingDark_UISprite, "PrizeCollectedBackingDark_UISprite", d);
            InstaFinderUtils.Set(ref this.PrizeCollectedBackingLight_UISprite, "PrizeCollectedBackingLight_UISprite", d);
            InstaFinderUtils.Set(ref this.Coin1_UISprite, "Coin1_UISprite", d);
            InstaFinderUtils.Set(ref this.Coin2_UISprite, "Coin2_UISprite", d);
            InstaFinderUtils.Set(ref this.Gem1_UISprite, "Gem1_UISprite", d);
            InstaFinderUtils.Set(ref this.Coin3_UISprite, "Coin3_UISprite", d);
            InstaFinderUtils.Set(ref this.Chest1_UISprite, "Chest1_UISprite", d);
            InstaFinderUtils.Set(ref this.QuestTitleBacking_UISprite, "QuestTitleBacking_UISprite", d);


			// Records the starting depth of every widget under the card in _initialDepths, so
			// later code can restore the draw order; this runs after the Sets because it needs
			// CmpQuest_Transform.
			this.CmpQuest_Transform.GetComponentsInChildren<UIWidget>().Foreach((w) => {
				this._initialDepths.Add(w, w.depth);
			});
		}

		public static CmpQuest Spawn (Transform parent)
		{
			// Passes the static prefab field by reference, so all cards share that one field for
			// the prefab.
			var i = TinyCmp.ObjFromPrefab<CmpQuest>(ref prefab, CMP_NAME, parent);
			var returnComponent = i as CmpQuest;
            // A card that has already been wired keeps instafound set, so reuse skips both the
            // lookup and Initialize; running Initialize again would spawn a second spinner and
            // reassign the click callback.
            if(!returnComponent.instafound)
            {
                returnComponent.Instafind();
                returnComponent.Initialize();
            }
			return returnComponent;
		}

		/// <summary>
		/// One-time setup: wraps the reward and quest-type sprites in TinySprite helpers so they
		/// can be highlighted, routes clicks on the dark prize backing to CollectClicked, and
		/// creates the collect spinner hidden until a claim starts.
		/// </summary>
		void Initialize()
		{
			this._rewardSprite = new TinySprite();
			this._rewardSprite.Init(InProgressReward_UISprite);

			this._questTypeIcon = new TinySprite();
			this._questTypeIcon.Init(this.InProgressQuestTypeIcon_UISprite);

			QuestPrizeBackingDark_TinyButton.clickCallback = CollectClicked;

			this._collectSpinner = CmpSpinner.Spawn(QuestPrizeCollectSpinnerContainer_Transform);
			this.QuestPrizeCollectSpinnerContainer_Transform.SetActive(false);
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Binds a quest and resets the card to match it; passing null only clears questInst and
		/// leaves the widgets as they were.
		/// </summary>
		public void SetContent(PlayerQuestInst qi)
		{
			this.questInst = qi;
			if(this.questInst == null) return;

			// Rewards are refreshed before anything reads qi.rewards below, because the tier count
			// and goals all come from that array.
			this.questInst.UpdateRewards();

			// The drawn values jump straight to the quest's real ones here, so binding a quest
			// shows no count-up; only later changes to questInst.progress are animated by Tick.
			this._currentProgress = this.questInst.progress;
			this._currentLevel = this.questInst.level;

			this._shownEndState = false;

			// All four panels are hidden first so that at most the one picked below is turned on.
			this.NoRewardContainer_Transform.SetActive(false);
			this.InProgressContainer_Transform.SetActive(false);
			this.QuestPrizeContainer_Transform.SetActive(false);
			this.PrizeCollectedContainer_Transform.SetActive(false);
			// The level badge is only shown when the quest has more than one reward tier.
			this.InProgressLevelBacking_Transform.SetActive(qi.rewards.Length > 1);
	
			this.InProgressQuestTypeIcon_UISprite.spriteName = this.questInst.IconName;
			var timeToEnd = TinyApiServer.GetTimeSpanUntil(this.questInst.endTime);
			// Panel choice: all tiers done (level at or past the reward count) goes to the end
			// state; otherwise time left shows the in-progress panel; otherwise, if at least one
			// tier was reached, the prize panel. An expired quest at level 0 shows nothing here,
			// but the Tick(0) call at the end reaches ShowEndOfQuestState, which then shows the
			// no-reward panel.
			if(qi.level >= qi.rewards.Length)
			{
				this.ShowEndOfQuestState();
			}
			else if(timeToEnd.TotalSeconds >= 0)
			{
				this.InProgressContainer_Transform.SetActive(true);
			}
			else if(this.questInst.level > 0)
			{
				this.QuestPrizeContainer_Transform.SetActive(true);
			}

			// The next tier's reward, or null once every tier is reached, in which case the bar,
			// level label and reward icon are left untouched.
			var rewardDef = qi.level < qi.rewards.Length ? qi.rewards[qi.level] : null;
			if(rewardDef != null)
			{
				// Fraction toward the current tier, e.g. progress 30 of goal 120 fills the bar to
				// 0.25; with a goal of 0 the float division gives infinity or NaN instead of
				// throwing.
				var fillPerc = qi.progress / (float)rewardDef.goal;
				this.UpdateProgressBar(qi.progress, rewardDef.goal, fillPerc);

				this.UpdateLevelRewardLabel(qi.level);
				var spriteName = this.GetRewardSpriteName(rewardDef.reward);
				this.InProgressReward_UISprite.spriteName = spriteName;
			}

			// Runs one zero-length tick straight away so labels, colours and the time text are
			// filled before the next frame.
			this.Tick(0);
		}

		/// <summary>
		/// Per-frame refresh; dt only advances the collect spinner.
		/// </summary>
		public void Tick(float dt)
		{
			if(this.questInst == null) return;

			if(this._collectSpinner != null)
				this._collectSpinner.Tick(dt);

			// Title, description and style colours are reapplied every tick, so changes made to
			// the bound quest show up without calling SetContent again.
			this.QuestTitleLabel_UILabel.text = this.questInst.Name;
			this.InProgressInfoLabel_UILabel.text = this.questInst.Desc;

			// Colours come from the QuestColorStyleDef found by the quest's styleDefId.
			var style = TinyDefinition.LookupDefinition<QuestColorStyleDef>(this.questInst.styleDefId);
			this.InProgressBackingLight_UISprite.color = style.backingLightColor;
			this.InProgressBackingDark_UISprite.color = style.backingDarkColor;
			this.InProgressFillBacking_UISprite.color = style.progressBarBg;
			this.InProgressFillBar_UISprite.color = style.progressBarFill;

			var timeToEnd = TinyApiServer.GetTimeSpanUntil(this.questInst.endTime);
			// While time remains, the localized "quest_ends_in" text has its {TIMESPAN} token
			// replaced with the remaining time; once the end time has passed the label is cleared.
			this.InProgressTimeLabel_UILabel.text = timeToEnd.TotalSeconds >= 0 ? TinyLoc.GetText("quest_ends_in").Replace("{TIMESPAN}", timeToEnd.ToHMSTimeLeftString()) : string.Empty;

			if(!this._shownEndState)
			{
				if(timeToEnd.TotalSeconds >= 0)
				{
					// A count-up starts only when none is running, the real progress differs from
					// the drawn one, and the screen is neither mid-transition nor recentering the
					// camera, so the animation is not played while the card is moving out of view.
					if(this._countUpCR == null && this._currentProgress != this.questInst.progress
						&& !ScreenOverlay.instance.inScreenTransition
						&& !ScreenMain.managementCamera.centeringToBounds
					)
					{
						this._countUpCR = MonoBehaviorUtility.StartCR(this.CountUpCR());
					}
				}
				else
				{
					// Once time has run out, the end state waits for any running count-up to
					// finish, so the animation is not cut off by the panel switch.
					if(this._countUpCR == null)
					{
						this.ShowEndOfQuestState();
					}
				}
			}
		}

		/// <summary>
		/// Switches to the final panel: the prize panel when the quest has reached a tier,
		/// otherwise the no-reward panel, then flashes every widget on the card.
		/// </summary>
		void ShowEndOfQuestState()
		{
			if(this._shownEndState) return;
			this._shownEndState = true;

			this.InProgressContainer_Transform.SetActive(false);

			// The level counts tiers already reached, so the last earned tier is level - 1; e.g.
			// level 2 gives reward index 1, while level 0 gives no reward and leads to the
			// no-reward panel.
			var rewardLevel = this.questInst.level - 1;
			var rewardDef = this.questInst.level > 0 ? this.questInst.rewards.ClampedElement(rewardLevel) : null;
			this.NoRewardContainer_Transform.SetActive(rewardDef == null);
			this.QuestPrizeContainer_Transform.SetActive(rewardDef != null);

			if(rewardDef != null)
			{
				var reward = rewardDef.reward;
				var spriteName = this.GetRewardSpriteName(reward);
				this.QuestPrize_UISprite.spriteName = spriteName;
			}

			var gd = ArenaStars.GameDefinition;
			// Wraps every widget on the card in new TinySprite tweens and flashes each one with
			// the game's full-flash highlight colour.
			var newTweens = TinySprite.Init(this.CmpQuest_Transform.GetComponentsInChildren<UIWidget>());
			newTweens.Foreach((c) => {
				c.Highlight(gd.fullFlashHighlight);
			});
		}

		/// <summary>
		/// Animates the drawn progress up to the quest's real progress, one tier per loop pass.
		/// Example: drawn level 0 at 3/10, real level 1 at 4/20 with three tiers. Pass one counts 3
		/// to 10, flashes the reward icon, moves to level 1 and subtracts 10 (leaving 0 if the
		/// count ended at the goal), swaps in the next reward icon, plays the burst and drains the
		/// old bar to 0, then resets to 0/20. Pass two has matching levels, counts 0 to 4 and
		/// stops.
		/// </summary>
		IEnumerator CountUpCR()
		{
			var gd = ArenaStars.GameDefinition;
			// Indexes with the drawn level, which is always below the reward count here, since
			// once every tier is reached SetContent or this coroutine has already shown the end
			// state.
			var currentReward = this.questInst.rewards[this._currentLevel];
			var shouldAnimate = true;

			while(shouldAnimate)
			{
				var start = this._currentProgress;
				// While the drawn level is behind, the bar fills only to the current tier's goal;
				// once the levels match it fills to the real progress.
				var target = this._currentLevel != this.questInst.level ? currentReward.goal : this.questInst.progress;

				yield return TinyCR.FloatCounter((val) => {
					// Compared before _currentProgress is reassigned, so the quest icon pops and
					// flashes once each time the whole-number value changes, not on every frame of
					// the count.
					if(this._currentProgress != (int)val)
					{
						TinyCR.Pop(this.InProgressQuestTypeIcon_Transform, 0.1f, 0.25f);
						this._questTypeIcon.Highlight(gd.fullFlashHighlight);
					}

					this._currentProgress = Mathf.FloorToInt(val);
					var fillPerc = val / currentReward.goal;
					this.UpdateProgressBar(this._currentProgress, currentReward.goal, fillPerc);
				}, start, target, 0.5f, TinyUI.CurrentSettings.curves.fastToSlow);

				// Levels still differing means the count just finished filling a whole tier, so
				// the tier-up sequence follows.
				if(this._currentLevel != this.questInst.level)
				{
					// Waits for the reward icon's highlight to finish before advancing the level,
					// so the flash is on the old reward's icon.
					yield return this._rewardSprite.Highlight(Color.white, 1.0f, 0.2f);

					this._currentLevel++;
					// Carries any overshoot into the next tier rather than resetting the drawn
					// progress to zero.
					this._currentProgress -= currentReward.goal;

					// Going past the last tier ends the animation on the end-of-quest panels
					// instead of loading another reward.
					if(this._currentLevel >= this.questInst.rewards.Length)
					{
						this.ShowEndOfQuestState();
						shouldAnimate = false;
					}
					else
					{
						var nextReward = this.questInst.rewards[this._currentLevel];
						var spriteName = this.GetRewardSpriteName(nextReward.reward);
						this.InProgressReward_UISprite.spriteName = spriteName;

						CmpParticleEffect.Spawn(gd.epicChestExplosion, this.InProgressReward_Transform.position.xy());

						TinyCR.Pop(this.InProgressReward_Transform, 0.1f, 0.1f);
						TinyCR.Pop(this.InProgressLevelBacking_Transform, 0.1f, 0.1f);

						this._rewardSprite.ClearHighlight();
						this.UpdateLevelRewardLabel(this._currentLevel);

						yield return new WaitForSeconds(0.5f);

						// Drains the bar from full to empty while the label counts down against
						// the finished tier's goal, since currentReward still points at the old
						// tier until the end of this block.
						yield return TinyCR.FloatCounter((val) => {
							var endMax = currentReward.goal;
							var endCurrentVal = Mathf.FloorToInt(val * endMax);
							this.UpdateProgressBar(endCurrentVal, endMax, val);
						}, 1.0f, 0.0f, 0.5f);

						// After the drain, the bar is reset to 0 against the new tier's goal
						// before the next loop pass counts up.
						this.UpdateProgressBar(0, nextReward.goal, 0);

						currentReward = nextReward;
					}
				}
				else
				{
					shouldAnimate = false;
				}
			}
			// Clearing the handle lets Tick start a later count-up or, after expiry, show the end
			// state.
			this._countUpCR = null;
		}

		void UpdateLevelRewardLabel(int level)
		{
			// Levels are 0-based, so level 0 is shown as "1".
			this.InProgressLevelLabel_UILabel.text = "" + (level + 1);
		}

		void UpdateProgressBar(int currentVal, int maxVal, float fillAmount)
		{
			// Label reads current/max, each number formatted with ToCommaString; the fill amount
			// is passed separately because during animation it follows the float value rather than
			// currentVal/maxVal.
			this.InProgressFillLabel_UILabel.text = currentVal.ToCommaString() + "/" + maxVal.ToCommaString();
			this.InProgressFillBar_UISprite.fillAmount = fillAmount;
		}

		/// <summary>
		/// Maps a reward to its icon sprite name: chests use the icon from their ChestDef, coins
		/// and gems use fixed names, and card rewards append the reward's defId to a fixed prefix;
		/// any other type gets an empty name.
		/// </summary>
		string GetRewardSpriteName(RewardInst reward)
		{
			switch (reward.rewardType)
			{
				case eRewardType.Chest:
					var chestDef = TinyDefinition.LookupDefinition<ChestDef>(reward.defId);
					return chestDef.icon;
				case eRewardType.SoftCurrency:
					return "Icon_Reward_Coins";
				case eRewardType.HardCurrency:
					return "Icon_Reward_Gems";
				case eRewardType.RandomCardOfRarity:
					var rarity = reward.defId;
					return "Icon_Reward_Card_" + rarity;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Claims the finished quest's reward; while a request is pending, further clicks are
		/// ignored.
		/// </summary>
		void CollectClicked()
		{
			if(this._waitingForServerCall) return;
			this._waitingForServerCall = true;

			// The prize label is swapped for the spinner until the server answers.
			this.QuestPrizeCollectSpinnerContainer_Transform.SetActive(true);
			this.QuestPrizeLabel_Transform.SetActive(false);

			// On success, the flag and spinner are cleared, the quest is marked collected and the
			// home screen may hide the quest card; on failure only the flag and visuals are
			// restored, so the player can click again.
			PlayerDataMediator.CollectQuestReward(this.questInst.id, (response) => {
				if (response.success)
				{
					this._waitingForServerCall = false;
					this.QuestPrizeCollectSpinnerContainer_Transform.SetActive(false);

					this.QuestPrizeLabel_Transform.SetActive(true);
					this.questInst.collected = true;

					InnerScreenHome.instance.PossiblyHideQuestComponent();

					var rewardData = response.rewardData;
					// When the response contains chest rewards, only the first chest is shown
					// through the overlay's reward screen and the quest list is updated from the
					// response; otherwise the reward data is applied to the player, reward visuals
					// are spawned at this card and the card is flashed.
					if (rewardData.chestRewards.Length > 0)
					{
						var cr = rewardData.chestRewards[0];
						var d = new OpenChestData(cr.rewardData, cr.defId);
						ScreenOverlay.instance.ShowRewards(new[] { d }, eMainSelectionType.Home);
						PlayerManager.UpdateQuests(rewardData.quests);
					}
					else
					{
						PlayerManager.ProcessRewardData(new RewardData[] { rewardData });
						ArenaStars.SpawnVisualRewards(rewardData, transform);

						ScreenMain.instance.FullFlash(this.CmpQuest_Transform, ArenaStars.GameDefinition.fullFlashHighlight);
					}
				}
				else
				{
					this._waitingForServerCall = false;
					this.QuestPrizeCollectSpinnerContainer_Transform.SetActive(false);
					this.QuestPrizeLabel_Transform.SetActive(true);
				}
			});
		}
	}
}
