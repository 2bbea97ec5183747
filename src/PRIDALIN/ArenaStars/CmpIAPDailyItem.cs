/*
 * Drives one slot of the daily store: a pooled UI tile that shows a reward, its price and stock,
 * and buys it from the server when tapped. Spawn takes an instance from the pool and, on its first
 * use only, resolves its child components by name and attaches a progress bar. SetContent must run
 * before any tap is handled, because it stores the item and slot index that ClickEffect reads and
 * wires the button to ClickEffect. SetContent decides whether the slot is locked by comparing the
 * player's arena tier with the slot's unlock tier, resets every container, and then fills either
 * the unlocked view or the locked view. A successful purchase replaces the player's daily store
 * data, shows the reward, and rebuilds the store sections.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Valteren.Battle;
using TinyTools;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One tile in the daily store list; instances are reused through TinyObjectPooling, so every
    /// visual state must be set again on each SetContent rather than assumed from the prefab.
    /// </summary>
    public class CmpIAPDailyItem : TinyCmp
    {
        /// <summary>
        /// Used both as the prefab name for spawning and as the pool key on despawn, so the two
        /// stay in step.
        /// </summary>
        private const string CMP_NAME = "CmpIAPDailyItem";

        /// <summary>
        /// Set by SetContent and read by ClickEffect; while true, a tap only plays the pop
        /// animation.
        /// </summary>
        public bool locked;
        /// <summary>
        /// Static, so it is shared by every tile; only the non-chest purchase path writes it, and
        /// it keeps the last such reward after the tile is despawned.
        /// </summary>
        public static RewardData lastRewardData;

        /// <summary>
        /// Returns a pooled or new tile under parent; the one-time setup below is skipped for
        /// instances that have already been set up.
        /// </summary>
        public static CmpIAPDailyItem Spawn (Transform parent)
        {
            var cmp = ObjFromPrefab<CmpIAPDailyItem>(ref prefab, CMP_NAME, parent);

            // instafound is set inside Instafind, so a reused pooled instance keeps its resolved
            // references and its existing progress bar instead of spawning a second one.
            if (!cmp.instafound)
            {
                cmp.Instafind();
                // Must come after Instafind, because UpgradeBarContainer_Transform is null until
                // the lookup has run.
                cmp._progressBar = CmpUnitProgressBar.Spawn(cmp.UpgradeBarContainer_Transform);
                cmp.BGRadial_Transform.SetActive(false);
            }

            return cmp;
        }

        /// <summary>
        /// Runs the base teardown first and then returns this object to the pool under CMP_NAME
        /// rather than destroying it.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// Builds one name-to-component map of the prefab hierarchy and assigns each cached field
        /// from it by its generated name, so SetContent never has to search the hierarchy.
        /// </summary>
        private void Instafind()
        {
            Dictionary<string, Component> found;
            InstaFinderUtils.Dic(gameObject, out found);
            // Marked before the assignments, so Spawn treats this instance as set up from here on.
            instafound = true;
            InstaFinderUtils.Set<BoxCollider2D>(ref BGWhite_BoxCollider2D, "BGWhite_BoxCollider2D", found);
            InstaFinderUtils.Set<BoxCollider2D>(ref BGDisabled_BoxCollider2D, "BGDisabled_BoxCollider2D", found);
            InstaFinderUtils.Set<TinyButton>(ref BGWhite_TinyButton, "BGWhite_TinyButton", found);
            InstaFinderUtils.Set<TinyButton>(ref BGDisabled_TinyButton, "BGDisabled_TinyButton", found);
            InstaFinderUtils.Set<TinyLabel>(ref QuantityLabel_TinyLabel, "QuantityLabel_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref Cost_TinyLabel, "Cost_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref LockedLabel_TinyLabel, "LockedLabel_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref Name_TinyLabel, "Name_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref RarityLabel_TinyLabel, "RarityLabel_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref StockLeftLabel_TinyLabel, "StockLeftLabel_TinyLabel", found);
            InstaFinderUtils.Set<TinyLabel>(ref NewLabel_TinyLabel, "NewLabel_TinyLabel", found);
            InstaFinderUtils.Set<Transform>(ref CmpIAPDailyItem_Transform, "CmpIAPDailyItem_Transform", found);
            InstaFinderUtils.Set<Transform>(ref SizeContainer_Transform, "SizeContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGWhite_Transform, "BGWhite_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGInner_Transform, "BGInner_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGColor_Transform, "BGColor_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGDisabled_Transform, "BGDisabled_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGRadial_Transform, "BGRadial_Transform", found);
            InstaFinderUtils.Set<Transform>(ref QuantityLabel_Transform, "QuantityLabel_Transform", found);
            InstaFinderUtils.Set<Transform>(ref CurrencyContainer_Transform, "CurrencyContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref Icon_Transform, "Icon_Transform", found);
            InstaFinderUtils.Set<Transform>(ref ChestContainer_Transform, "ChestContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref ChestIcon_Transform, "ChestIcon_Transform", found);
            InstaFinderUtils.Set<Transform>(ref CardContainer_Transform, "CardContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref TeamFighterBorder_Transform, "TeamFighterBorder_Transform", found);
            InstaFinderUtils.Set<Transform>(ref TeamFighterSprite_Transform, "TeamFighterSprite_Transform", found);
            InstaFinderUtils.Set<Transform>(ref UpgradeBarContainer_Transform, "UpgradeBarContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref CostContainer_Transform, "CostContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref BGPrice_Transform, "BGPrice_Transform", found);
            InstaFinderUtils.Set<Transform>(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", found);
            InstaFinderUtils.Set<Transform>(ref Cost_Transform, "Cost_Transform", found);
            InstaFinderUtils.Set<Transform>(ref LockedContainer_Transform, "LockedContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref LockIcon_Transform, "LockIcon_Transform", found);
            InstaFinderUtils.Set<Transform>(ref LockedLabel_Transform, "LockedLabel_Transform", found);
            InstaFinderUtils.Set<Transform>(ref Name_Transform, "Name_Transform", found);
            InstaFinderUtils.Set<Transform>(ref RarityLabel_Transform, "RarityLabel_Transform", found);
            InstaFinderUtils.Set<Transform>(ref StockLeftLabel_Transform, "StockLeftLabel_Transform", found);
            InstaFinderUtils.Set<Transform>(ref PurchasedCheck_Transform, "PurchasedCheck_Transform", found);
            InstaFinderUtils.Set<Transform>(ref NewContainer_Transform, "NewContainer_Transform", found);
            InstaFinderUtils.Set<Transform>(ref NewLabel_Transform, "NewLabel_Transform", found);
            InstaFinderUtils.Set<UIDragScrollView>(ref BGWhite_UIDragScrollView, "BGWhite_UIDragScrollView", found);
            InstaFinderUtils.Set<UIDragScrollView>(ref BGDisabled_UIDragScrollView, "BGDisabled_UIDragScrollView", found);
            InstaFinderUtils.Set<UILabel>(ref QuantityLabel_UILabel, "QuantityLabel_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref Cost_UILabel, "Cost_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref LockedLabel_UILabel, "LockedLabel_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref Name_UILabel, "Name_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref RarityLabel_UILabel, "RarityLabel_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref StockLeftLabel_UILabel, "StockLeftLabel_UILabel", found);
            InstaFinderUtils.Set<UILabel>(ref NewLabel_UILabel, "NewLabel_UILabel", found);
            InstaFinderUtils.Set<UISprite>(ref BGWhite_UISprite, "BGWhite_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref BGInner_UISprite, "BGInner_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref BGColor_UISprite, "BGColor_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref BGDisabled_UISprite, "BGDisabled_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref BGRadial_UISprite, "BGRadial_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref Icon_UISprite, "Icon_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref ChestIcon_UISprite, "ChestIcon_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref TeamFighterBorder_UISprite, "TeamFighterBorder_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref TeamFighterSprite_UISprite, "TeamFighterSprite_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref BGPrice_UISprite, "BGPrice_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref LockIcon_UISprite, "LockIcon_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref PurchasedCheck_UISprite, "PurchasedCheck_UISprite", found);
            InstaFinderUtils.Set<UISprite>(ref NewContainer_UISprite, "NewContainer_UISprite", found);
            InstaFinderUtils.Set<UIWidget>(ref CmpIAPDailyItem_UIWidget, "CmpIAPDailyItem_UIWidget", found);

            // Records each child widget's starting depth in _initialDepths, keyed by the widget
            // itself, so the original draw order is known after setup.
            var widgets = CmpIAPDailyItem_Transform.GetComponentsInChildren<UIWidget>();
            widgets.Foreach(w => _initialDepths.Add(w, w.depth));
        }

        /// <summary>
        /// The slot's data from the last SetContent; ClickEffect and SetItemDetails read it, so
        /// neither may run before SetContent.
        /// </summary>
        private PlayerDailyStoreItem _item;
        /// <summary>
        /// The slot position in the daily store; it chooses the unlock tier and is the only field
        /// the purchase request sends.
        /// </summary>
        private int _index;
        /// <summary>
        /// Created once in Spawn and reused for every item shown on this tile.
        /// </summary>
        private CmpUnitProgressBar _progressBar;
        
        /// <summary>
        /// Fills the tile for one store slot. Locking uses a strict comparison: with a slot unlock
        /// tier of 3, a player at arena tier 2 sees the locked view and a player at tier 3 sees the
        /// item.
        /// </summary>
        public void SetContent(PlayerDailyStoreItem item, int index)
        {
            _item = item;
            _index = index;

            var def = ArenaStars.GameDefinition;
            int curArenaTier = PlayerManager.ArenaTier;
            // The unlock tier comes from the shop definitions for this index through
            // GetValueClampedAt.
            int slotUnlockTier = DefManager.shopDefsFile.slotUnlockTiers.GetValueClampedAt(index);
            locked = curArenaTier < slotUnlockTier;

            // Cleared first so that a recycled tile does not keep the badge of the item it showed
            // before; only the unlocked branch can show it again.
            NewContainer_Transform.SetActive(false);

            //Cost
            CostContainer_Transform.SetActive(true);
            // Shows the free text only when both conditions hold; a cost of 0 with a real currency
            // still shows that currency's icon and the number 0.
            if(_item.cost == 0 && _item.currencyType == eCurrencyType.None)
            {
                CurrencyIcon_Transform.SetActive(false);
                // Sets a localizer delegate instead of fixed text, so the label gets its text
                // through TinyLoc with the key ui_common_free.
                Cost_UILabel.localizer = () => TinyLoc.GetText("ui_common_free");
            }
            else
            {
                CurrencyIcon_Transform.SetActive(true);
                CurrencyIcon_UISprite.spriteName = _item.currencyType.IconName();
                Cost_UILabel.text = _item.cost.ToCommaString();
            }

            // Hides every content container and resets the disabled and locked layers, so that
            // each branch below only has to switch on what it needs.
            CurrencyContainer_Transform.SetActive(false);
            ChestContainer_Transform.SetActive(false);
            CardContainer_Transform.SetActive(false);
            CostContainer_Transform.SetActive(true);
            BGDisabled_Transform.SetActive(false);
            LockedContainer_Transform.SetActive(false);

            // Resets the tint that the locked view or another item may have left on this recycled
            // tile.
            BGColor_UISprite.color = Color.white;
            if (!locked)
            {
                PurchasedCheck_Transform.SetActive(false);
                QuantityLabel_Transform.SetActive(true);
                // The stock label is shown only for stock-limited items; its text is set to empty
                // in both stock cases below.
                StockLeftLabel_Transform.SetActive(item.stockLimited);
                Icon_UISprite.color = Color.white;
                RarityLabel_UILabel.color = Color.white;
                Name_Transform.SetActive(true);
                RarityLabel_Transform.SetActive(true);

                //Stock
                if (item.stockLimited)
                {
                    // With stock left, the item stays buyable. At zero or below, the tile hides
                    // the price, name and quantity and shows the purchased check over the disabled
                    // background.
                    if(item.stockRemaining > 0)
                    {
                        StockLeftLabel_UILabel.text = string.Empty;
                    }
                    else
                    {
                        CostContainer_Transform.SetActive(false);
                        StockLeftLabel_UILabel.text = string.Empty;
                        PurchasedCheck_Transform.SetActive(true);
                        QuantityLabel_Transform.SetActive(false);
                        Name_Transform.SetActive(false);
                        RarityLabel_Transform.SetActive(false);
                        BGDisabled_Transform.SetActive(true);
                    }
                }

                // The badge appears only for skins, cards and emotes that the player has no
                // instance of yet; every other reward type leaves shouldBeNew false.
                bool shouldBeNew = false;
                switch(item.reward.rewardType)
                {
                    case eRewardType.Skin: shouldBeNew = PlayerManager.skins.GetInst(item.reward.defId) == null; break;
                    case eRewardType.Card: shouldBeNew = PlayerManager.cards.GetInst(item.reward.defId) == null; break;
                    case eRewardType.Emote: shouldBeNew = PlayerManager.emotes.GetInst(item.reward.defId) == null; break;
                }
                if(shouldBeNew)
                {
                    NewContainer_Transform.SetActive(true);
                }

                // Amounts of 1 or less leave the label empty; larger amounts show a plus sign in
                // front of the comma-formatted number.
                QuantityLabel_UILabel.text = item.reward.amount > 1 ? "+" + item.reward.amount.ToCommaString() : string.Empty;
                // Runs last in the unlocked branch, so the per-type colors and containers it sets
                // take priority over the defaults set above.
                SetItemDetails();
            }
            else
            {
                // The locked view hides the name, rarity and price and shows only the lock with
                // its unlock message.
                Name_Transform.SetActive(false);
                RarityLabel_Transform.SetActive(false);
                CostContainer_Transform.SetActive(false);
                LockedContainer_Transform.SetActive(true);

                // Puts the unlock tier into the {ID} placeholder of the localized text; a slot
                // that unlocks at tier 4 shows 4.
                LockedLabel_UILabel.text = TinyLoc.GetText("ui_unlocks_at_arena").Replace("{ID}", slotUnlockTier.ToString());

                QuantityLabel_UILabel.text = string.Empty;

                // Locked tiles take the inner color and gradient of the game definition's locked
                // palette instead of a per-item palette.
                var locked_Color = def.lockedColor;
                BGInner_UISprite.color = locked_Color.innerColor;
                BGColor_UISprite.gradientTop = locked_Color.gradientTop;
                BGColor_UISprite.gradientBottom = locked_Color.gradientBottom;
            }

            // Assigned rather than added, so a recycled tile keeps exactly one click handler.
            BGWhite_TinyButton.clickCallback = ClickEffect;
        }

        /// <summary>
        /// Shows the parts that depend on the reward type. It first hides the upgrade bar and
        /// clears the rarity text, so those stay empty for types that do not set them.
        /// </summary>
        private void SetItemDetails()
        {
            UpgradeBarContainer_Transform.SetActive(false);
            RarityLabel_UILabel.text = string.Empty;

            var def = ArenaStars.GameDefinition;

            switch(_item.reward.rewardType)
            {
                // Both currency rewards share one path; the reward type is mapped to the matching
                // currency for the name and the icon.
                case eRewardType.HardCurrency:
                case eRewardType.SoftCurrency:
                    eCurrencyType currencyType = (_item.reward.rewardType == eRewardType.HardCurrency) ? eCurrencyType.HardCurrency : eCurrencyType.SoftCurrency;
                    CurrencyContainer_Transform.SetActive(true);
                    Name_UILabel.text = currencyType.LocalizedName();
                    Icon_UISprite.atlas = ArenaStars.GameDefinition.uiAtlas;
                    Icon_UISprite.spriteName = currencyType.IconName();

                    // A new TinySprite wraps the icon so it can be greyed out; it turns grey when
                    // stockRemaining is 0 or below, whether or not the item is stock-limited.
                    var iconTinySprite1 = new TinySprite();
                    iconTinySprite1.Init(Icon_UISprite);
                    bool iconInStock1 = _item.stockRemaining > 0;
                    iconTinySprite1.UseGreyScale(!iconInStock1);
                    break;

                // Skin and emote rewards change nothing here, so only the defaults that SetContent
                // set up are shown.
                case eRewardType.Skin:
                    break;
                case eRewardType.Emote:
                    break;
                case eRewardType.Chest:
                    ChestContainer_Transform.SetActive(true);
                    // The chest definition is looked up by the reward's defId.
                    var chestDef = TinyDefinition.LookupDefinition<ChestDef>(_item.reward.defId);
                    
                    // A legendary chest gets the legendary store palette, and every other rarity
                    // gets the Rare palette.
                    var def_color = def.GetStoreItemColors((chestDef.rarity == eRarityType.Legendary)
                        ? chestDef.rarity
                        : eRarityType.Rare);
                    BGInner_UISprite.color = def_color.innerColor;
                    BGColor_UISprite.gradientTop = def_color.gradientTop;
                    BGColor_UISprite.gradientBottom = def_color.gradientBottom;


                    Name_UILabel.text = chestDef.GetLocalizedName();
                    ChestIcon_UISprite.atlas = ArenaStars.GameDefinition.chestAtlas;
                    ChestIcon_UISprite.spriteName = chestDef.icon;
                    RarityLabel_UILabel.color = def.GetRarityColor(chestDef.rarity);
                    // The rarity color is still set, but the chest shows no rarity text.
                    RarityLabel_UILabel.text = string.Empty;


                    var iconTinySprite2 = new TinySprite();
                    iconTinySprite2.Init(ChestIcon_UISprite);
                    bool iconInStock2 = _item.stockRemaining > 0;
                    iconTinySprite2.UseGreyScale(!iconInStock2);
                    break;
                case eRewardType.Card:
                    // Cards use the same palette rule as chests: legendary cards get the legendary
                    // colors, and all others get the Rare colors.
                    var cardDef = TinyDefinition.LookupDefinition<CardDef>(_item.reward.defId);
                    var def_colors = def.GetStoreItemColors((cardDef.rarity == eRarityType.Legendary)
                        ? cardDef.rarity
                        : eRarityType.Rare);
                    BGInner_UISprite.color = def_colors.innerColor;
                    BGColor_UISprite.gradientTop = def_colors.gradientTop;
                    BGColor_UISprite.gradientBottom = def_colors.gradientBottom;


                    Name_UILabel.text = cardDef.Name;
                    RarityLabel_UILabel.text = cardDef.rarity.LocalizedName();
                    RarityLabel_UILabel.color = def.GetRarityColor(cardDef.rarity);
                    TeamFighterSprite_UISprite.atlas = cardDef.Atlas;
                    TeamFighterSprite_UISprite.spriteName = cardDef.IconName;
                    CardContainer_Transform.SetActive(true);

                    // The card instance is null when the player does not own the card, and
                    // ShowCardProgressionBar then hides the bar.
                    CardInst cardInst = PlayerManager.cards.GetInst(cardDef.id);
                    ShowCardProgressionBar(cardInst, cardDef);

                    // Repeats the quantity rule from SetContent for card rewards.
                    QuantityLabel_UILabel.text = _item.reward.amount > 1 ? "+" + _item.reward.amount.ToCommaString() : string.Empty;

                    var cardTinySprite = new TinySprite();
                    cardTinySprite.Init(TeamFighterSprite_UISprite);
                    bool cardInStock = _item.stockRemaining > 0;
                    cardTinySprite.UseGreyScale(!cardInStock);
                    // Runs after ShowCardProgressionBar, so this stock check decides the bar's
                    // final active state.
                    _progressBar.transform.SetActive(cardInStock);
                    break;
            }
        }

        /// <summary>
        /// Shows the owned card's level progress. At max level the bar gets 0 as its target;
        /// otherwise it gets the amount required by the progression entry for the card's level and
        /// rarity.
        /// </summary>
        private void ShowCardProgressionBar(CardInst cardInst, CardDef cardDef)
        {
            if(cardInst != null)
            {
                UpgradeBarContainer_Transform.SetActive(true);

                bool isMax;
                var curLvlToMax = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(cardInst.level, cardDef.rarity, out isMax);
                // isMax is filled by the lookup above, so it has to be read after that call.
                int expMaxValue = isMax ? 0 : curLvlToMax.amount;

                _progressBar.transform.SetActive(true);
                // After SetContent, the level labels of the shared bar are hidden, so the tile
                // shows only the fill.
                _progressBar.SetContent(cardInst.level, cardInst.progress, expMaxValue, isMax, eRarityType.Null);
                _progressBar.lvLabel_Transform.SetActive(false);
                _progressBar.levelLabel_Transform.SetActive(false);
            }
            else
            {
                _progressBar.transform.SetActive(false);
            }
        }

        /// <summary>
        /// Tap handler. It always plays the pop animation first and then stops at the first check
        /// that fails: locked, out of stock, too little hard currency, or too little soft currency.
        /// </summary>
        private void ClickEffect()
        {
            TinyCR.Pop(CmpIAPDailyItem_Transform, 0.1f, 0.1f);

            if(locked)
            {
                return;
            }

            // Only stock-limited items can be out of stock here; the message floats from the
            // tile's position.
            if(_item.stockLimited && _item.stockRemaining <= 0)
            {
                ScreenOverlay.instance.ShowScrollingText(TinyLoc.GetText("ui_store_out_of_stock"), CmpIAPDailyItem_Transform.position, eLabelColorType.White, CmpIAPDailyItem_Transform);
                return;
            }
            // The currency checks only apply to hard and soft currency, so an item priced in None
            // is never blocked here.
            if (_item.currencyType == eCurrencyType.HardCurrency && PlayerManager.HardCurrency < _item.cost)
            {
                GAME.ShowNotEnoughHardCurrency();
                return;
            }

            if (_item.currencyType == eCurrencyType.SoftCurrency && PlayerManager.SoftCurrency < _item.cost)
            {
                GAME.ShowNotEnoughSoftCurrency();
                return;
            }

            // The click shield goes up before the request and is taken down only in the success
            // branch of the callback.
            ScreenOverlay.instance.ShowPurchasingClickShield(true);
            // The server is told only the slot index; it decides which item and price that slot
            // holds.
            var req = new PurchaseIAPDailyItemRequest
            {
                slotIndex = _index
            };

            // The reply arrives as JSON and is parsed with Unity's JsonUtility, which fills the
            // public fields of the Serializable response class.
            TinyApiServer.SendRequest("store/purchaseDailyItem", req, jsonResponse =>
            {
                var resp = JsonUtility.FromJson<PurchaseIAPDailyItemResponse>(jsonResponse);
                if(resp.success)
                {
                    // The player's daily store state is replaced with the server's copy before any
                    // reward is shown.
                    PlayerManager.playerData.dailyStoreData = resp.dailyStoreData;
                    ScreenOverlay.instance.ShowPurchasingClickShield(false);
                    // When chest rewards are present, only the first one is opened through the
                    // reward screen, and quest progress is updated from the same response.
                    if(resp.rewardData.chestRewards.Length > 0)
                    {
                        var rewardData = resp.rewardData.chestRewards[0];
                        var openChestData = new OpenChestData(rewardData.rewardData, rewardData.defId);
                        ScreenOverlay.instance.ShowRewards(new[] { openChestData }, eMainSelectionType.Store, null);
                        PlayerManager.UpdateQuests(resp.rewardData.quests);
                    }
                    else
                    {
                        // Other rewards are applied to the player data, shown as flying visuals
                        // from this tile, and stored in the shared lastRewardData.
                        PlayerManager.ProcessRewardData(new RewardData[] {resp.rewardData});
                        ArenaStars.SpawnVisualRewards(resp.rewardData, transform, -1);
                        lastRewardData = resp.rewardData;
                        ScreenMain.instance.FullFlash(transform, ArenaStars.GameDefinition.fullFlashHighlight);
                    }
                    // The sections are rebuilt from the updated store data, so this tile's shown
                    // state comes from that rebuild rather than from this tile alone.
                    InnerScreenStore.instance.RebuildSections();
                    NewContainer_Transform.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Prefab cached by ObjFromPrefab through its ref parameter and shared by every instance of
        /// this class.
        /// </summary>
        private static GameObject prefab;

        /// <summary>
        /// These references are filled at runtime by Instafind, and NonSerialized keeps Unity from
        /// saving them with the prefab or scene.
        /// </summary>
        [NonSerialized]
        public bool instafound;
        [NonSerialized]
        public BoxCollider2D BGWhite_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D BGDisabled_BoxCollider2D;
        [NonSerialized]
        public TinyButton BGWhite_TinyButton;
        [NonSerialized]
        public TinyButton BGDisabled_TinyButton;
        [NonSerialized]
        public TinyLabel QuantityLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Cost_TinyLabel;
        [NonSerialized]
        public TinyLabel LockedLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Name_TinyLabel;
        [NonSerialized]
        public TinyLabel RarityLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel StockLeftLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel NewLabel_TinyLabel;
        [NonSerialized]
        public Transform CmpIAPDailyItem_Transform;
        [NonSerialized]
        public Transform SizeContainer_Transform;
        [NonSerialized]
        public Transform BGWhite_Transform;
        [NonSerialized]
        public Transform BGInner_Transform;
        [NonSerialized]
        public Transform BGColor_Transform;
        [NonSerialized]
        public Transform BGDisabled_Transform;
        [NonSerialized]
        public Transform BGRadial_Transform;
        [NonSerialized]
        public Transform QuantityLabel_Transform;
        [NonSerialized]
        public Transform CurrencyContainer_Transform;
        [NonSerialized]
        public Transform Icon_Transform;
        [NonSerialized]
        public Transform ChestContainer_Transform;
        [NonSerialized]
        public Transform ChestIcon_Transform;
        [NonSerialized]
        public Transform CardContainer_Transform;
        [NonSerialized]
        public Transform TeamFighterBorder_Transform;
        [NonSerialized]
        public Transform TeamFighterSprite_Transform;
        [NonSerialized]
        public Transform UpgradeBarContainer_Transform;
        [NonSerialized]
        public Transform CostContainer_Transform;
        [NonSerialized]
        public Transform BGPrice_Transform;
        [NonSerialized]
        public Transform CurrencyIcon_Transform;
        [NonSerialized]
        public Transform Cost_Transform;
        [NonSerialized]
        public Transform LockedContainer_Transform;
        [NonSerialized]
        public Transform LockIcon_Transform;
        [NonSerialized]
        public Transform LockedLabel_Transform;
        [NonSerialized]
        public Transform Name_Transform;
        [NonSerialized]
        public Transform RarityLabel_Transform;
        [NonSerialized]
        public Transform StockLeftLabel_Transform;
        [NonSerialized]
        public Transform PurchasedCheck_Transform;
        [NonSerialized]
        public Transform NewContainer_Transform;
        [NonSerialized]
        public Transform NewLabel_Transform;
        [NonSerialized]
        public UIDragScrollView BGWhite_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView BGDisabled_UIDragScrollView;
        [NonSerialized]
        public UILabel QuantityLabel_UILabel;
        [NonSerialized]
        public UILabel Cost_UILabel;
        [NonSerialized]
        public UILabel LockedLabel_UILabel;
        [NonSerialized]
        public UILabel Name_UILabel;
        [NonSerialized]
        public UILabel RarityLabel_UILabel;
        [NonSerialized]
        public UILabel StockLeftLabel_UILabel;
        [NonSerialized]
        public UILabel NewLabel_UILabel;
        [NonSerialized]
        public UISprite BGWhite_UISprite;
        [NonSerialized]
        public UISprite BGInner_UISprite;
        [NonSerialized]
        public UISprite BGColor_UISprite;
        [NonSerialized]
        public UISprite BGDisabled_UISprite;
        [NonSerialized]
        public UISprite BGRadial_UISprite;
        [NonSerialized]
        public UISprite Icon_UISprite;
        [NonSerialized]
        public UISprite ChestIcon_UISprite;
        [NonSerialized]
        public UISprite TeamFighterBorder_UISprite;
        [NonSerialized]
        public UISprite TeamFighterSprite_UISprite;
        [NonSerialized]
        public UISprite BGPrice_UISprite;
        [NonSerialized]
        public UISprite CurrencyIcon_UISprite;
        [NonSerialized]
        public UISprite LockIcon_UISprite;
        [NonSerialized]
        public UISprite PurchasedCheck_UISprite;
        [NonSerialized]
        public UISprite NewContainer_UISprite;
        [NonSerialized]
        public UIWidget CmpIAPDailyItem_UIWidget;
    }

    /// <summary>
    /// Request body for store/purchaseDailyItem; the authentication fields come from the base
    /// class.
    /// </summary>
    [Serializable]
    public class PurchaseIAPDailyItemRequest : AuthenticatedServerRequest
    {
        public int slotIndex;
    }

    /// <summary>
    /// Parsed with JsonUtility, so its field names have to match the keys in the server's JSON.
    /// </summary>
    [Serializable]
    public class PurchaseIAPDailyItemResponse : BaseServerResponse
    {
        /// <summary>
        /// Its chestRewards array decides between the chest path and the direct reward path in
        /// ClickEffect.
        /// </summary>
        public RewardData rewardData;
        /// <summary>
        /// Replaces PlayerManager.playerData.dailyStoreData whenever a purchase succeeds.
        /// </summary>
        public PlayerDailyStoreData dailyStoreData;
    }
}
