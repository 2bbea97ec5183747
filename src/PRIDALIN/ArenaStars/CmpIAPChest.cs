/*
 * Builds one store tile for an in-app chest offer, plus the request and response types used to buy
 * it. Spawn takes a pooled tile, finds its components once and wraps four sprites for the click
 * highlight. SetContent fills in text, icon and colors from the chest definition and wires the
 * click. Clicking opens the chest info popup, whose purchase action is TryPurchase. TryPurchase
 * checks the player's currency, sends the purchase to the server and shows the rewards when it
 * succeeds.
 */
namespace PRIDALIN.ArenaStars
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class cmpIAPChest : TinyCmp
    {
        private const string CMP_NAME = "cmpIAPChest";
        
        static private GameObject prefab;
        
        [System.NonSerialized] public bool instafound;
        [System.NonSerialized] public BoxCollider2D BG_BoxCollider2D;
        [System.NonSerialized] public TinyButton BG_TinyButton;
        [System.NonSerialized] public TinyLabel Title_TinyLabel;
        [System.NonSerialized] public TinyLabel Cost_TinyLabel;
        [System.NonSerialized] public TinyLabel GoddessLabel_TinyLabel;
        [System.NonSerialized] public Transform cmpIAPChest_Transform;
        [System.NonSerialized] public Transform SizeContainer_Transform;
        [System.NonSerialized] public Transform BG_Transform;
        [System.NonSerialized] public Transform BGInner_Transform;
        [System.NonSerialized] public Transform BGColor_Transform;
        [System.NonSerialized] public Transform Icon_Transform;
        [System.NonSerialized] public Transform BGTitleBorder_Transform;
        [System.NonSerialized] public Transform BGTitle_Transform;
        [System.NonSerialized] public Transform Title_Transform;
        [System.NonSerialized] public Transform BGPrice_Transform;
        [System.NonSerialized] public Transform CurrencyIcon_Transform;
        [System.NonSerialized] public Transform Cost_Transform;
        [System.NonSerialized] public Transform BGRadial_Transform;
        [System.NonSerialized] public Transform ChestGlow_Transform;
        [System.NonSerialized] public Transform GoddessBacking_Transform;
        [System.NonSerialized] public Transform GoddessLabel_Transform;
        [System.NonSerialized] public UIDragScrollView BG_UIDragScrollView;
        [System.NonSerialized] public UILabel Title_UILabel;
        [System.NonSerialized] public UILabel Cost_UILabel;
        [System.NonSerialized] public UILabel GoddessLabel_UILabel;
        [System.NonSerialized] public UISprite BG_UISprite;
        [System.NonSerialized] public UISprite BGInner_UISprite;
        [System.NonSerialized] public UISprite BGColor_UISprite;
        [System.NonSerialized] public UISprite Icon_UISprite;
        [System.NonSerialized] public UISprite BGTitleBorder_UISprite;
        [System.NonSerialized] public UISprite BGTitle_UISprite;
        [System.NonSerialized] public UISprite BGPrice_UISprite;
        [System.NonSerialized] public UISprite CurrencyIcon_UISprite;
        [System.NonSerialized] public UISprite BGRadial_UISprite;
        [System.NonSerialized] public UISprite ChestGlow_UISprite;
        [System.NonSerialized] public UISprite GoddessBacking_UISprite;
        [System.NonSerialized] public UIWidget cmpIAPChest_UIWidget;
        
        /// <summary>
        /// Also records each child widget's starting depth in _initialDepths. The fields are looked
        /// up by name before this step, because it reads cmpIAPChest_Transform.
        /// </summary>
        private void Instafind()
        {
            var g = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out g);

            instafound = true;
            InstaFinderUtils.Set(ref BG_BoxCollider2D         , "BG_BoxCollider2D"          , g);
            InstaFinderUtils.Set(ref BG_TinyButton            , "BG_TinyButton"             , g);
            InstaFinderUtils.Set(ref Title_TinyLabel          , "Title_TinyLabel"           , g);
            InstaFinderUtils.Set(ref Cost_TinyLabel           , "Cost_TinyLabel"            , g);
            InstaFinderUtils.Set(ref GoddessLabel_TinyLabel   , "GoddessLabel_TinyLabel"    , g);
            InstaFinderUtils.Set(ref cmpIAPChest_Transform    , "cmpIAPChest_Transform"     , g);
            InstaFinderUtils.Set(ref SizeContainer_Transform  , "SizeContainer_Transform"   , g);
            InstaFinderUtils.Set(ref BG_Transform             , "BG_Transform"              , g);
            InstaFinderUtils.Set(ref BGInner_Transform        , "BGInner_Transform"         , g);
            InstaFinderUtils.Set(ref BGColor_Transform        , "BGColor_Transform"         , g);
            InstaFinderUtils.Set(ref Icon_Transform           , "Icon_Transform"            , g);
            InstaFinderUtils.Set(ref BGTitleBorder_Transform  , "BGTitleBorder_Transform"   , g);
            InstaFinderUtils.Set(ref BGTitle_Transform        , "BGTitle_Transform"         , g);
            InstaFinderUtils.Set(ref Title_Transform          , "Title_Transform"           , g);
            InstaFinderUtils.Set(ref BGPrice_Transform        , "BGPrice_Transform"         , g);
            InstaFinderUtils.Set(ref CurrencyIcon_Transform   , "CurrencyIcon_Transform"    , g);
            InstaFinderUtils.Set(ref Cost_Transform           , "Cost_Transform"            , g);
            InstaFinderUtils.Set(ref BGRadial_Transform       , "BGRadial_Transform"        , g);
            InstaFinderUtils.Set(ref ChestGlow_Transform      , "ChestGlow_Transform"       , g);
            InstaFinderUtils.Set(ref GoddessBacking_Transform , "GoddessBacking_Transform"  , g);
            InstaFinderUtils.Set(ref GoddessLabel_Transform   , "GoddessLabel_Transform"    , g);
            InstaFinderUtils.Set(ref BG_UIDragScrollView      , "BG_UIDragScrollView"       , g);
            InstaFinderUtils.Set(ref Title_UILabel            , "Title_UILabel"             , g);
            InstaFinderUtils.Set(ref Cost_UILabel             , "Cost_UILabel"              , g);
            InstaFinderUtils.Set(ref GoddessLabel_UILabel     , "GoddessLabel_UILabel"      , g);
            InstaFinderUtils.Set(ref BG_UISprite              , "BG_UISprite"               , g);
            InstaFinderUtils.Set(ref BGInner_UISprite         , "BGInner_UISprite"          , g);
            InstaFinderUtils.Set(ref BGColor_UISprite         , "BGColor_UISprite"          , g);
            InstaFinderUtils.Set(ref Icon_UISprite            , "Icon_UISprite"             , g);
            InstaFinderUtils.Set(ref BGTitleBorder_UISprite   , "BGTitleBorder_UISprite"    , g);
            InstaFinderUtils.Set(ref BGTitle_UISprite         , "BGTitle_UISprite"          , g);
            InstaFinderUtils.Set(ref BGPrice_UISprite         , "BGPrice_UISprite"          , g);
            InstaFinderUtils.Set(ref CurrencyIcon_UISprite    , "CurrencyIcon_UISprite"     , g);
            InstaFinderUtils.Set(ref BGRadial_UISprite        , "BGRadial_UISprite"         , g);
            InstaFinderUtils.Set(ref ChestGlow_UISprite       , "ChestGlow_UISprite"        , g);
            InstaFinderUtils.Set(ref GoddessBacking_UISprite  , "GoddessBacking_UISprite"   , g);
            InstaFinderUtils.Set(ref cmpIAPChest_UIWidget     , "cmpIAPChest_UIWidget"      , g);

            var widgs = cmpIAPChest_Transform.GetComponentsInChildren<UIWidget>();
            widgs.Foreach(w => _initialDepths.Add(w, w.depth));
        }
        
        /// <summary>
        /// The wrapping of the inner background, background, price plate and icon is done only on
        /// the first spawn of an instance. Later spawns reuse the same TinySprite array.
        /// </summary>
        public static cmpIAPChest Spawn(Transform parent)
        {
            var cmp = ObjFromPrefab(ref prefab, CMP_NAME, parent) as cmpIAPChest;
            if (!cmp.instafound)
            {
                cmp.Instafind();
                cmp._tinySprites = TinySprite.Init(new UIWidget[]
                {
                    cmp.BGInner_UISprite,
                    cmp.BG_UISprite,
                    cmp.BGPrice_UISprite,
                    cmp.Icon_UISprite,
                });
            }
            return cmp;
        }
        
        /// <summary>
        /// Kept for the click and purchase steps, which look the chest definition up again by
        /// chestDefId.
        /// </summary>
        IAPChestDef _iapChestDef;
        TinySprite[] _tinySprites;

        public void SetContent(IAPChestDef def)
        {
            _iapChestDef = def;

            var chestDef = TinyDefinition.LookupDefinition<ChestDef>(def.chestDefId);
            // The title and the label are given localizer functions instead of fixed strings, so
            // the text is produced from the chest definition or the key whenever the label asks
            // for it.
            Title_UILabel.localizer = () => chestDef.GetLocalizedName();
            CurrencyIcon_UISprite.spriteName = chestDef.currencyType.IconName();
            Cost_UILabel.text = chestDef.cost.ToCommaString();
            Icon_UISprite.atlas = ArenaStars.GameDefinition.chestAtlas;
            Icon_UISprite.spriteName = chestDef.icon;

            var gameDef = ArenaStars.GameDefinition;

            // The palette normally comes from the chest's rarity, and the inner background uses
            // that palette's inner color.
            var colors = gameDef.GetStoreItemColors(chestDef.rarity);
            GoddessBacking_Transform.SetActive(_iapChestDef.showCanContainCardsFromAnywhere);
            GoddessLabel_UILabel.localizer = () => TinyLoc.GetText("can_contain_cards_from_anywhere");



            var bgOverride = colors.innerColor;

            // Chest ids 5, 6 and 7 override this. Each gets its own inner color from the game
            // definition and the rare, epic or legendary palette, whatever its own rarity. Any
            // other id keeps the rarity palette.
            switch (chestDef.id)
            {
                case 5: bgOverride = gameDef.Magic; colors = gameDef.GetStoreItemColors(eRarityType.Rare); break;
                case 6: bgOverride = gameDef.Hero; colors = gameDef.GetStoreItemColors(eRarityType.Epic); break;
                case 7: bgOverride = gameDef.Goddess; colors = gameDef.GetStoreItemColors(eRarityType.Legendary); break;
            }


            BGColor_UISprite.color = Color.white;
            BGColor_UISprite.gradientTop = colors.gradientTop;
            BGColor_UISprite.gradientBottom = colors.gradientBottom;
            BGRadial_UISprite.color = colors.radialColor;
            BGInner_UISprite.color = bgOverride;

            // Re-assigned on every SetContent, so a reused tile's click always refers to its
            // latest definition.
            BG_TinyButton.clickCallback = Clicked;
        }

        /// <summary>
        /// Gives the click feedback, highlighting the wrapped sprites and popping the tile by 0.1.
        /// It then queues the chest info popup and passes TryPurchase as the callback for its
        /// purchase button.
        /// </summary>
        private void Clicked()
        {
            _tinySprites.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
            TinyCR.Pop(cmpIAPChest_Transform, 0.1f, 0.1f);

            var chestDef = TinyDefinition.LookupDefinition<ChestDef>(_iapChestDef.chestDefId);
            var infoContent = new ChestInfoContent
            {
                def = chestDef,
                onPurchaseClick = TryPurchase,
            };

            TinyUI.Queue<PopupChestInfo>(true, infoContent);
        }

        /// <summary>
        /// Can be reached from the popup's purchase button. Each currency type is checked only
        /// against its own balance. If the player cannot afford the chest, the matching not-enough
        /// popup is shown and nothing is sent.
        /// </summary>
        public void TryPurchase()
        {
            var chestDef = TinyDefinition.LookupDefinition<ChestDef>(_iapChestDef.chestDefId);
            if (chestDef.currencyType == eCurrencyType.HardCurrency && PlayerManager.HardCurrency < chestDef.cost)
            {
                GAME.ShowNotEnoughHardCurrency(true);
                return;
            }
            if (chestDef.currencyType == eCurrencyType.SoftCurrency && PlayerManager.SoftCurrency < chestDef.cost)
            {
                GAME.ShowNotEnoughSoftCurrency(true);
                return;
            }

            // The openingChest flag is set before Close so the popup can tell that it is closing
            // because a chest is being opened.
            if (TinyUI.IsShowingUI<PopupChestInfo>())
            {
                PopupChestInfo.instance.openingChest = true;
                PopupChestInfo.instance.Close();
            }

            // Blocks input while the request is in flight; the success branch below removes the
            // shield.
            ScreenOverlay.instance.ShowPurchasingClickShield(true);

            var request = new PurchaseIAPChestRequest
            {
                iapChestDefId = _iapChestDef.id,
            };
            TinyApiServer.SendRequest("store/purchaseIapChest", request, jsonData =>
            {
                // The reply is parsed into PurchaseIAPChestResponse, and its success flag decides
                // whether rewards are shown.
                var res = JsonUtility.FromJson<PurchaseIAPChestResponse>(jsonData);
                
                if (res.success)
                {
                    ScreenOverlay.instance.ShowPurchasingClickShield(false);

                    // The rewards are shown under the store selection, and when that display
                    // finishes the store elements are shown again.
                    var data = new OpenChestData(res.rewardData, _iapChestDef.chestDefId);
                    ScreenOverlay.instance.ShowRewards(new[] {data}, eMainSelectionType.Store, () =>
                    {
                        InnerScreenStore.instance.ShowStoreElementBits();
                    });
                }
            });
        }
        
        public override void Destroy()
        {
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }

    /// <summary>
    /// Serializable so the server request can be written as JSON; it sends only the chest offer's
    /// id, along with whatever the base class adds.
    /// </summary>
    [Serializable]
    public class PurchaseIAPChestRequest : AuthenticatedServerRequest
    {
        public int iapChestDefId;
    }
    
    /// <summary>
    /// Read with JsonUtility, which fills the public rewardData field by matching its name in the
    /// reply.
    /// </summary>
    [Serializable]
    public class PurchaseIAPChestResponse : BaseServerResponse
    {
        public RewardData rewardData;
    }
}
