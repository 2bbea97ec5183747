/*
 * Drives a Unity popup that shows one chest's details: its icon, title, arena tier, currency and
 * card rewards, unlock countdown and a purchase or rush button. Awake caches child components into
 * fields and registers the static instance. SetContent then reads a ChestInfoContent, takes the
 * chest definition from the live instance or from the plain definition, and spawns reward entries
 * hidden at alpha 0. TransInCR fades the panel in, plays rarity effects, reveals those entries one
 * at a time and only then wires the button handlers, while Tick refreshes the countdown, cost
 * visibility and bounty-crown text on each call. PurchaseClick either defers to a supplied
 * handler, rushes a locked chest for hard currency or opens a finished one, and TransOutCR kills
 * the glow, restores the overlay unless a chest is being opened, and fires the content's close
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TinyPools;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Derives from UIBase; the overridden Init, Tick, Cleanup and SetContent each call the base
    /// version before doing their own work.
    /// </summary>
    public class PopupChestInfo : UIBase
    {
        /// <summary>
        /// None of these references is saved by Unity's serializer; Awake fills each one from the
        /// component dictionary, using a key string identical to the field name.
        /// </summary>
        [NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
        [NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D BuyButton_BoxCollider2D;
        [NonSerialized] public PopupChestInfo PopupChestInfo_PopupChestInfo;
        [NonSerialized] public TinyButton Dim_TinyButton;
        [NonSerialized] public TinyButton closeButton_TinyButton;
        [NonSerialized] public TinyButton BuyButton_TinyButton;
        [NonSerialized] public TinyCmpGrid OtherGrid_TinyCmpGrid;
        [NonSerialized] public TinyLabel TitleLabel_TinyLabel;
        [NonSerialized] public TinyLabel ArenaLabel_TinyLabel;
        [NonSerialized] public TinyLabel TimeLabel_TinyLabel;
        [NonSerialized] public TinyLabel CanContainLabel_TinyLabel;
        [NonSerialized] public TinyLabel ContainsLabel_TinyLabel;
        [NonSerialized] public TinyLabel CostLabel_TinyLabel;
        [NonSerialized] public TinyLabel OpenLabel_TinyLabel;
        [NonSerialized] public TinyLabel OpenNow_TinyLabel;
        [NonSerialized] public Transform PopupChestInfo_Transform;
        [NonSerialized] public Transform Dim_Transform;
        [NonSerialized] public Transform ChestInfoContainer_Transform;
        [NonSerialized] public Transform RayFront_Transform;
        [NonSerialized] public Transform RayBack_Transform;
        [NonSerialized] public Transform Backing_Transform;
        [NonSerialized] public Transform RushContainerBackingInnerLight_Transform;
        [NonSerialized] public Transform RushContainerBackingInner_Transform;
        [NonSerialized] public Transform InfoContainer_Transform;
        [NonSerialized] public Transform closeButton_Transform;
        [NonSerialized] public Transform closeButtonInner_Transform;
        [NonSerialized] public Transform exitIcon_Transform;
        [NonSerialized] public Transform TitleContainer_Transform;
        [NonSerialized] public Transform TitleBacking_Transform;
        [NonSerialized] public Transform ArenaBacking_Transform;
        [NonSerialized] public Transform TitleLabel_Transform;
        [NonSerialized] public Transform ArenaLabel_Transform;
        [NonSerialized] public Transform WhiteDetailLeft_Transform;
        [NonSerialized] public Transform WhiteDetailRight_Transform;
        [NonSerialized] public Transform StarLeft_Transform;
        [NonSerialized] public Transform StarLeftTop_Transform;
        [NonSerialized] public Transform StarRight_Transform;
        [NonSerialized] public Transform StarRightTop_Transform;
        [NonSerialized] public Transform CurrencyContainer_Transform;
        [NonSerialized] public Transform CurrencyGrid_Transform;
        [NonSerialized] public Transform ContentBacking_Transform;
        [NonSerialized] public Transform OtherGrid_Transform;
        [NonSerialized] public Transform TimeLabel_Transform;
        [NonSerialized] public Transform CanContainLabel_Transform;
        [NonSerialized] public Transform ContainsLabel_Transform;
        [NonSerialized] public Transform BuyButtonContainer_Transform;
        [NonSerialized] public Transform BuyButton_Transform;
        [NonSerialized] public Transform BuyButtonCostContainer_Transform;
        [NonSerialized] public Transform CurrencyIcon_Transform;
        [NonSerialized] public Transform CostLabel_Transform;
        [NonSerialized] public Transform OpenLabel_Transform;
        [NonSerialized] public Transform BuyButtonOuter_Transform;
        [NonSerialized] public Transform BuyButtonInner_Transform;
        [NonSerialized] public Transform OpenNow_Transform;
        [NonSerialized] public Transform ChestBackingBlack_Transform;
        [NonSerialized] public Transform ChestBacking_Transform;
        [NonSerialized] public Transform ChestIcon_Transform;
        [NonSerialized] public UIGrid CurrencyGrid_UIGrid;
        [NonSerialized] public UILabel TitleLabel_UILabel;
        [NonSerialized] public UILabel ArenaLabel_UILabel;
        [NonSerialized] public UILabel TimeLabel_UILabel;
        [NonSerialized] public UILabel CanContainLabel_UILabel;
        [NonSerialized] public UILabel ContainsLabel_UILabel;
        [NonSerialized] public UILabel CostLabel_UILabel;
        [NonSerialized] public UILabel OpenLabel_UILabel;
        [NonSerialized] public UILabel OpenNow_UILabel;
        [NonSerialized] public UILiveEffect RayFront_UILiveEffect;
        [NonSerialized] public UILiveEffect RayBack_UILiveEffect;
        [NonSerialized] public UIPanel PopupChestInfo_UIPanel;
        [NonSerialized] public UISprite Dim_UISprite;
        [NonSerialized] public UISprite RayFront_UISprite;
        [NonSerialized] public UISprite RayBack_UISprite;
        [NonSerialized] public UISprite Backing_UISprite;
        [NonSerialized] public UISprite RushContainerBackingInnerLight_UISprite;
        [NonSerialized] public UISprite RushContainerBackingInner_UISprite;
        [NonSerialized] public UISprite closeButton_UISprite;
        [NonSerialized] public UISprite closeButtonInner_UISprite;
        [NonSerialized] public UISprite exitIcon_UISprite;
        [NonSerialized] public UISprite TitleBacking_UISprite;
        [NonSerialized] public UISprite ArenaBacking_UISprite;
        [NonSerialized] public UISprite WhiteDetailLeft_UISprite;
        [NonSerialized] public UISprite WhiteDetailRight_UISprite;
        [NonSerialized] public UISprite StarLeft_UISprite;
        [NonSerialized] public UISprite StarLeftTop_UISprite;
        [NonSerialized] public UISprite StarRight_UISprite;
        [NonSerialized] public UISprite StarRightTop_UISprite;
        [NonSerialized] public UISprite ContentBacking_UISprite;
        [NonSerialized] public UISprite BuyButton_UISprite;
        [NonSerialized] public UISprite CurrencyIcon_UISprite;
        [NonSerialized] public UISprite BuyButtonOuter_UISprite;
        [NonSerialized] public UISprite BuyButtonInner_UISprite;
        [NonSerialized] public UISprite ChestBackingBlack_UISprite;
        [NonSerialized] public UISprite ChestBacking_UISprite;
        [NonSerialized] public UISprite ChestIcon_UISprite;
        [NonSerialized] public UIWidget ChestInfoContainer_UIWidget;
        [NonSerialized] public UIWidget OtherGrid_UIWidget;
        [NonSerialized] public UIWidget BuyButtonCostContainer_UIWidget;

        /// <summary>
        /// SetContent picks this from the instance's Def when an instance exists, else from the
        /// content's def; it is not cleared when neither is present, so it then keeps the previous
        /// chest's value, and TransInCR reads its rarity and id directly.
        /// </summary>
        public ChestDef currentChestDef;
        /// <summary>
        /// Looping sparkle effect that TransInCR spawns for epic or legendary presentation;
        /// TransOutCR kills it and nulls it so a later transition does not kill it twice.
        /// </summary>
        public CmpParticleEffect glow;
        /// <summary>
        /// Set by SetContent and read by Tick, PurchaseClick and both transitions, so SetContent
        /// must run with a ChestInfoContent before any of them.
        /// </summary>
        public ChestInfoContent currentContent;
        /// <summary>
        /// Whole seconds remaining, as seen on the previous Tick, used to detect the moment the
        /// countdown crosses the finished threshold; it starts at 0 and SetContent does not reset
        /// it.
        /// </summary>
        public int lastTotalSeconds;

        /// <summary>
        /// Overlay mask captured at the start of TransInCR, so TransOutCR can put back whatever
        /// overlay was showing before the popup took over.
        /// </summary>
        private OverlayElementType _previousMask;
        /// <summary>
        /// PurchaseClick sets this before calling Close; TransOutCR reads it to skip restoring the
        /// overlay and navigation buttons, and Init resets it to false.
        /// </summary>
        public bool openingChest;
        /// <summary>
        /// Both flags are recomputed in SetContent from whether the content carries a live chest
        /// instance.
        /// </summary>
        public bool hasInst;
        public bool isLocked;

        /// <summary>
        /// Reward entries spawned in SetContent; they are cleaned up at the start of the next
        /// SetContent and revealed in list order by TransInCR.
        /// </summary>
        public List<CmpCurrencyInfo> currencyCmps = new List<CmpCurrencyInfo>();
        public List<CmpCardInfo> cardCmps = new List<CmpCardInfo>();

        /// <summary>
        /// Static handle to the popup, assigned at the end of Awake; if more than one popup awakes,
        /// the last one wins.
        /// </summary>
        public static PopupChestInfo instance;

        /// <summary>
        /// Builds a name-to-component lookup from this game object once, then assigns every cached
        /// field from it; the static instance is published only after all fields are set.
        /// </summary>
        public void Awake()
        {
            Dictionary<string, Component> i;
            InstaFinderUtils.Dic(gameObject, out i);
            InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", i);
            InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", i);
            InstaFinderUtils.Set(ref BuyButton_BoxCollider2D, "BuyButton_BoxCollider2D", i);
            InstaFinderUtils.Set(ref PopupChestInfo_PopupChestInfo, "PopupChestInfo_PopupChestInfo", i);
            InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", i);
            InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", i);
            InstaFinderUtils.Set(ref BuyButton_TinyButton, "BuyButton_TinyButton", i);
            InstaFinderUtils.Set(ref OtherGrid_TinyCmpGrid, "OtherGrid_TinyCmpGrid", i);
            InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref ArenaLabel_TinyLabel, "ArenaLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref TimeLabel_TinyLabel, "TimeLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref CanContainLabel_TinyLabel, "CanContainLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref ContainsLabel_TinyLabel, "ContainsLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref CostLabel_TinyLabel, "CostLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref OpenLabel_TinyLabel, "OpenLabel_TinyLabel", i);
            InstaFinderUtils.Set(ref OpenNow_TinyLabel, "OpenNow_TinyLabel", i);
            InstaFinderUtils.Set(ref PopupChestInfo_Transform, "PopupChestInfo_Transform", i);
            InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", i);
            InstaFinderUtils.Set(ref ChestInfoContainer_Transform, "ChestInfoContainer_Transform", i);
            InstaFinderUtils.Set(ref RayFront_Transform, "RayFront_Transform", i);
            InstaFinderUtils.Set(ref RayBack_Transform, "RayBack_Transform", i);
            InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", i);
            InstaFinderUtils.Set(ref RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", i);
            InstaFinderUtils.Set(ref RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", i);
            InstaFinderUtils.Set(ref InfoContainer_Transform, "InfoContainer_Transform", i);
            InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", i);
            InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", i);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", i);
            InstaFinderUtils.Set(ref TitleContainer_Transform, "TitleContainer_Transform", i);
            InstaFinderUtils.Set(ref TitleBacking_Transform, "TitleBacking_Transform", i);
            InstaFinderUtils.Set(ref ArenaBacking_Transform, "ArenaBacking_Transform", i);
            InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", i);
            InstaFinderUtils.Set(ref ArenaLabel_Transform, "ArenaLabel_Transform", i);
            InstaFinderUtils.Set(ref WhiteDetailLeft_Transform, "WhiteDetailLeft_Transform", i);
            InstaFinderUtils.Set(ref WhiteDetailRight_Transform, "WhiteDetailRight_Transform", i);
            InstaFinderUtils.Set(ref StarLeft_Transform, "StarLeft_Transform", i);
            InstaFinderUtils.Set(ref StarLeftTop_Transform, "StarLeftTop_Transform", i);
            InstaFinderUtils.Set(ref StarRight_Transform, "StarRight_Transform", i);
            InstaFinderUtils.Set(ref StarRightTop_Transform, "StarRightTop_Transform", i);
            InstaFinderUtils.Set(ref CurrencyContainer_Transform, "CurrencyContainer_Transform", i);
            InstaFinderUtils.Set(ref CurrencyGrid_Transform, "CurrencyGrid_Transform", i);
            InstaFinderUtils.Set(ref ContentBacking_Transform, "ContentBacking_Transform", i);
            InstaFinderUtils.Set(ref OtherGrid_Transform, "OtherGrid_Transform", i);
            InstaFinderUtils.Set(ref TimeLabel_Transform, "TimeLabel_Transform", i);
            InstaFinderUtils.Set(ref CanContainLabel_Transform, "CanContainLabel_Transform", i);
            InstaFinderUtils.Set(ref ContainsLabel_Transform, "ContainsLabel_Transform", i);
            InstaFinderUtils.Set(ref BuyButtonContainer_Transform, "BuyButtonContainer_Transform", i);
            InstaFinderUtils.Set(ref BuyButton_Transform, "BuyButton_Transform", i);
            InstaFinderUtils.Set(ref BuyButtonCostContainer_Transform, "BuyButtonCostContainer_Transform", i);
            InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", i);
            InstaFinderUtils.Set(ref CostLabel_Transform, "CostLabel_Transform", i);
            InstaFinderUtils.Set(ref OpenLabel_Transform, "OpenLabel_Transform", i);
            InstaFinderUtils.Set(ref BuyButtonOuter_Transform, "BuyButtonOuter_Transform", i);
            InstaFinderUtils.Set(ref BuyButtonInner_Transform, "BuyButtonInner_Transform", i);
            InstaFinderUtils.Set(ref OpenNow_Transform, "OpenNow_Transform", i);
            InstaFinderUtils.Set(ref ChestBackingBlack_Transform, "ChestBackingBlack_Transform", i);
            InstaFinderUtils.Set(ref ChestBacking_Transform, "ChestBacking_Transform", i);
            InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", i);
            InstaFinderUtils.Set(ref CurrencyGrid_UIGrid, "CurrencyGrid_UIGrid", i);
            InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", i);
            InstaFinderUtils.Set(ref ArenaLabel_UILabel, "ArenaLabel_UILabel", i);
            InstaFinderUtils.Set(ref TimeLabel_UILabel, "TimeLabel_UILabel", i);
            InstaFinderUtils.Set(ref CanContainLabel_UILabel, "CanContainLabel_UILabel", i);
            InstaFinderUtils.Set(ref ContainsLabel_UILabel, "ContainsLabel_UILabel", i);
            InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", i);
            InstaFinderUtils.Set(ref OpenLabel_UILabel, "OpenLabel_UILabel", i);
            InstaFinderUtils.Set(ref OpenNow_UILabel, "OpenNow_UILabel", i);
            InstaFinderUtils.Set(ref RayFront_UILiveEffect, "RayFront_UILiveEffect", i);
            InstaFinderUtils.Set(ref RayBack_UILiveEffect, "RayBack_UILiveEffect", i);
            InstaFinderUtils.Set(ref PopupChestInfo_UIPanel, "PopupChestInfo_UIPanel", i);
            InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", i);
            InstaFinderUtils.Set(ref RayFront_UISprite, "RayFront_UISprite", i);
            InstaFinderUtils.Set(ref RayBack_UISprite, "RayBack_UISprite", i);
            InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", i);
            InstaFinderUtils.Set(ref RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", i);
            InstaFinderUtils.Set(ref RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", i);
            InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", i);
            InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", i);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", i);
            InstaFinderUtils.Set(ref TitleBacking_UISprite, "TitleBacking_UISprite", i);
            InstaFinderUtils.Set(ref ArenaBacking_UISprite, "ArenaBacking_UISprite", i);
            InstaFinderUtils.Set(ref WhiteDetailLeft_UISprite, "WhiteDetailLeft_UISprite", i);
            InstaFinderUtils.Set(ref WhiteDetailRight_UISprite, "WhiteDetailRight_UISprite", i);
            InstaFinderUtils.Set(ref StarLeft_UISprite, "StarLeft_UISprite", i);
            InstaFinderUtils.Set(ref StarLeftTop_UISprite, "StarLeftTop_UISprite", i);
            InstaFinderUtils.Set(ref StarRight_UISprite, "StarRight_UISprite", i);
            InstaFinderUtils.Set(ref StarRightTop_UISprite, "StarRightTop_UISprite", i);
            InstaFinderUtils.Set(ref ContentBacking_UISprite, "ContentBacking_UISprite", i);
            InstaFinderUtils.Set(ref BuyButton_UISprite, "BuyButton_UISprite", i);
            InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", i);
            InstaFinderUtils.Set(ref BuyButtonOuter_UISprite, "BuyButtonOuter_UISprite", i);
            InstaFinderUtils.Set(ref BuyButtonInner_UISprite, "BuyButtonInner_UISprite", i);
            InstaFinderUtils.Set(ref ChestBackingBlack_UISprite, "ChestBackingBlack_UISprite", i);
            InstaFinderUtils.Set(ref ChestBacking_UISprite, "ChestBacking_UISprite", i);
            InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", i);
            InstaFinderUtils.Set(ref ChestInfoContainer_UIWidget, "ChestInfoContainer_UIWidget", i);
            InstaFinderUtils.Set(ref OtherGrid_UIWidget, "OtherGrid_UIWidget", i);
            InstaFinderUtils.Set(ref BuyButtonCostContainer_UIWidget, "BuyButtonCostContainer_UIWidget", i);
            instance = this;
        }

        /// <summary>
        /// Resets per-opening state after the base Init: removes the close handler until the next
        /// reveal, turns off press feedback on the dim backdrop, and forces the can-contain label
        /// back to uppercase.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // The close handler is assigned again only at the end of TransInCR, so the close
            // button has no handler while the popup animates in.
            closeButton_TinyButton.clickCallback = null;
            Dim_TinyButton.ignoreOnPressFeedback = true;
            // Tick's bounty branch can switch this modifier to None, and this is the place that
            // sets uppercase again.
            CanContainLabel_UILabel.modifier = UILabel.Modifier.ToUppercase;
            openingChest = false;
        }

        /// <summary>
        /// Recomputes the countdown text, the cost-versus-open-now swap and the bounty-crown text
        /// on every call, deriving everything from the live instance and player data rather than
        /// from stored state.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            // Each call starts from the default state of cost shown and open-now hidden; the
            // threshold check below flips both back when the chest has finished.
            OpenNow_Transform.SetActive(false);
            BuyButtonCostContainer_UIWidget.alpha = 1;
            // Without a live instance there is no countdown, so the time label is blanked.
            if (currentContent.inst != null)
            {
                var remainingUnlockTime = currentContent.inst.CurrentUnlockTimespan;
                // A locked instance shows the in-progress text; otherwise the remaining span is
                // formatted through the unlocks-in key.
                TimeLabel_UILabel.text = currentContent.inst.IsLocked
                    ? TinyLoc.GetText("ui_chest_in_progress")
                    : remainingUnlockTime.ToHMSTimeLeftStringLocalized("unlocks_in_time");

                // The cast truncates toward zero, so a span of -1.9 seconds yields -1 and one of
                // -2.4 yields -2.
                var remainingSeconds = (int)remainingUnlockTime.TotalSeconds;
                // A chest counts as finished only once its span has gone 1.3 seconds past zero;
                // PurchaseClick uses the same margin before it opens a chest.
                var finishedOpenTimeSec = -1.3f;
                // Uses the fractional seconds, so at -1.5 the cost is hidden, the open-now label
                // appears and the time label switches to the unlocking text.
                if (remainingUnlockTime.TotalSeconds <= finishedOpenTimeSec)
                {
                    BuyButtonCostContainer_UIWidget.alpha = 0;
                    OpenNow_Transform.SetActive(true);
                    TimeLabel_UILabel.text = TinyLoc.GetText("ui_chest_unlocking");
                }

                // Fires only on the tick where the count crosses the threshold: with a previous
                // value of -1 and a current value of -2 it flashes once, and on the next tick the
                // previous value is -2, so it does not repeat. Because the current value is the
                // truncated integer, the crossing registers when the span reaches -2 seconds.
                // Opening on an already-expired chest also fires, since the previous value starts
                // at 0.
                if (lastTotalSeconds > finishedOpenTimeSec
                 && remainingSeconds <= finishedOpenTimeSec)
                {
                    FullFlash(BuyButton_Transform);

                    // The burst is spawned at the buy button's position.
                    CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, BuyButton_Transform.position);
                }
                // Stored after the comparison so that the next tick compares against this tick's
                // count.
                lastTotalSeconds = remainingSeconds;
            }
            else
            {
                TimeLabel_UILabel.text = string.Empty;
            }

            // Bounty chests replace the can-contain text with a countdown to the daily reset, or
            // with the crowns still needed if the player has not earned enough.
            if (currentContent.isBountyChest)
            {
                var dailyData = PlayerManager.playerData.dailyCrownsData;
                // The span is negative once the end timestamp has passed, and then the label is
                // blanked.
                var timeLeft = TinyApiServer.GetTimeSpanUntil(dailyData.endUnixTimestamp);
                if (timeLeft.TotalSeconds >= 0)
                {
                    var t = TinyLoc.GetText("ui_common_available_in_time").Replace("{TIME}", timeLeft.ToHMSTimeLeftString());
                    CanContainLabel_UILabel.text = t;
                }
                else
                {
                    CanContainLabel_UILabel.text = string.Empty;
                }

                // Runs after the time text, so the crowns-left message overwrites it. For example,
                // 10 required and 7 current passes 3 into the format string.
                if (dailyData.currentCrowns < dailyData.requiredCrowns)
                {
                    var clientWins = dailyData.requiredCrowns - dailyData.currentCrowns;
                    CanContainLabel_UILabel.modifier = UILabel.Modifier.None;
                    CanContainLabel_UILabel.text = string.Format(TinyLoc.GetText("ui_common_crowns_left"), clientWins);
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// Rebuilds the popup for new content. Previous reward entries are always removed first;
        /// everything else happens only when the content is a ChestInfoContent.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);

            // Cleanup comes before spawning so that reopening the popup does not stack new entries
            // on top of the old ones.
            TinyCmp.CleanupTinyCmpList(currencyCmps);
            TinyCmp.CleanupTinyCmpList(cardCmps);

            // Any other content type, including null, leaves currentContent and the current chest
            // unchanged after the cleanup.
            if (content is ChestInfoContent)
            {
                currentContent = content as ChestInfoContent;
                hasInst = !(currentContent.inst == null);
                isLocked = currentContent.inst != null && currentContent.inst.IsLocked;

                // Prefers the live instance's definition and falls back to the static def carried
                // by the content.
                if (currentContent != null && hasInst)
                {
                    currentChestDef = currentContent.inst.Def;
                }
                else if (currentContent != null && currentContent.def != null)
                {
                    currentChestDef = currentContent.def;
                }

                // The rest of the visual setup is skipped when no definition was found, but the
                // purchase-button visibility below still applies.
                if (currentChestDef != null)
                {
                    var arenaStars = ArenaStars.GameDefinition;
                    ChestIcon_UISprite.spriteName = currentChestDef.icon;
                    // A live instance shows the gem cost to speed up its unlock; a bare definition
                    // shows the definition's own cost.
                    CostLabel_UILabel.text = hasInst
                        ? currentContent.inst.SpeedUpUnlockingGemCost.ToCommaString()
                        : currentChestDef.cost.ToCommaString();
                    // Both ray sprites share the rarity color at 60% alpha.
                    var color = arenaStars.GetRarityColor(currentChestDef.rarity).SetAlpha(0.6f);
                    RayFront_UISprite.color = color;
                    RayBack_UISprite.color = color;
                    // The text is cleared here; ids 7 and 6 then attach a localizer, and for
                    // bounty chests Tick writes the text on each call.
                    CanContainLabel_UILabel.text = string.Empty;
                    ContainsLabel_UILabel.localizer = () => TinyLoc.GetText("ui_contains_atleast");
                    // The arena label and its backing appear only for a live instance, although
                    // the label text is still filled below.
                    ArenaLabel_Transform.SetActive(hasInst);
                    ArenaBacking_Transform.SetActive(hasInst);
                    TitleLabel_UILabel.text = currentChestDef.GetLocalizedName();

                    // Ids below 5 take the rarity color and all others use the definition's own
                    // color: id 3 gets its rarity color, while id 7 gets currentChestDef.color.
                    var colInd = currentChestDef.id;
                    var titleColor = colInd < 5
                        ? arenaStars.GetRarityColor(currentChestDef.rarity)
                        : currentChestDef.color;
                    TitleLabel_UILabel.color = titleColor;


                    if (currentChestDef.id == 7)
                    {
                        CanContainLabel_UILabel.localizer = () => TinyLoc.GetText("can_contain_cards_from_anywhere");
                    }
                    else if (currentChestDef.id == 6)
                    {
                        CanContainLabel_UILabel.localizer = () => TinyLoc.GetText("can_contain_heros_from_anywhere");
                    }

                    // A live instance uses its own tier, otherwise the player's current tier is
                    // used; this tier feeds both the arena label and every reward entry.
                    var arenaTier = hasInst ? currentContent.inst.tier : PlayerManager.ArenaTier;
                    var tierUnlocked = false;
                    var arena = DefManager.arenaDefs.GetArenaForTierNumber(arenaTier, out tierUnlocked);
                    // An unknown tier gives a null arena and an empty label.
                    ArenaLabel_UILabel.text = arena != null ? arena.TierName : string.Empty;

                    // Currency rows are added only when the chance is at least 1, so a fractional
                    // chance adds no row, unlike the card rows below.
                    if (currentChestDef.goldRewards.chance >= 1)
                    {
                        var cInfo = CmpCurrencyInfo.Spawn(CurrencyGrid_Transform);
                        cInfo.SetContent(
                            currentChestDef.goldRewards,
                            arenaTier,
                            TinyLoc.GetText("ui_soft_currency_name"),
                            "Currency_Coin_Icon", eLabelColorType.RoyalYellow);
                        // Spawned invisible; TransInCR sets the alpha to 1 with a flash, one entry
                        // at a time.
                        cInfo.CmpCurrencyInfo_UIWidget.alpha = 0;
                        currencyCmps.Add(cInfo);
                    }
                    if (currentChestDef.starShardRewards.chance >= 1)
                    {
                        var cInfo = CmpCurrencyInfo.Spawn(CurrencyGrid_Transform);
                        cInfo.SetContent(
                            currentChestDef.starShardRewards,
                            arenaTier,
                            TinyLoc.GetText("ui_hard_currency_name"),
                            "Currency_Star_Icon", eLabelColorType.PrincessPurple);
                        cInfo.CmpCurrencyInfo_UIWidget.alpha = 0;
                        currencyCmps.Add(cInfo);
                    }

                    // The array index doubles as the rarity: entry i is cast to eRarityType.
                    for (var i = 0; i < currentChestDef.cardRewards.Length; i++)
                    {
                        var card = currentChestDef.cardRewards[i];
                        var rarity = (eRarityType)i;

                        // These two rarity slots never produce a row, whatever their chance.
                        if (rarity == eRarityType.Null || rarity == eRarityType.Heroic)
                        {
                            continue;
                        }

                        // A chance of 1 or more passes false as the last argument; a chance
                        // between 0 and 1 passes true, and a chance of 0 or less adds nothing.
                        if (card.chance >= 1)
                        {
                            var cInfo = CmpCardInfo.Spawn(OtherGrid_Transform);
                            cInfo.SetContent(card, arenaTier, rarity, false);
                            cInfo.CmpCardInfo_UIWidget.alpha = 0;
                            // Orders the entry among the grid's children by its rarity index.
                            cInfo.transform.SetSiblingIndex(i);
                            cardCmps.Add(cInfo);
                        }
                        else if (card.chance > 0)
                        {
                            var cInfo = CmpCardInfo.Spawn(OtherGrid_Transform);
                            cInfo.SetContent(card, arenaTier, rarity, true);
                            cInfo.CmpCardInfo_UIWidget.alpha = 0;
                            cInfo.transform.SetSiblingIndex(i);
                            cardCmps.Add(cInfo);
                        }
                    }
                    // Both grids are laid out after all entries have been spawned, so their
                    // positions include the new rows.
                    CurrencyGrid_UIGrid.Reposition();
                    OtherGrid_TinyCmpGrid.Init();
                }

                // The purchase flag shows or hides the buy button container together with all four
                // star decorations.
                BuyButtonContainer_Transform.SetActive(currentContent.showPurchaseButton);
                StarLeft_Transform.SetActive(currentContent.showPurchaseButton);
                StarLeftTop_Transform.SetActive(currentContent.showPurchaseButton);
                StarRight_Transform.SetActive(currentContent.showPurchaseButton);
                StarRightTop_Transform.SetActive(currentContent.showPurchaseButton);
            }
        }

        /// <summary>
        /// Handles the buy button, which TransInCR wires. A custom handler on the content replaces
        /// all of the default logic.
        /// </summary>
        public void PurchaseClick()
        {
            // Custom purchase override
            if (currentContent.onPurchaseClick != null)
            {
                currentContent.onPurchaseClick();
                return;
            }

            // Without an instance the span is zero, so neither branch below fires and the click
            // does nothing.
            var remainingUnlockTime = currentContent.inst != null
                ? currentContent.inst.CurrentUnlockTimespan
                : new TimeSpan();

            // If still locked, check that the rush can be afforded
            if (currentContent.inst != null && remainingUnlockTime.TotalSeconds > 0)
            {
                // Rushing is only charged while time remains; when the gem cost cannot be
                // afforded, the not-enough-currency prompt is shown and the click stops here.
                var hardCurrencyCost = currentContent.inst.SpeedUpUnlockingGemCost;
                if (!PlayerManager.CanAffordHardCurrencyCost(hardCurrencyCost))
                {
                    GAME.ShowNotEnoughHardCurrency(true);
                    return;
                }
            }

            // Chest is getting unlocked
            if (remainingUnlockTime.TotalSeconds > 0)
            {
                // openingChest is set before Close, so it is already true whenever TransOutCR runs
                // and the overlay is left for the chest flow.
                openingChest = true;
                Close();
                // The rush request is made after the popup has started closing.
                PlayerDataMediator.RushChest(currentContent.inst);
            }
            // Chest is completely unlocked
            else if (remainingUnlockTime.TotalSeconds < -1.3)
            {
                // Opening needs the same 1.3 second margin past zero that Tick uses; a span
                // between -1.3 and 0, such as -0.5, matches neither branch and the click is
                // ignored.
                openingChest = true;
                Close();
                Game.PlaySound(eSoundFXType.UI_ButtonPositive);

                PlayerDataMediator.OpenChest(currentContent.inst);
            }
        }

        /// <summary>
        /// Saves the overlay mask, shows only the currency overlay, hides the navigation, then
        /// fades in and presents the chest. It reads currentChestDef without a null check, so
        /// SetContent must have found a definition first.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            _previousMask = ScreenOverlay.currentMask;
            GAME.ShowOverlayBits(OverlayElementType.currencies);
            ScreenMain.instance.ToggleNavigationButtons(false);

            // Effects normally follow rarity, but ids 5 and 6 force the epic effects and id 7
            // forces the legendary effects, each with the reward sound.
            var useEpic = currentChestDef.rarity == eRarityType.Epic;
            var useLeg = currentChestDef.rarity == eRarityType.Legendary;
            if (currentChestDef.id == 5 || currentChestDef.id == 6)
            {
                Game.PlaySound(eSoundFXType.RewardChest);
                useEpic = true;
                useLeg = false;
            }
            if (currentChestDef.id == 7)
            {
                Game.PlaySound(eSoundFXType.RewardChest);
                useLeg = true;
                useEpic = false;
            }

            // The icon stays hidden during the panel fade so that it appears together with the
            // effects.
            ChestIcon_UISprite.alpha = 0;
            yield return FadeInCR(panel);
            ChestIcon_UISprite.alpha = 1;

            if (useEpic)
            {
                // Only the sparkle is kept in glow for TransOutCR to kill; the explosion is not
                // stored.
                glow = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.epicChestSparkles, ChestIcon_Transform.position, true);
                CmpParticleEffect.Spawn(ArenaStars.GameDefinition.epicChestExplosion, ChestIcon_Transform.position);
            }
            else if (useLeg)
            {
                glow = CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestSparkles, ChestIcon_Transform.position, true);
                CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, ChestIcon_Transform.position);
            }

            ChestIcon_UISprite.FlashAndPop();

            // Currencies are revealed before cards, 0.04 seconds apart; two currencies and three
            // cards take about 0.2 seconds.
            for (var i = 0; i < currencyCmps.Count; i++)
            {
                var w = currencyCmps[i].CmpCurrencyInfo_UIWidget;
                w.alpha = 1;
                FullFlash(w.transform);
                yield return new WaitForSeconds(0.04f);
            }

            for (var i = 0; i < cardCmps.Count; i++)
            {
                var w = cardCmps[i].CmpCardInfo_UIWidget;
                w.alpha = 1;
                FullFlash(w.transform);
                yield return new WaitForSeconds(0.04f);
            }

            // Handlers are assigned only after the reveal finishes, so the popup cannot be bought
            // or closed through these buttons mid-animation.
            if (currentContent != null)
            {
                BuyButton_TinyButton.clickCallback = PurchaseClick;
            }
            closeButton_TinyButton.clickCallback = Close;
            Dim_TinyButton.clickCallback = Close;
        }

        /// <summary>
        /// Kills the glow, restores the previous overlay and navigation unless a chest is being
        /// opened, fades out, then notifies the content's owner.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            if (glow != null)
            {
                glow.FullKill();
                glow = null;
            }
            // When a chest is being rushed or opened, the overlay and navigation are left as they
            // are for the follow-up flow.
            if (!openingChest)
            {
                ScreenOverlay.instance.ShowElementBits(_previousMask);
                // Navigation buttons come back only when the main screen's selection is Home.
                if (ScreenMain.instance.selected == eMainSelectionType.Home)
                {
                    ScreenMain.instance.ToggleNavigationButtons(true);
                }
            }
            yield return FadeOutCR(panel, 0);
            if (currentContent != null)
            {
                // The close callback runs after the fade-out has finished.
                currentContent.closeCallback.SafeInvoke();
            }
        }
    }
}
