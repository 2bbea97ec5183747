/*
 * Drives a store panel for rewarded video ads: a row of per-ad reward tiles, a progress bar toward
 * a bonus chest, a watch button and a collect-chest button. Spawn wires the pooled component once,
 * Init builds the tiles and binds the static currentAdData to the player's ad data, and Tick shows
 * or hides the watch button, cooldown label and no-ads label each frame. A watched ad, a day-reset
 * refetch and a chest collection each send one server request; the reply is copied into that same
 * AdData instance, then SetCurrentData redraws the tiles and FillChestProgress animates the bar.
 * The static waitingOnRequest flag is shared by every instance, so only one of these requests is
 * meant to be in flight at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIDALIN;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class CmpIAPRewardAd : TinyCmp
    {
        /// <summary>
        /// Key for both the prefab load in Spawn and the pool despawn in Destroy, so the two must
        /// stay equal.
        /// </summary>
        private const string CMP_NAME = "CmpIAPRewardAd";
        [NonSerialized]
        public BoxCollider2D CollectChestButton_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D ChestIcon_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D WatchButton_BoxCollider2D;
        [NonSerialized]
        public TinyButton CollectChestButton_TinyButton;
        [NonSerialized]
        public TinyButton ChestIcon_TinyButton;
        [NonSerialized]
        public TinyButton WatchButton_TinyButton;
        [NonSerialized]
        public TinyLabel ProgressiveLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel ProgressLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel CollectChestButtonlabel_TinyLabel;
        [NonSerialized]
        public TinyLabel WaitLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel NoAdsAvailable_TinyLabel;
        [NonSerialized]
        public Transform CmpIAPRewardAd_Transform;
        [NonSerialized]
        public Transform SizeContainer_Transform;
        [NonSerialized]
        public Transform SpinnerContainer_Transform;
        [NonSerialized]
        public Transform BGSpinner_Transform;
        [NonSerialized]
        public Transform ProgressiveContainer_Transform;
        [NonSerialized]
        public Transform ProgressiveBG_Transform;
        [NonSerialized]
        public Transform ProgressiveLabelBacking_Transform;
        [NonSerialized]
        public Transform ProgressLabelBacking_Transform;
        [NonSerialized]
        public Transform ProgressiveFillBacking_Transform;
        [NonSerialized]
        public Transform ProgressiveFill_Transform;
        [NonSerialized]
        public Transform ProgressiveLabel_Transform;
        [NonSerialized]
        public Transform ProgressLabel_Transform;
        [NonSerialized]
        public Transform CollectChestButton_Transform;
        [NonSerialized]
        public Transform CollectChestButtonInner_Transform;
        [NonSerialized]
        public Transform CollectChestBlack_Transform;
        [NonSerialized]
        public Transform CollectChestButtonlabel_Transform;
        [NonSerialized]
        public Transform ChestIcon_Transform;
        [NonSerialized]
        public Transform ChestHighlight_Transform;
        [NonSerialized]
        public Transform ChestBlackOutline_Transform;
        [NonSerialized]
        public Transform BG_Transform;
        [NonSerialized]
        public Transform WaitLabel_Transform;
        [NonSerialized]
        public Transform NoAdsAvailable_Transform;
        [NonSerialized]
        public Transform NoAdsBG_Transform;
        [NonSerialized]
        public Transform Grid_Transform;
        [NonSerialized]
        public Transform WatchButton_Transform;
        [NonSerialized]
        public Transform Backing_Transform;
        [NonSerialized]
        public Transform BackingInner_Transform;
        [NonSerialized]
        public Transform AdIcon_Transform;
        [NonSerialized]
        public UIDragScrollView ChestIcon_UIDragScrollView;
        [NonSerialized]
        public UIGrid Grid_UIGrid;
        [NonSerialized]
        public UILabel ProgressiveLabel_UILabel;
        [NonSerialized]
        public UILabel ProgressLabel_UILabel;
        [NonSerialized]
        public UILabel CollectChestButtonlabel_UILabel;
        [NonSerialized]
        public UILabel WaitLabel_UILabel;
        [NonSerialized]
        public UILabel NoAdsAvailable_UILabel;
        [NonSerialized]
        public UILiveEffect CollectChestButtonInner_UILiveEffect;
        [NonSerialized]
        public UISprite BGSpinner_UISprite;
        [NonSerialized]
        public UISprite ProgressiveBG_UISprite;
        [NonSerialized]
        public UISprite ProgressiveLabelBacking_UISprite;
        [NonSerialized]
        public UISprite ProgressLabelBacking_UISprite;
        [NonSerialized]
        public UISprite ProgressiveFillBacking_UISprite;
        [NonSerialized]
        public UISprite ProgressiveFill_UISprite;
        [NonSerialized]
        public UISprite CollectChestButton_UISprite;
        [NonSerialized]
        public UISprite CollectChestButtonInner_UISprite;
        [NonSerialized]
        public UISprite CollectChestBlack_UISprite;
        [NonSerialized]
        public UISprite ChestIcon_UISprite;
        [NonSerialized]
        public UISprite ChestHighlight_UISprite;
        [NonSerialized]
        public UISprite ChestBlackOutline_UISprite;
        [NonSerialized]
        public UISprite BG_UISprite;
        [NonSerialized]
        public UISprite NoAdsBG_UISprite;
        [NonSerialized]
        public UISprite WatchButton_UISprite;
        [NonSerialized]
        public UISprite Backing_UISprite;
        [NonSerialized]
        public UISprite BackingInner_UISprite;
        [NonSerialized]
        public UISprite AdIcon_UISprite;
        [NonSerialized]
        public UIWidget CmpIAPRewardAd_UIWidget;

        /// <summary>
        /// Header bar created once in Spawn; its title text is produced by a lambda, so it is
        /// looked up each time the topper asks for it.
        /// </summary>
        public CmpIAPTopper topper;
        /// <summary>
        /// Loading spinner placed under SpinnerContainer; Tick advances it, and Tick also treats
        /// the container being active as "a request is running" and keeps the watch button hidden.
        /// </summary>
        public CmpSpinner spinner;
        /// <summary>
        /// Time left until the next ad may be watched, refreshed every Tick; stays negative once
        /// the cooldown is over.
        /// </summary>
        public TimeSpan nextWatch;
        /// <summary>
        /// Reward tiles spawned by Init, at most 10; SetCurrentData slides a window of reward
        /// definitions across them.
        /// </summary>
        public List<CmpAdReward> cmps = new List<CmpAdReward>();

        /// <summary>
        /// Cached prefab shared by all instances; ObjFromPrefab fills it on first use.
        /// </summary>
        private static GameObject prefab;

        [NonSerialized]
        public bool instafound;

        /// <summary>
        /// Collects the components under this object into a dictionary keyed by name, then assigns
        /// each field from the entry with the matching key.
        /// </summary>
        private void Instafind()
        {
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            instafound = true;
            InstaFinderUtils.Set(ref CollectChestButton_BoxCollider2D, "CollectChestButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref ChestIcon_BoxCollider2D, "ChestIcon_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref WatchButton_BoxCollider2D, "WatchButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref CollectChestButton_TinyButton, "CollectChestButton_TinyButton", dic);
            InstaFinderUtils.Set(ref ChestIcon_TinyButton, "ChestIcon_TinyButton", dic);
            InstaFinderUtils.Set(ref WatchButton_TinyButton, "WatchButton_TinyButton", dic);
            InstaFinderUtils.Set(ref ProgressiveLabel_TinyLabel, "ProgressiveLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref ProgressLabel_TinyLabel, "ProgressLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref CollectChestButtonlabel_TinyLabel, "CollectChestButtonlabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref WaitLabel_TinyLabel, "WaitLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref NoAdsAvailable_TinyLabel, "NoAdsAvailable_TinyLabel", dic);
            InstaFinderUtils.Set(ref CmpIAPRewardAd_Transform, "CmpIAPRewardAd_Transform", dic);
            InstaFinderUtils.Set(ref SizeContainer_Transform, "SizeContainer_Transform", dic);
            InstaFinderUtils.Set(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", dic);
            InstaFinderUtils.Set(ref BGSpinner_Transform, "BGSpinner_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveContainer_Transform, "ProgressiveContainer_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveBG_Transform, "ProgressiveBG_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveLabelBacking_Transform, "ProgressiveLabelBacking_Transform", dic);
            InstaFinderUtils.Set(ref ProgressLabelBacking_Transform, "ProgressLabelBacking_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveFillBacking_Transform, "ProgressiveFillBacking_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveFill_Transform, "ProgressiveFill_Transform", dic);
            InstaFinderUtils.Set(ref ProgressiveLabel_Transform, "ProgressiveLabel_Transform", dic);
            InstaFinderUtils.Set(ref ProgressLabel_Transform, "ProgressLabel_Transform", dic);
            InstaFinderUtils.Set(ref CollectChestButton_Transform, "CollectChestButton_Transform", dic);
            InstaFinderUtils.Set(ref CollectChestButtonInner_Transform, "CollectChestButtonInner_Transform", dic);
            InstaFinderUtils.Set(ref CollectChestBlack_Transform, "CollectChestBlack_Transform", dic);
            InstaFinderUtils.Set(ref CollectChestButtonlabel_Transform, "CollectChestButtonlabel_Transform", dic);
            InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", dic);
            InstaFinderUtils.Set(ref ChestHighlight_Transform, "ChestHighlight_Transform", dic);
            InstaFinderUtils.Set(ref ChestBlackOutline_Transform, "ChestBlackOutline_Transform", dic);
            InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", dic);
            InstaFinderUtils.Set(ref WaitLabel_Transform, "WaitLabel_Transform", dic);
            InstaFinderUtils.Set(ref NoAdsAvailable_Transform, "NoAdsAvailable_Transform", dic);
            InstaFinderUtils.Set(ref NoAdsBG_Transform, "NoAdsBG_Transform", dic);
            InstaFinderUtils.Set(ref Grid_Transform, "Grid_Transform", dic);
            InstaFinderUtils.Set(ref WatchButton_Transform, "WatchButton_Transform", dic);
            InstaFinderUtils.Set(ref Backing_Transform, "Backing_Transform", dic);
            InstaFinderUtils.Set(ref BackingInner_Transform, "BackingInner_Transform", dic);
            InstaFinderUtils.Set(ref AdIcon_Transform, "AdIcon_Transform", dic);
            InstaFinderUtils.Set(ref ChestIcon_UIDragScrollView, "ChestIcon_UIDragScrollView", dic);
            InstaFinderUtils.Set(ref Grid_UIGrid, "Grid_UIGrid", dic);
            InstaFinderUtils.Set(ref ProgressiveLabel_UILabel, "ProgressiveLabel_UILabel", dic);
            InstaFinderUtils.Set(ref ProgressLabel_UILabel, "ProgressLabel_UILabel", dic);
            InstaFinderUtils.Set(ref CollectChestButtonlabel_UILabel, "CollectChestButtonlabel_UILabel", dic);
            InstaFinderUtils.Set(ref WaitLabel_UILabel, "WaitLabel_UILabel", dic);
            InstaFinderUtils.Set(ref NoAdsAvailable_UILabel, "NoAdsAvailable_UILabel", dic);
            InstaFinderUtils.Set(ref CollectChestButtonInner_UILiveEffect, "CollectChestButtonInner_UILiveEffect", dic);
            InstaFinderUtils.Set(ref BGSpinner_UISprite, "BGSpinner_UISprite", dic);
            InstaFinderUtils.Set(ref ProgressiveBG_UISprite, "ProgressiveBG_UISprite", dic);
            InstaFinderUtils.Set(ref ProgressiveLabelBacking_UISprite, "ProgressiveLabelBacking_UISprite", dic);
            InstaFinderUtils.Set(ref ProgressLabelBacking_UISprite, "ProgressLabelBacking_UISprite", dic);
            InstaFinderUtils.Set(ref ProgressiveFillBacking_UISprite, "ProgressiveFillBacking_UISprite", dic);
            InstaFinderUtils.Set(ref ProgressiveFill_UISprite, "ProgressiveFill_UISprite", dic);
            InstaFinderUtils.Set(ref CollectChestButton_UISprite, "CollectChestButton_UISprite", dic);
            InstaFinderUtils.Set(ref CollectChestButtonInner_UISprite, "CollectChestButtonInner_UISprite", dic);
            InstaFinderUtils.Set(ref CollectChestBlack_UISprite, "CollectChestBlack_UISprite", dic);
            InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", dic);
            InstaFinderUtils.Set(ref ChestHighlight_UISprite, "ChestHighlight_UISprite", dic);
            InstaFinderUtils.Set(ref ChestBlackOutline_UISprite, "ChestBlackOutline_UISprite", dic);
            InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", dic);
            InstaFinderUtils.Set(ref NoAdsBG_UISprite, "NoAdsBG_UISprite", dic);
            InstaFinderUtils.Set(ref WatchButton_UISprite, "WatchButton_UISprite", dic);
            InstaFinderUtils.Set(ref Backing_UISprite, "Backing_UISprite", dic);
            InstaFinderUtils.Set(ref BackingInner_UISprite, "BackingInner_UISprite", dic);
            InstaFinderUtils.Set(ref AdIcon_UISprite, "AdIcon_UISprite", dic);
            InstaFinderUtils.Set(ref CmpIAPRewardAd_UIWidget, "CmpIAPRewardAd_UIWidget", dic);
            
            // Records each child widget's starting depth into _initialDepths; this needs
            // CmpIAPRewardAd_Transform, so it must run after the Set calls above.
            var allWidgets = CmpIAPRewardAd_Transform.GetComponentsInChildren<UIWidget>();
            allWidgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
        }

        /// <summary>
        /// Shared by all instances and assigned in Init to the player's AdData object, so
        /// OverwriteInst on either name changes the same data. Null until Init runs, and most
        /// methods below read it without a check.
        /// </summary>
        public static AdData currentAdData;
        /// <summary>
        /// True from sending a server request until its reply arrives; WatchedAd and
        /// FetchCurrentAdData return early while it is set.
        /// </summary>
        public static bool waitingOnRequest = false;
        /// <summary>
        /// Limits the day-reset refetch in Tick to one attempt; only a successful
        /// FetchCurrentAdData clears it, so after a failed reply Tick does not request again.
        /// </summary>
        public static bool triedRefetchingWhenDayTimedOut = false;

        /// <summary>
        /// Takes an instance from the pool or prefab. The one-time setup runs only for an instance
        /// whose fields are not yet found, while hiding the collect button runs on every spawn, so
        /// a reused panel never starts with it showing.
        /// </summary>
        public static CmpIAPRewardAd Spawn(Transform parent)
        {
            var inst = ObjFromPrefab<CmpIAPRewardAd>(ref prefab, CMP_NAME, parent) as CmpIAPRewardAd;
            if (!inst.instafound)
            {
                inst.Instafind();

                inst.topper = CmpIAPTopper.Spawn(inst.transform, ()=> TinyLoc.GetText("ui_store_tab_reward_ad"));

                inst.SizeContainer_Transform.SetLocalY(-150);
                var spinner = CmpSpinner.Spawn(inst.SpinnerContainer_Transform);
                inst.spinner = spinner;

                // The spinner starts hidden, so Tick can show the watch button as soon as data
                // allows.
                inst.Spinner(false);
                inst.WatchButton_TinyButton.clickCallback = inst.TryWatchAd;
                inst.CollectChestButton_TinyButton.clickCallback = inst.ClickedCollect;
                inst.ChestIcon_TinyButton.clickCallback = inst.ClickedChestIcon;
            }
            inst.CollectChestButton_Transform.SetActive(false);
            return inst;
        }

        public void Spinner(bool active)
        {
            SpinnerContainer_Transform.SetActive(active);
        }

        /// <summary>
        /// Hides the overlay bits before the video plays; the callback's success flag alone decides
        /// whether the server is told about the view.
        /// </summary>
        public void TryWatchAd()
        {
            GAME.ShowOverlayBits(OverlayElementType.None);
            // The reward request is sent only on a successful ad view. A failed or skipped ad
            // only brings the store's top bar and back button back.
            TinyPlatform.platform.Ads_ShowVideo(success =>
            {
                if (success) WatchedAd();
                else InnerScreenStore.instance.ShowStoreElementBits();
            }, eAdNetwork.Auto);
        }



        /// <summary>
        /// Reports a finished ad to the server and, on success, plays the gather effect and the
        /// flying reward visuals from the tile of the reward just earned.
        /// </summary>
        public void WatchedAd()
        {
            if (waitingOnRequest) return;

            Spinner(true);
            // The watch button is hidden here, and the spinner being active keeps Tick from
            // showing it again; after the reply turns the spinner off, Tick brings the button back
            // only if rewards remain and no cooldown is running.
            WatchButton_Transform.SetActive(false);
            InnerScreenStore.instance.ShowStoreElementBits();

            var request = new GetAdDataRequest();
            waitingOnRequest = true;

            // The index is read before the request because the reply advances rewardIndex;
            // currentReward is the reward this view earns, and it sets the growth value used
            // below.
            int rewardDefIndex = currentAdData.rewardIndex;
            AdRewardContent currentReward = DefManager.shopDefsFile.rewardedAdsConfig.adRewards.ClampedElement(rewardDefIndex);

            ScreenOverlay.instance.ShowPurchasingClickShield(true);
            TinyApiServer.SendRequest("rewardedAds/watchedAd", request, (jsonData) =>
            {
                var response = JsonUtility.FromJson<AdDataResponse>(jsonData);
                ScreenOverlay.instance.ShowPurchasingClickShield(false);
                waitingOnRequest = false;
                Spinner(false);
                if (response.success)
                {
                    PlayerManager.playerData.currentAdData.OverwriteInst(response.ourEntry);
                    PlayerManager.ProcessRewardData(new RewardData[] { response.rewardData });
                    // showGather makes the tiles and the chest bar play their effects.
                    // SetCurrentData also sets currentRewardSpawnIndex, which the next line uses.
                    SetCurrentData(true);

                    var cmpAdReward = cmps.ClampedElement(currentRewardSpawnIndex);

                    cmpAdReward.GatherEffect();

                    int growthVal = DefManager.shopDefsFile.rewardedAdsConfig.GetGrowthValue(currentReward);
                    // The growth value is passed only for hard-currency rewards; any other
                    // currency sends -1 instead.
                    ArenaStars.SpawnVisualRewards(response.rewardData, cmpAdReward.CheckIcon_Transform, currentReward.currency == eCurrencyType.HardCurrency ? growthVal : -1);
                }
            }, null);
        }

        /// <summary>
        /// Reloads the ad state without a click shield; Tick calls it once the daily reset time has
        /// passed and no rewards are left.
        /// </summary>
        public void FetchCurrentAdData()
        {
            if (waitingOnRequest) return;

            Spinner(true);
            WatchButton_Transform.SetActive(false);

            var request = new GetAdDataRequest();
            waitingOnRequest = true;
            TinyApiServer.SendRequest("rewardedAds/getRewardedAdData", request, (jsonData) =>
            {
                var response = JsonUtility.FromJson<AdDataResponse>(jsonData);
                waitingOnRequest = false;
                Spinner(false);
                if (response.success)
                {
                    PlayerManager.playerData.currentAdData.OverwriteInst(response.ourEntry);
                    // No gather effects here, since nothing was just earned; the bar still moves
                    // from currentProgress to the new count, so a new day with fewer watches
                    // animates down.
                    SetCurrentData(false);
                    triedRefetchingWhenDayTimedOut = false;
                }
            }, null);
        }

        /// <summary>
        /// Tile slot that holds the most recently earned reward, set by SetCurrentData; rewards fly
        /// out from this tile in WatchedAd.
        /// </summary>
        public int currentRewardSpawnIndex;
        /// <summary>
        /// Chest granted when the progress bar fills; set by FillChestProgress and read by the
        /// chest info popup and the collect reply.
        /// </summary>
        public ChestDef goalChest;
        /// <summary>
        /// Bar value the next fill animation starts from; FillChestProgress sets it to the new
        /// target as soon as an animation starts.
        /// </summary>
        public float currentProgress;

        /// <summary>
        /// Maps reward definitions onto the fixed tiles so the current reward sits near the middle
        /// of the row. With 20 rewards, 10 tiles and rewardIndex 12: cutoffIndex = min(20, 12 + 5)
        /// = 17 and startIndex = 7, so the tiles show rewards 7 to 16. With rewardIndex 18 the
        /// cutoff caps at 20, giving rewards 10 to 19. With 10 or fewer rewards the window always
        /// starts at 0.
        /// </summary>
        public void SetCurrentData(bool showGather = false)
        {
            var currentRewards = DefManager.shopDefsFile.rewardedAdsConfig.adRewards;
            int numRewards = cmps.Count;
            int cutoffIndex = Mathf.Min(currentRewards.Length, currentAdData.rewardIndex + (numRewards / 2));
            int startIndex = currentRewards.Length > 10 ? Mathf.Max(0, cutoffIndex - numRewards) : 0; // First 10 rewards static in place

            int i = startIndex;
            for (int j = 0; j < cmps.Count; j++)
            {
                var cmp = cmps[j];
                // The tile for rewardIndex - 1 is the reward just claimed, because the index has
                // already advanced. When rewardIndex is the last definition this matches on every
                // pass, so the last tile wins. In the 20-reward example with rewardIndex 12, i =
                // 11 falls on j = 4. When nothing matches, as with rewardIndex 0, the old slot
                // value is kept.
                if (i == currentAdData.rewardIndex - 1 || currentAdData.rewardIndex == currentRewards.Length - 1)
                {
                    currentRewardSpawnIndex = j;
                }
                // Each tile gets the definition, its absolute index and the current index, so the
                // tile itself can tell earned, current and future rewards apart.
                cmp.SetContent(currentRewards.ClampedElement(i), i, currentAdData.rewardIndex, showGather);
                i += 1;
            }

            FillChestProgress(showGather);
        }
        /// <summary>
        /// Running bar animation; kept so a new fill can stop the old one and the two do not drive
        /// the same label and sprite at once.
        /// </summary>
        public Coroutine currentFillCR;
        public int curRACIndex;
        public RewardedAdChestDef RACdef;
        public float curRACProg;
        public float curRACGoal;

        /// <summary>
        /// Reads the chest-sequence step from currentAdData, sets the goal chest icon and animates
        /// the bar from currentProgress to the watch count out of the goal, calling
        /// FinishedFillingChestProg when done.
        /// </summary>
        public void FillChestProgress(bool playFillEffect = false)
        {
            curRACIndex = currentAdData.RACIndex;
            RACdef = DefManager.shopDefsFile.chestSequenceAds.GetValueClampedAt(curRACIndex);
            curRACProg = currentAdData.RACAdWatches;
            curRACGoal = currentAdData.RACAdGoal;

            goalChest = TinyDefinition.LookupDefinition<ChestDef>(RACdef.chestDefId);

            ChestIcon_UISprite.spriteName = goalChest.icon;

            GAME.StopCR(ref currentFillCR);

            // The flash-and-pop callback on label change is passed only when playFillEffect is
            // set, so quiet refreshes such as Init or a refetch do not flash.
            currentFillCR = TinyCR.FillEffect(currentProgress, curRACProg, curRACGoal, ProgressLabel_UILabel, ProgressiveFill_UISprite, null, 2, eSoundFXType.None, FinishedFillingChestProg, playFillEffect ? OnChestFillLabelChange : (Action)null, playFillEffect);
            // Set right after starting so a call made during the animation begins from the new
            // target, not from a value partway through.
            currentProgress = curRACProg;
        }

        /// <summary>
        /// Runs from the fill animation whenever the progress label changes: it flashes the fill
        /// sprite and pops the label.
        /// </summary>
        private void OnChestFillLabelChange()
        {
            ScreenMain.instance.FullFlash(ProgressiveFill_UISprite.transform, ArenaStars.GameDefinition.fullFlashHighlight);
            TinyCR.Pop(ProgressLabel_Transform, .2f, .2f);
        }

        /// <summary>
        /// Shows the goal chest's info popup with the purchase button turned off; nothing happens
        /// before ad data exists.
        /// </summary>
        public void ClickedChestIcon()
        {
            if (currentAdData != null)
            {
                var content = new ChestInfoContent();
                content.def = goalChest;
                content.onPurchaseClick = null;
                content.showPurchaseButton = false;
                TinyUI.Queue<PopupChestInfo>(true, content);
            }
        }

        /// <summary>
        /// Runs only when the watch count equals the goal exactly. It sends the collect request,
        /// shows the chest opening, and then resets the bar so it refills from empty.
        /// </summary>
        public void ClickedCollect()
        {
            if (currentAdData.RACAdWatches != currentAdData.RACAdGoal) return;
            ScreenOverlay.instance.ShowPurchasingClickShield(true);

            var request = new GetAdDataRequest();
            // Set without checking, unlike the watch and fetch paths, so a watch or fetch started
            // before this reply is turned away by their guards.
            waitingOnRequest = true;
            TinyApiServer.SendRequest("rewardedAds/collectChest", request, (jsonData) =>
            {
                var response = JsonUtility.FromJson<AdDataCollectChestResponse>(jsonData);
                ScreenOverlay.instance.ShowPurchasingClickShield(false);
                waitingOnRequest = false;
                // Also hides the spinner, though this path never showed it.
                Spinner(false);
                if (response.success)
                {
                    // currentAdData is updated in place here, so it keeps sharing the player data
                    // instance. The display refreshes once the reward popup closes.
                    currentAdData.OverwriteInst(response.ourEntry);
                    incomingChestReward = response.chestRewardData;
                    // The goal chest id comes from the current goalChest, which holds the chest
                    // for the completed step until SetCurrentData runs in the popup callback.
                    OpenChestData chestData = new OpenChestData(incomingChestReward, goalChest.id);
                    OpenChestData[] dataToShow = new OpenChestData[] { chestData };
                    ScreenOverlay.instance.ShowRewards(dataToShow, eMainSelectionType.Store, () =>
                    {
                        // Zeroing currentProgress makes the next fill start from an empty bar
                        // instead of the old full value.
                        currentProgress = 0f;
                        PlayerManager.playerData.currentAdData.OverwriteInst(response.ourEntry);
                        SetCurrentData(false);
                        FlashAndPopChest();
                    });
                }
            }, null);
        }

        /// <summary>
        /// Chest reward from the last successful collect reply, kept after the opening popup is
        /// built.
        /// </summary>
        public RewardData incomingChestReward;

        /// <summary>
        /// Callback at the end of each bar animation; when the goal is reached it reveals the
        /// collect button with a flash, particles and a sound. A bar that stops short leaves the
        /// button as it was.
        /// </summary>
        private void FinishedFillingChestProg()
        {
            if (currentAdData.RACAdWatches == currentAdData.RACAdGoal)
            {
                FlashAndPopChest();
                CollectChestButton_Transform.SetActive(true);
                CmpParticleEffect.Spawn(ArenaStars.GameDefinition.legChestExplosion, CollectChestButton_Transform.position);
                Game.PlaySound(eSoundFXType.PlayerLevelupExplosion);
            }
        }

        /// <summary>
        /// Pops and flashes the whole progress container; used both when the goal is reached and
        /// after a chest has been collected.
        /// </summary>
        public void FlashAndPopChest()
        {
            TinyCR.Pop(ProgressiveContainer_Transform, .3f, .3f);
            var highlightArgs = ArenaStars.GameDefinition.fullFlashLongHighlight;
            ScreenOverlay.instance.FullFlash(ProgressiveContainer_Transform, highlightArgs);
        }

        /// <summary>
        /// Rebuilds the tile row from scratch: it clears the old tiles, binds currentAdData to the
        /// player's data and spawns at most 10 tiles. Each tile first gets -1 as the current index,
        /// and SetCurrentData then gives the real state.
        /// </summary>
        public void Init()
        {
            TinyCmp.CleanupTinyCmpList(cmps);
            CollectChestButton_Transform.SetActive(false);
            currentAdData = PlayerManager.playerData.currentAdData;
            var defs = DefManager.shopDefsFile.rewardedAdsConfig.adRewards;
            // With 25 reward definitions this spawns 10 tiles; with 4 it spawns 4, which matches
            // SetCurrentData starting at 0 for short lists.
            var min = Mathf.Min(10, defs.Length);

            for (int i = 0; i < min; i++)
            {
                var cmp = CmpAdReward.Spawn(Grid_Transform);
                var def = defs[i];
                int ii = i;
                cmp.SetContent(def, ii, -1);
                cmps.Add(cmp);
            }
            // Lays out the new tiles before SetCurrentData fills them.
            Grid_UIGrid.Reposition();

            if (currentAdData != null)
            {
                SetCurrentData(false);
            }
        }

        /// <summary>
        /// Per-frame refresh of the button, labels and day-reset check; with no ad data only the
        /// no-ads label shows.
        /// </summary>
        public void Tick(float dt)
        {
            if (spinner != null) spinner.Tick(dt);
            if (currentAdData != null)
            {
                var nextDay = TinyApiServer.GetTimeSpanUntil(currentAdData.nextDayDatetimeUNIX);
                nextWatch = TinyApiServer.GetTimeSpanUntil(currentAdData.nextDatetimeUNIX);

                // True while the cooldown still has more than -1 second left. For example, 0.5
                // seconds left counts as waiting, and -2 seconds does not.
                bool touchingRewards = nextWatch.TotalSeconds > -1;

                bool hasAvailableRewards = currentAdData.rewardsLeft > 0 && !touchingRewards;
                // The spinner being active means a request is running, so the watch button stays
                // hidden even when rewards are available.
                bool adButtonWillBeActive = hasAvailableRewards && !SpinnerContainer_Transform.gameObject.activeInHierarchy;
                // True only on the frame the button goes from hidden to shown, so the flash and
                // grow-in play once each time it appears.
                bool popButtonToActiveState = adButtonWillBeActive && !WatchButton_Transform.gameObject.activeInHierarchy;
                WatchButton_Transform.SetActive(adButtonWillBeActive);
                if (popButtonToActiveState)
                {
                    ScreenMain.instance.FullFlash(WatchButton_Transform, ArenaStars.GameDefinition.fullFlashHighlight);
                    ScreenMain.instance.StartCoroutine(TinyCR.Scale(WatchButton_Transform, Vector3.zero, Vector3.one, .3f, TinyUI.curves.hugeOverShoot));
                }

                WaitLabel_UILabel.SetActive(touchingRewards);
                if (touchingRewards)
                {
                    // The localized text holds a {TIME} token that is replaced with the
                    // hours-minutes-seconds countdown.
                    WaitLabel_UILabel.text = TinyLoc.GetText("ui_common_available_in_time").Replace("{TIME}", nextWatch.ToHMSTimeLeftString());
                }

                // Refetches once after the daily reset time is more than a second past, but only
                // when all rewards are used; the flag stops a request on every frame.
                if (nextDay.TotalSeconds < -1 && currentAdData.rewardsLeft == 0 && !triedRefetchingWhenDayTimedOut)
                {
                    triedRefetchingWhenDayTimedOut = true;
                    FetchCurrentAdData();
                }

                NoAdsAvailable_Transform.SetActive(false);
            }
            else
            {
                // Without data the spinner is hidden and only the no-ads label is shown.
                Spinner(false);
                NoAdsAvailable_Transform.SetActive(true);
                WatchButton_TinyButton.transform.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the panel to the pool under the same name Spawn loads from, which is why Spawn
        /// can get back an instance whose fields are already found.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }

    /// <summary>
    /// Request body sent to each of the three ad endpoints above; it adds no fields of its own.
    /// </summary>
    [Serializable]
    public class GetAdDataRequest : AuthenticatedServerRequest
    {
        public GetAdDataRequest() { }
    }

    [Serializable]
    public class WatchedAdDataRequest : AuthenticatedServerRequest
    {
        public WatchedAdDataRequest() { }
    }

    /// <summary>
    /// Reply to watch and fetch requests; ourEntry is the updated ad state, and rewardData is read
    /// only after a watch.
    /// </summary>
    [Serializable]
    public class AdDataResponse : BaseServerResponse
    {
        public AdData ourEntry;
        public RewardData rewardData;
    }
    /// <summary>
    /// Reply to a chest collection, with the new ad state and the reward for the chest.
    /// </summary>
    [Serializable]
    public class AdDataCollectChestResponse : BaseServerResponse
    {
        public AdData ourEntry;
        public RewardData chestRewardData;
    }

    /// <summary>
    /// Ad state sent by the server. Times are whole Unix seconds that Tick turns into countdowns;
    /// the RAC fields track the current chest step and how many watches it has and needs.
    /// </summary>
    [Serializable]
    public class AdData
    {
        public int rewardIndex;
        public int rewardsLeft;
        public int nextDatetimeUNIX;
        public int nextDayDatetimeUNIX;

        public int RACIndex;
        public int RACAdWatches;
        public int RACAdGoal;

        /// <summary>
        /// Copies field by field so every holder of this instance, including the static
        /// currentAdData, sees the new values; a null argument throws.
        /// </summary>
        public void OverwriteInst(AdData other)
        {
            rewardIndex = other.rewardIndex;
            rewardsLeft = other.rewardsLeft;
            nextDatetimeUNIX = other.nextDatetimeUNIX;
            nextDayDatetimeUNIX = other.nextDayDatetimeUNIX;

            RACIndex = other.RACIndex;
            RACAdWatches = other.RACAdWatches;
            RACAdGoal = other.RACAdGoal;
        }
    }
}
