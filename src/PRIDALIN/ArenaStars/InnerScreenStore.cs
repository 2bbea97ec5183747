/*
 * Drives a five-tab store screen. Awake resolves every UI reference by name, pairs each tab button
 * with a SelectedStoreTab and spawns one content group per tab under a shared scrolling grid. Init
 * and RebuildSections fill those groups and decide which tabs and "new" badges show, and
 * OnCentered picks a starting tab when the screen comes into view. Choosing a tab scrolls the grid
 * to that group's topper through ForceSelect. Each Tick works the other way, highlighting
 * whichever active group lies nearest the top of the viewport. The static selectedTab and instance
 * fields carry this state between calls, and Awake must run first because every other method reads
 * the references and groups it sets up.
 */
using System;
using System.Collections.Generic;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace PRIDALIN.ArenaStars
{

    /// <summary>
    /// UIInnerScreen subclass whose Init, OnCentered and Tick overrides each call the base version
    /// first and then add the store behaviour, relying on the references and groups Awake prepared.
    /// </summary>
    public class InnerScreenStore : UIInnerScreen
    {
        #region members
        /// <summary>
        /// The NonSerialized UI reference fields from here down to ContentGrid_UIWidget start empty
        /// and are each assigned in Awake through a lookup whose key string repeats the field name,
        /// so a renamed field needs its key string renamed with it.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D Tab1_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D Tab2_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D Tab3_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D Tab4_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D Tab5_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D ContentGrid_BoxCollider2D;
        [NonSerialized]
        public InnerScreenStore Store_InnerScreenStore;
        [NonSerialized]
        public RectTransform Tab1InnerIconBackingSelected_RectTransform;
        [NonSerialized]
        public RectTransform Tab1InnerIconBacking_RectTransform;
        [NonSerialized]
        public RectTransform Tab1InnerIconBackingLight_RectTransform;
        [NonSerialized]
        public RectTransform Tab2InnerIconBackingSelected_RectTransform;
        [NonSerialized]
        public RectTransform Tab2InnerIconBacking_RectTransform;
        [NonSerialized]
        public RectTransform Tab2InnerIconBackingLight_RectTransform;
        [NonSerialized]
        public RectTransform Tab3InnerIconBackingSelected_RectTransform;
        [NonSerialized]
        public RectTransform Tab3InnerIconBacking_RectTransform;
        [NonSerialized]
        public RectTransform Tab3InnerIconBackingLight_RectTransform;
        [NonSerialized]
        public RectTransform Tab4InnerIconBackingSelected_RectTransform;
        [NonSerialized]
        public RectTransform Tab4InnerIconBacking_RectTransform;
        [NonSerialized]
        public RectTransform Tab4InnerIconBackingLight_RectTransform;
        [NonSerialized]
        public RectTransform Tab5InnerIconBackingSelected_RectTransform;
        [NonSerialized]
        public RectTransform Tab5InnerIconBacking_RectTransform;
        [NonSerialized]
        public RectTransform Tab5InnerIconBackingLight_RectTransform;
        /// <summary>
        /// Tab1 through Tab5 stand for Featured, Deals, Chests, Currency and FreeRewards in that
        /// order, as fixed by storeNavigationButtons and tabNewFlags in Awake; every per-tab field
        /// in this region follows that numbering.
        /// </summary>
        [NonSerialized]
        public TinyButton Tab1_TinyButton;
        [NonSerialized]
        public TinyButton Tab2_TinyButton;
        [NonSerialized]
        public TinyButton Tab3_TinyButton;
        [NonSerialized]
        public TinyButton Tab4_TinyButton;
        [NonSerialized]
        public TinyButton Tab5_TinyButton;
        /// <summary>
        /// Scrolls the content grid to a chosen child; ForceSelect and CenterOnTransform both
        /// scroll through it.
        /// </summary>
        [NonSerialized]
        public TinyCenterOnChild ContentGrid_TinyCenterOnChild;
        /// <summary>
        /// Initialized in RebuildSections only after every content group has run its own Init and
        /// the Featured group's visibility is set.
        /// </summary>
        [NonSerialized]
        public TinyCmpGrid ContentGrid_TinyCmpGrid;
        [NonSerialized]
        public TinyLabel Tab1label_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab1NewLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab2label_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab2NewLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab3label_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab3NewLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab4label_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab4NewLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab5label_TinyLabel;
        [NonSerialized]
        public TinyLabel Tab5NewLabel_TinyLabel;
        [NonSerialized]
        public Transform Store_Transform;
        [NonSerialized]
        public Transform BG_Transform;
        [NonSerialized]
        public Transform TabButtonsContainer_Transform;
        [NonSerialized]
        public Transform TabBG_Transform;
        [NonSerialized]
        public Transform rightPurple_Transform;
        [NonSerialized]
        public Transform rightBlack_Transform;
        [NonSerialized]
        public Transform rightWhite_Transform;
        [NonSerialized]
        public Transform TabGrid_Transform;
        [NonSerialized]
        public Transform Tab1_Transform;
        [NonSerialized]
        public Transform Tab1labelBacking_Transform;
        [NonSerialized]
        public Transform Tab1label_Transform;
        [NonSerialized]
        public Transform Tab1Selected_Transform;
        [NonSerialized]
        public Transform Tab1labelBackingSelected_Transform;
        [NonSerialized]
        public Transform Tab1InnerIcon_Transform;
        [NonSerialized]
        public Transform Tab1NewBacking_Transform;
        [NonSerialized]
        public Transform Tab1NewLabel_Transform;
        [NonSerialized]
        public Transform Tab2_Transform;
        [NonSerialized]
        public Transform Tab2labelBacking_Transform;
        [NonSerialized]
        public Transform Tab2label_Transform;
        [NonSerialized]
        public Transform Tab2Selected_Transform;
        [NonSerialized]
        public Transform Tab2labelBackingSelected_Transform;
        [NonSerialized]
        public Transform Tab2InnerIcon_Transform;
        [NonSerialized]
        public Transform Tab2NewBacking_Transform;
        [NonSerialized]
        public Transform Tab2NewLabel_Transform;
        [NonSerialized]
        public Transform Tab3_Transform;
        [NonSerialized]
        public Transform Tab3labelBacking_Transform;
        [NonSerialized]
        public Transform Tab3label_Transform;
        [NonSerialized]
        public Transform Tab3Selected_Transform;
        [NonSerialized]
        public Transform Tab3labelBackingSelected_Transform;
        [NonSerialized]
        public Transform Tab3InnerIcon_Transform;
        [NonSerialized]
        public Transform Tab3NewBacking_Transform;
        [NonSerialized]
        public Transform Tab3NewLabel_Transform;
        [NonSerialized]
        public Transform Tab4_Transform;
        [NonSerialized]
        public Transform Tab4labelBacking_Transform;
        [NonSerialized]
        public Transform Tab4label_Transform;
        [NonSerialized]
        public Transform Tab4Selected_Transform;
        [NonSerialized]
        public Transform Tab4labelBackingSelected_Transform;
        [NonSerialized]
        public Transform Tab4InnerIcon_Transform;
        [NonSerialized]
        public Transform Tab4NewBacking_Transform;
        [NonSerialized]
        public Transform Tab4NewLabel_Transform;
        [NonSerialized]
        public Transform Tab5_Transform;
        [NonSerialized]
        public Transform Tab5labelBacking_Transform;
        [NonSerialized]
        public Transform Tab5label_Transform;
        [NonSerialized]
        public Transform Tab5Selected_Transform;
        [NonSerialized]
        public Transform Tab5labelBackingSelected_Transform;
        [NonSerialized]
        public Transform Tab5InnerIcon_Transform;
        [NonSerialized]
        public Transform Tab5NewBacking_Transform;
        [NonSerialized]
        public Transform Tab5NewLabel_Transform;
        [NonSerialized]
        public Transform BottomRight_Transform;
        [NonSerialized]
        public Transform BottomLeft_Transform;
        [NonSerialized]
        public Transform BottomCenter_Transform;
        [NonSerialized]
        public Transform TopRight_Transform;
        [NonSerialized]
        public Transform TopLeft_Transform;
        [NonSerialized]
        public Transform TopCenter_Transform;
        [NonSerialized]
        public Transform MidRight_Transform;
        [NonSerialized]
        public Transform MidLeft_Transform;
        [NonSerialized]
        public Transform Center_Transform;
        [NonSerialized]
        public Transform ContentScroll_Transform;
        [NonSerialized]
        public Transform ContentGrid_Transform;
        [NonSerialized]
        public UIDragScrollView Tab1_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView Tab2_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView Tab3_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView Tab4_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView Tab5_UIDragScrollView;
        [NonSerialized]
        public UIDragScrollView ContentGrid_UIDragScrollView;
        /// <summary>
        /// Repositioned in RebuildSections after Tab1 may have been shown or hidden.
        /// </summary>
        [NonSerialized]
        public UIGrid TabGrid_UIGrid;
        [NonSerialized]
        public UILabel Tab1label_UILabel;
        [NonSerialized]
        public UILabel Tab1NewLabel_UILabel;
        [NonSerialized]
        public UILabel Tab2label_UILabel;
        [NonSerialized]
        public UILabel Tab2NewLabel_UILabel;
        [NonSerialized]
        public UILabel Tab3label_UILabel;
        [NonSerialized]
        public UILabel Tab3NewLabel_UILabel;
        [NonSerialized]
        public UILabel Tab4label_UILabel;
        [NonSerialized]
        public UILabel Tab4NewLabel_UILabel;
        [NonSerialized]
        public UILabel Tab5label_UILabel;
        [NonSerialized]
        public UILabel Tab5NewLabel_UILabel;
        /// <summary>
        /// Handed to the matching StoreNavigationButton in Awake, and told to CacheNewHome in
        /// RebuildSections after the tab grid is laid out.
        /// </summary>
        [NonSerialized]
        public UILiveEffect Tab1_UILiveEffect;
        [NonSerialized]
        public UILiveEffect Tab2_UILiveEffect;
        [NonSerialized]
        public UILiveEffect Tab3_UILiveEffect;
        [NonSerialized]
        public UILiveEffect Tab4_UILiveEffect;
        [NonSerialized]
        public UILiveEffect Tab5_UILiveEffect;
        [NonSerialized]
        public UIPanel Store_UIPanel;
        [NonSerialized]
        public UIPanel ContentScroll_UIPanel;
        /// <summary>
        /// Its panel's world corners give Tick its viewport reference point, and
        /// RestrictWithinBounds on it is called after resizes, rebuilds with no tab selected, and
        /// large vertical clip offsets.
        /// </summary>
        [NonSerialized]
        public UIScrollView ContentScroll_UIScrollView;
        [NonSerialized]
        public UISprite BG_UISprite;
        [NonSerialized]
        public UISprite TabBG_UISprite;
        [NonSerialized]
        public UISprite rightPurple_UISprite;
        [NonSerialized]
        public UISprite rightBlack_UISprite;
        [NonSerialized]
        public UISprite rightWhite_UISprite;
        [NonSerialized]
        public UISprite Tab1_UISprite;
        [NonSerialized]
        public UISprite Tab1labelBacking_UISprite;
        [NonSerialized]
        public UISprite Tab1Selected_UISprite;
        [NonSerialized]
        public UISprite Tab1labelBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab1InnerIconBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab1InnerIconBacking_UISprite;
        [NonSerialized]
        public UISprite Tab1InnerIcon_UISprite;
        [NonSerialized]
        public UISprite Tab1InnerIconBackingLight_UISprite;
        [NonSerialized]
        public UISprite Tab1NewBacking_UISprite;
        [NonSerialized]
        public UISprite Tab2_UISprite;
        [NonSerialized]
        public UISprite Tab2labelBacking_UISprite;
        [NonSerialized]
        public UISprite Tab2Selected_UISprite;
        [NonSerialized]
        public UISprite Tab2labelBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab2InnerIconBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab2InnerIconBacking_UISprite;
        [NonSerialized]
        public UISprite Tab2InnerIcon_UISprite;
        [NonSerialized]
        public UISprite Tab2InnerIconBackingLight_UISprite;
        [NonSerialized]
        public UISprite Tab2NewBacking_UISprite;
        [NonSerialized]
        public UISprite Tab3_UISprite;
        [NonSerialized]
        public UISprite Tab3labelBacking_UISprite;
        [NonSerialized]
        public UISprite Tab3Selected_UISprite;
        [NonSerialized]
        public UISprite Tab3labelBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab3InnerIconBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab3InnerIconBacking_UISprite;
        [NonSerialized]
        public UISprite Tab3InnerIcon_UISprite;
        [NonSerialized]
        public UISprite Tab3InnerIconBackingLight_UISprite;
        [NonSerialized]
        public UISprite Tab3NewBacking_UISprite;
        [NonSerialized]
        public UISprite Tab4_UISprite;
        [NonSerialized]
        public UISprite Tab4labelBacking_UISprite;
        [NonSerialized]
        public UISprite Tab4Selected_UISprite;
        [NonSerialized]
        public UISprite Tab4labelBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab4InnerIconBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab4InnerIconBacking_UISprite;
        [NonSerialized]
        public UISprite Tab4InnerIcon_UISprite;
        [NonSerialized]
        public UISprite Tab4InnerIconBackingLight_UISprite;
        [NonSerialized]
        public UISprite Tab4NewBacking_UISprite;
        [NonSerialized]
        public UISprite Tab5_UISprite;
        [NonSerialized]
        public UISprite Tab5labelBacking_UISprite;
        [NonSerialized]
        public UISprite Tab5Selected_UISprite;
        [NonSerialized]
        public UISprite Tab5labelBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab5InnerIconBackingSelected_UISprite;
        [NonSerialized]
        public UISprite Tab5InnerIconBacking_UISprite;
        [NonSerialized]
        public UISprite Tab5InnerIcon_UISprite;
        [NonSerialized]
        public UISprite Tab5InnerIconBackingLight_UISprite;
        [NonSerialized]
        public UISprite Tab5NewBacking_UISprite;
        [NonSerialized]
        public UIWidget TabButtonsContainer_UIWidget;
        [NonSerialized]
        public UIWidget TabGrid_UIWidget;
        [NonSerialized]
        public UIWidget BottomRight_UIWidget;
        [NonSerialized]
        public UIWidget BottomLeft_UIWidget;
        [NonSerialized]
        public UIWidget BottomCenter_UIWidget;
        [NonSerialized]
        public UIWidget TopRight_UIWidget;
        [NonSerialized]
        public UIWidget TopLeft_UIWidget;
        [NonSerialized]
        public UIWidget TopCenter_UIWidget;
        [NonSerialized]
        public UIWidget MidRight_UIWidget;
        [NonSerialized]
        public UIWidget MidLeft_UIWidget;
        [NonSerialized]
        public UIWidget Center_UIWidget;
        [NonSerialized]
        public UIWidget ContentGrid_UIWidget;


        /// <summary>
        /// Assigned in Awake after all references are resolved; if a second InnerScreenStore wakes,
        /// it replaces the first here.
        /// </summary>
        public static InnerScreenStore instance;
        /// <summary>
        /// Static, so the chosen tab outlives a single screen object. NONE means nothing chosen
        /// yet: RebuildSections then resets the scroll, OnCentered picks a default tab, and Tick
        /// skips its highlight tracking.
        /// </summary>
        public static SelectedStoreTab selectedTab = SelectedStoreTab.NONE;
        /// <summary>
        /// When true, ForceSelect still updates the selection, badge and button highlights but does
        /// not scroll the grid to the group.
        /// </summary>
        public static bool centeringToCurrencyFromNEC = false;

        public const float CONTENT_FADE_SPEED = 0.2f;
        /// <summary>
        /// Built in Awake with one entry per tab; ForceSelect and Tick call Select on each entry,
        /// passing true only for the entry whose type equals selectedTab.
        /// </summary>
        public StoreNavigationButton[] storeNavigationButtons;
        /// <summary>
        /// Holds the five tab values added in Awake, each mapped to that tab's "new" badge
        /// transform.
        /// </summary>
        public Dictionary<SelectedStoreTab, Transform> tabNewFlags;
        /// <summary>
        /// Indexed by the integer value of SelectedStoreTab. Awake stores each group's topper at
        /// (int)tab and Tick casts the index back to the tab, so the five tab values must fall
        /// within 0 to 4 and stay in step with this array.
        /// </summary>
        public Transform[] groupTransforms;
        public UIWidget currentContent;
        /// <summary>
        /// While true, SelectTab ignores taps; ForceSelect does not check it.
        /// </summary>
        public bool inTransition;
        public bool specialOffer;
        public cmpIAPChest epicChest;
        public cmpIAPChest legChest;
        public cmpIAPChest heroChest;
        [NonSerialized]
        public CmpIAPRewardAd cmpRewardAd;
        [NonSerialized]
        public CmpIAPCurrencyGroup cmpCurrencyGroup;
        [NonSerialized]
        public CmpIAPChestGroup cmpChestGroup;
        [NonSerialized]
        public CmpIAPDailyGroup cmpDailyGroup;
        [NonSerialized]
        public CmpIAPFeaturedGroup cmpFeaturedGroup;
        /// <summary>
        /// Set to true in OnCentered just before a default tab is forced when none had been chosen.
        /// </summary>
        [NonSerialized]
        public bool forceSelectButton;
        #endregion

        /// <summary>
        /// Add any cached references of your UI elements here.
        /// </summary>
        void Awake()
        {
            // Dic fills this dictionary from the screen's game object, and each Set call below
            // reads one entry from it, keyed by the string that repeats the field name.
            Dictionary<string, Component> allFieldsDictionary;
            InstaFinderUtils.Dic(gameObject, out allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_BoxCollider2D, "Tab1_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_BoxCollider2D, "Tab2_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_BoxCollider2D, "Tab3_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_BoxCollider2D, "Tab4_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_BoxCollider2D, "Tab5_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_BoxCollider2D, "ContentGrid_BoxCollider2D", allFieldsDictionary);
            InstaFinderUtils.Set(ref Store_InnerScreenStore, "Store_InnerScreenStore", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBackingSelected_RectTransform, "Tab1InnerIconBackingSelected_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBacking_RectTransform, "Tab1InnerIconBacking_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBackingLight_RectTransform, "Tab1InnerIconBackingLight_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBackingSelected_RectTransform, "Tab2InnerIconBackingSelected_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBacking_RectTransform, "Tab2InnerIconBacking_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBackingLight_RectTransform, "Tab2InnerIconBackingLight_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBackingSelected_RectTransform, "Tab3InnerIconBackingSelected_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBacking_RectTransform, "Tab3InnerIconBacking_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBackingLight_RectTransform, "Tab3InnerIconBackingLight_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBackingSelected_RectTransform, "Tab4InnerIconBackingSelected_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBacking_RectTransform, "Tab4InnerIconBacking_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBackingLight_RectTransform, "Tab4InnerIconBackingLight_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBackingSelected_RectTransform, "Tab5InnerIconBackingSelected_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBacking_RectTransform, "Tab5InnerIconBacking_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBackingLight_RectTransform, "Tab5InnerIconBackingLight_RectTransform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_TinyButton, "Tab1_TinyButton", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_TinyButton, "Tab2_TinyButton", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_TinyButton, "Tab3_TinyButton", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_TinyButton, "Tab4_TinyButton", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_TinyButton, "Tab5_TinyButton", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_TinyCenterOnChild, "ContentGrid_TinyCenterOnChild", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_TinyCmpGrid, "ContentGrid_TinyCmpGrid", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1label_TinyLabel, "Tab1label_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1NewLabel_TinyLabel, "Tab1NewLabel_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2label_TinyLabel, "Tab2label_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2NewLabel_TinyLabel, "Tab2NewLabel_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3label_TinyLabel, "Tab3label_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3NewLabel_TinyLabel, "Tab3NewLabel_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4label_TinyLabel, "Tab4label_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4NewLabel_TinyLabel, "Tab4NewLabel_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5label_TinyLabel, "Tab5label_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5NewLabel_TinyLabel, "Tab5NewLabel_TinyLabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Store_Transform, "Store_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref BG_Transform, "BG_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabButtonsContainer_Transform, "TabButtonsContainer_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabBG_Transform, "TabBG_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightPurple_Transform, "rightPurple_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightBlack_Transform, "rightBlack_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightWhite_Transform, "rightWhite_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabGrid_Transform, "TabGrid_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_Transform, "Tab1_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1labelBacking_Transform, "Tab1labelBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1label_Transform, "Tab1label_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1Selected_Transform, "Tab1Selected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1labelBackingSelected_Transform, "Tab1labelBackingSelected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIcon_Transform, "Tab1InnerIcon_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1NewBacking_Transform, "Tab1NewBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1NewLabel_Transform, "Tab1NewLabel_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_Transform, "Tab2_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2labelBacking_Transform, "Tab2labelBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2label_Transform, "Tab2label_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2Selected_Transform, "Tab2Selected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2labelBackingSelected_Transform, "Tab2labelBackingSelected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIcon_Transform, "Tab2InnerIcon_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2NewBacking_Transform, "Tab2NewBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2NewLabel_Transform, "Tab2NewLabel_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_Transform, "Tab3_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3labelBacking_Transform, "Tab3labelBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3label_Transform, "Tab3label_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3Selected_Transform, "Tab3Selected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3labelBackingSelected_Transform, "Tab3labelBackingSelected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIcon_Transform, "Tab3InnerIcon_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3NewBacking_Transform, "Tab3NewBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3NewLabel_Transform, "Tab3NewLabel_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_Transform, "Tab4_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4labelBacking_Transform, "Tab4labelBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4label_Transform, "Tab4label_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4Selected_Transform, "Tab4Selected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4labelBackingSelected_Transform, "Tab4labelBackingSelected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIcon_Transform, "Tab4InnerIcon_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4NewBacking_Transform, "Tab4NewBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4NewLabel_Transform, "Tab4NewLabel_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_Transform, "Tab5_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5labelBacking_Transform, "Tab5labelBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5label_Transform, "Tab5label_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5Selected_Transform, "Tab5Selected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5labelBackingSelected_Transform, "Tab5labelBackingSelected_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIcon_Transform, "Tab5InnerIcon_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5NewBacking_Transform, "Tab5NewBacking_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5NewLabel_Transform, "Tab5NewLabel_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomRight_Transform, "BottomRight_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomLeft_Transform, "BottomLeft_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomCenter_Transform, "BottomCenter_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopRight_Transform, "TopRight_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopLeft_Transform, "TopLeft_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopCenter_Transform, "TopCenter_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref MidRight_Transform, "MidRight_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref MidLeft_Transform, "MidLeft_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Center_Transform, "Center_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentScroll_Transform, "ContentScroll_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_Transform, "ContentGrid_Transform", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_UIDragScrollView, "Tab1_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_UIDragScrollView, "Tab2_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_UIDragScrollView, "Tab3_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_UIDragScrollView, "Tab4_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_UIDragScrollView, "Tab5_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_UIDragScrollView, "ContentGrid_UIDragScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabGrid_UIGrid, "TabGrid_UIGrid", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1label_UILabel, "Tab1label_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1NewLabel_UILabel, "Tab1NewLabel_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2label_UILabel, "Tab2label_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2NewLabel_UILabel, "Tab2NewLabel_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3label_UILabel, "Tab3label_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3NewLabel_UILabel, "Tab3NewLabel_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4label_UILabel, "Tab4label_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4NewLabel_UILabel, "Tab4NewLabel_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5label_UILabel, "Tab5label_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5NewLabel_UILabel, "Tab5NewLabel_UILabel", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_UILiveEffect, "Tab1_UILiveEffect", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_UILiveEffect, "Tab2_UILiveEffect", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_UILiveEffect, "Tab3_UILiveEffect", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_UILiveEffect, "Tab4_UILiveEffect", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_UILiveEffect, "Tab5_UILiveEffect", allFieldsDictionary);
            InstaFinderUtils.Set(ref Store_UIPanel, "Store_UIPanel", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentScroll_UIPanel, "ContentScroll_UIPanel", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentScroll_UIScrollView, "ContentScroll_UIScrollView", allFieldsDictionary);
            InstaFinderUtils.Set(ref BG_UISprite, "BG_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabBG_UISprite, "TabBG_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightPurple_UISprite, "rightPurple_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightBlack_UISprite, "rightBlack_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref rightWhite_UISprite, "rightWhite_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1_UISprite, "Tab1_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1labelBacking_UISprite, "Tab1labelBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1Selected_UISprite, "Tab1Selected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1labelBackingSelected_UISprite, "Tab1labelBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBackingSelected_UISprite, "Tab1InnerIconBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBacking_UISprite, "Tab1InnerIconBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIcon_UISprite, "Tab1InnerIcon_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1InnerIconBackingLight_UISprite, "Tab1InnerIconBackingLight_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab1NewBacking_UISprite, "Tab1NewBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2_UISprite, "Tab2_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2labelBacking_UISprite, "Tab2labelBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2Selected_UISprite, "Tab2Selected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2labelBackingSelected_UISprite, "Tab2labelBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBackingSelected_UISprite, "Tab2InnerIconBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBacking_UISprite, "Tab2InnerIconBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIcon_UISprite, "Tab2InnerIcon_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2InnerIconBackingLight_UISprite, "Tab2InnerIconBackingLight_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab2NewBacking_UISprite, "Tab2NewBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3_UISprite, "Tab3_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3labelBacking_UISprite, "Tab3labelBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3Selected_UISprite, "Tab3Selected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3labelBackingSelected_UISprite, "Tab3labelBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBackingSelected_UISprite, "Tab3InnerIconBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBacking_UISprite, "Tab3InnerIconBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIcon_UISprite, "Tab3InnerIcon_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3InnerIconBackingLight_UISprite, "Tab3InnerIconBackingLight_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab3NewBacking_UISprite, "Tab3NewBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4_UISprite, "Tab4_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4labelBacking_UISprite, "Tab4labelBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4Selected_UISprite, "Tab4Selected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4labelBackingSelected_UISprite, "Tab4labelBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBackingSelected_UISprite, "Tab4InnerIconBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBacking_UISprite, "Tab4InnerIconBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIcon_UISprite, "Tab4InnerIcon_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4InnerIconBackingLight_UISprite, "Tab4InnerIconBackingLight_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab4NewBacking_UISprite, "Tab4NewBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5_UISprite, "Tab5_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5labelBacking_UISprite, "Tab5labelBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5Selected_UISprite, "Tab5Selected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5labelBackingSelected_UISprite, "Tab5labelBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBackingSelected_UISprite, "Tab5InnerIconBackingSelected_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBacking_UISprite, "Tab5InnerIconBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIcon_UISprite, "Tab5InnerIcon_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5InnerIconBackingLight_UISprite, "Tab5InnerIconBackingLight_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref Tab5NewBacking_UISprite, "Tab5NewBacking_UISprite", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabButtonsContainer_UIWidget, "TabButtonsContainer_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref TabGrid_UIWidget, "TabGrid_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomRight_UIWidget, "BottomRight_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomLeft_UIWidget, "BottomLeft_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref BottomCenter_UIWidget, "BottomCenter_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopRight_UIWidget, "TopRight_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopLeft_UIWidget, "TopLeft_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref TopCenter_UIWidget, "TopCenter_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref MidRight_UIWidget, "MidRight_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref MidLeft_UIWidget, "MidLeft_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref Center_UIWidget, "Center_UIWidget", allFieldsDictionary);
            InstaFinderUtils.Set(ref ContentGrid_UIWidget, "ContentGrid_UIWidget", allFieldsDictionary);
            // Assigned only after every lookup above, so code reaching the screen through instance
            // finds the references already set.
            instance = this;

            // Each button receives its tab's button, selected sprite, icon, label and live effect,
            // the SelectedStoreTab it stands for, a key string, and SelectTab as the delegate it
            // is handed, so any call through that delegate arrives in SelectTab with the button's
            // tab value.
            storeNavigationButtons = new StoreNavigationButton[] {
                new StoreNavigationButton(
                    Tab1_TinyButton,
                    Tab1Selected_UISprite,
                    Tab1InnerIcon_UISprite,
                    Tab1label_UILabel,
                    Tab1_UILiveEffect,
                    SelectedStoreTab.Featured,
                    "ui_store_tab_featured",
                    SelectTab
                ),
                new StoreNavigationButton(
                    Tab2_TinyButton,
                    Tab2Selected_UISprite,
                    Tab2InnerIcon_UISprite,
                    Tab2label_UILabel,
                    Tab2_UILiveEffect,
                    SelectedStoreTab.Deals,
                    "ui_store_tab_daily",
                    SelectTab
                ),
                new StoreNavigationButton(
                    Tab3_TinyButton,
                    Tab3Selected_UISprite,
                    Tab3InnerIcon_UISprite,
                    Tab3label_UILabel,
                    Tab3_UILiveEffect,
                    SelectedStoreTab.Chests,
                    "ui_store_tab_chests",
                    SelectTab
                ),
                new StoreNavigationButton(
                    Tab4_TinyButton,
                    Tab4Selected_UISprite,
                    Tab4InnerIcon_UISprite,
                    Tab4label_UILabel,
                    Tab4_UILiveEffect,
                    SelectedStoreTab.Currency,
                    "ui_store_tab_currency",
                    SelectTab
                ),
                new StoreNavigationButton(
                    Tab5_TinyButton,
                    Tab5Selected_UISprite,
                    Tab5InnerIcon_UISprite,
                    Tab5label_UILabel,
                    Tab5_UILiveEffect,
                    SelectedStoreTab.FreeRewards,
                    "ui_store_tab_reward_ad",
                    SelectTab
                ),
            };

            // Maps each tab to its "new" badge. RebuildSections turns the Deals and FreeRewards
            // badges on or off, and UpdateNewFlags hides a tab's badge once that tab is selected.
            tabNewFlags = new Dictionary<SelectedStoreTab, Transform>();
            tabNewFlags.Add(SelectedStoreTab.Featured, Tab1NewBacking_Transform);
            tabNewFlags.Add(SelectedStoreTab.Deals, Tab2NewBacking_Transform);
            tabNewFlags.Add(SelectedStoreTab.Chests, Tab3NewBacking_Transform);
            tabNewFlags.Add(SelectedStoreTab.Currency, Tab4NewBacking_Transform);
            tabNewFlags.Add(SelectedStoreTab.FreeRewards, Tab5NewBacking_Transform);

            // From here on OnScreenResize runs on each TinyUI resize event; Init also calls it
            // directly.
            TinyUI.OnScreenResize += OnScreenResize;

            // Five slots, one per tab; each slot is filled below only when its group is spawned in
            // this method.
            groupTransforms = new Transform[5];

            // The cmp fields are NonSerialized and so unset on a normal Awake. Each group is
            // therefore spawned as a child of ContentGrid_Transform, and its topper becomes the
            // transform the grid centers on for that tab.
            if (cmpRewardAd == null) {
                cmpRewardAd = CmpIAPRewardAd.Spawn(ContentGrid_Transform);
                groupTransforms[(int)SelectedStoreTab.FreeRewards] = cmpRewardAd.topper.transform;
            }

            if (cmpCurrencyGroup == null) {
                cmpCurrencyGroup = CmpIAPCurrencyGroup.Spawn(ContentGrid_Transform);
                groupTransforms[(int)SelectedStoreTab.Currency] = cmpCurrencyGroup.topper.transform;
            }

            if (cmpChestGroup == null) {

                cmpChestGroup = CmpIAPChestGroup.Spawn(ContentGrid_Transform);
                groupTransforms[(int)SelectedStoreTab.Chests] = cmpChestGroup.topper.transform;
            }

            if (cmpDailyGroup == null) {

                cmpDailyGroup = CmpIAPDailyGroup.Spawn(ContentGrid_Transform);
                groupTransforms[(int)SelectedStoreTab.Deals] = cmpDailyGroup.topper.transform;
            }

            // Spawned last. RebuildSections may later deactivate this group when it has no offers,
            // and Tick then leaves it out of its nearest-group search.
            if (cmpFeaturedGroup == null) {

                cmpFeaturedGroup = CmpIAPFeaturedGroup.Spawn(ContentGrid_Transform);
                groupTransforms[(int)SelectedStoreTab.Featured] = cmpFeaturedGroup.topper.transform;
            }
        }

        /// <summary>
        /// Refits the background to the new screen size, then immediately pulls the scroll view
        /// back inside its bounds (the true argument), because a size change can leave the content
        /// past an edge.
        /// </summary>
        private void OnScreenResize()
        {
            SetBGSize();
            ContentScroll_UIScrollView.RestrictWithinBounds(true);
        }

        /// <summary>
        /// Opens the currencies overlay. The callback handed to it shows the main navigation
        /// buttons again and centers the main screen on Home.
        /// </summary>
        public void ShowStoreElementBits()
        {
            GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, string.Empty, () => {
                ScreenMain.ShowNavButtons(true);
                ScreenMain.instance.CenterTo(eMainSelectionType.Home);
            });
        }

        /// <summary>
        /// Shows the store overlay unless a scripted tutorial battle or a first chest opening is
        /// under way or this is the initial init. It always rebuilds the sections and applies the
        /// resize logic, and only then marks the screen initialized.
        /// </summary>
        public override void Init(bool initialInit = false)
        {
            base.Init(initialInit);

            // Example: with initialInit true the overlay is skipped even outside tutorials. With
            // initialInit false and neither tutorial flag set, the overlay shows, and the main nav
            // buttons are hidden only if Store is already the main screen's selection.
            if (!TutorialManager.InScriptedBattle && !TutorialManager.InFirstChestOpen && !initialInit) {
                ShowStoreElementBits();
                if (ScreenMain.instance.selected == eMainSelectionType.Store) {
                    ScreenMain.ShowNavButtons(false);
                }
            }
            // Depends on the groups spawned in Awake, so Init must not run before Awake.
            RebuildSections();
            OnScreenResize();
            // Set last, so a check of initialized never sees content that is still being rebuilt
            // or a background that has not yet been fitted.
            initialized = true;
        }

        /// <summary>
        /// Re-initializes every content group, hides the Featured group and its tab when there are
        /// no offers, lays out both grids, then recomputes the Deals and FreeRewards badges from
        /// the stored seen-stamps.
        /// </summary>
        public void RebuildSections()
        {
            cmpCurrencyGroup.Init();
            cmpFeaturedGroup.Init();
            // Example: zero offer components make hasFeatured false, so both the Featured group
            // and the Tab1 button go inactive; with three offers, both stay active.
            var featuredCount = cmpFeaturedGroup.offerComponents.Count;
            var hasFeatured = featuredCount > 0;
            cmpFeaturedGroup.transform.SetActive(hasFeatured);
            Tab1_Transform.SetActive(hasFeatured);
            cmpChestGroup.Init();
            cmpDailyGroup.Init();
            // Runs after all the group Init calls and the Featured visibility change above, so the
            // content grid lays out the groups in their current state.
            ContentGrid_TinyCmpGrid.Init();
            // Repositioned after Tab1's active state may have changed, so the tab buttons are laid
            // out for the tabs now shown.
            TabGrid_UIGrid.Reposition();

            // Initialized after the content grid layout, unlike the other four groups.
            cmpRewardAd.Init();

            // Called after TabGrid_UIGrid.Reposition, so these run once the tab buttons sit in
            // their final layout.
            Tab1_UILiveEffect.CacheNewHome();
            Tab2_UILiveEffect.CacheNewHome();
            Tab3_UILiveEffect.CacheNewHome();
            Tab4_UILiveEffect.CacheNewHome();
            Tab5_UILiveEffect.CacheNewHome();

            // The scroll is reset to its start only when no tab is chosen; a rebuild with a tab
            // already selected leaves the scroll position to the bounds snap in OnScreenResize.
            if (selectedTab == SelectedStoreTab.NONE) {
                ContentScroll_UIScrollView.ResetPosition();
                ContentScroll_UIScrollView.RestrictWithinBounds(true);
            }

            // The Deals badge shows while the stored seen-stamp differs from the current daily
            // expiry. For example, a seen-stamp of 1000 against an expiry of 2000 shows it, and
            // equal values hide it. UpdateNewFlags records the very expiry value compared here.
            var dailyUnseen = PlayerManager.persistentDeviceData.lastSeenDailyItemsUnixStamp != PlayerManager.playerData.dailyStoreData.expiresAtUnixTimestamp;
            tabNewFlags[SelectedStoreTab.Deals].SetActive(dailyUnseen);

            // With no ad data, adUnseen is false and the badge is hidden; otherwise the badge
            // shows while the stored seen-stamp differs from nextDayDatetimeUNIX.
            var adData = PlayerManager.playerData.currentAdData;
            var adUnseen = adData != null && PlayerManager.persistentDeviceData.lastSeenAdEndUnixStamp != adData.nextDayDatetimeUNIX;
            tabNewFlags[SelectedStoreTab.FreeRewards].SetActive(adUnseen);
        }

        /// <summary>
        /// Sizes BG_UISprite through TinyUI.SetMaxDimensions; within this class it is called only
        /// from OnScreenResize.
        /// </summary>
        private void SetBGSize()
        {
            TinyUI.SetMaxDimensions(BG_UISprite);
        }

        /// <summary>
        /// Entry point handed to each navigation button. It does nothing during a transition or
        /// when the tab is already selected; for example, choosing Deals while Deals is selected
        /// records no stamp and does not re-center. Otherwise it defers to ForceSelect.
        /// </summary>
        public void SelectTab(SelectedStoreTab tabType)
        {
            if (inTransition || selectedTab == tabType) {
                return;
            }

            ForceSelect(tabType);
        }

        /// <summary>
        /// Marks a tab as seen. For Deals and FreeRewards it stores the current expiry or next-day
        /// stamp when that data exists, and only then asks the main screen to refresh its
        /// notification flags. The tab's badge is hidden in every case, even when no stamp was
        /// stored.
        /// </summary>
        private void UpdateNewFlags(SelectedStoreTab tabType)
        {
            var doUpdate = false;
            if (tabType == SelectedStoreTab.Deals) {
                var dailyData = PlayerManager.playerData.dailyStoreData;
                if (dailyData != null) {
                    // Records the same expiresAtUnixTimestamp that RebuildSections compares
                    // lastSeenDailyItemsUnixStamp against.
                    PlayerManager.persistentDeviceData.AddNewDailyItemSeenStamp(dailyData.expiresAtUnixTimestamp);
                    doUpdate = true;
                }
            }
            else if (tabType == SelectedStoreTab.FreeRewards) {
                var adData = PlayerManager.playerData.currentAdData;
                if (adData != null) {
                    // Records the same nextDayDatetimeUNIX that RebuildSections compares
                    // lastSeenAdEndUnixStamp against.
                    PlayerManager.persistentDeviceData.AddNewAdSeenStamp(adData.nextDayDatetimeUNIX);
                    doUpdate = true;
                }
            }

            if (doUpdate) {
                ScreenMain.instance.RefreshNotifFlags();
            }

            // Looks the badge up by tab in tabNewFlags, which holds the five tabs added in Awake.
            tabNewFlags[tabType].SetActive(false);
        }

        /// <summary>
        /// Selects a tab without SelectTab's guards. It updates the static selection, clears that
        /// tab's badge, highlights the matching button, and scrolls the grid to center that tab's
        /// group topper with no top padding.
        /// </summary>
        public void ForceSelect(SelectedStoreTab tabType)
        {
            selectedTab = tabType;
            UpdateNewFlags(tabType);
            // Select is called on every button, and only the one whose type equals the new
            // selectedTab receives true, so the previous highlight is cleared in the same pass.
            storeNavigationButtons.RunFuncOnAll(x => x.Select(x.type == selectedTab));
            // Indexes by the tab's integer value, matching how Awake filled groupTransforms.
            Transform centerTransform = groupTransforms.ClampedElement((int)tabType);
            // Scrolling is skipped when the slot holds no transform or when
            // centeringToCurrencyFromNEC is set; the selection and badge changes above have
            // already happened either way.
            if (centerTransform != null && !centeringToCurrencyFromNEC) {
                ContentGrid_TinyCenterOnChild.CenterOn(centerTransform, 0f);
            }
        }

        /// <summary>
        /// Scrolls the grid to any transform with an optional top padding, which defaults to zero;
        /// a null transform does nothing.
        /// </summary>
        public void CenterOnTransform(Transform t, float topPadding = 0.0f)
        {
            if (t != null) {
                ContentGrid_TinyCenterOnChild.CenterOn(t, topPadding);
            }
        }

        /// <summary>
        /// Runs when the store becomes the centered screen: shows the currencies overlay, hides the
        /// main nav buttons, then decides which tab to select.
        /// </summary>
        public override void OnCentered()
        {
            base.OnCentered();
            ShowStoreElementBits();
            ScreenMain.ShowNavButtons(false);
            // A visible daily-deal notification on the main screen takes priority and forces Deals
            // even if another tab was already selected. With no notification and a tab already
            // chosen, the earlier selection and scroll are kept.
            if (ScreenMain.instance.DailyDealNotif_Transform.gameObject.activeInHierarchy) {
                ForceSelect(SelectedStoreTab.Deals);
            }
            else if (selectedTab == SelectedStoreTab.NONE) {
                // Reached only when no notification is showing and no tab has been chosen yet.
                forceSelectButton = true;
                // Example: an offer list of three entries selects Featured, and an empty list
                // selects Deals. This reads PlayerManager.offerData, not the
                // cmpFeaturedGroup.offerComponents count that RebuildSections uses to show or hide
                // Tab1.
                var offerList = PlayerManager.offerData.GetList();
                if (offerList.Count > 0) {
                    ForceSelect(SelectedStoreTab.Featured);
                }
                else {
                    ForceSelect(SelectedStoreTab.Deals);
                }
            }
        }

        /// <summary>
        /// Advances the featured, daily and reward-ad groups on every tick. Once a tab is selected,
        /// it also keeps the tab highlight in step with manual scrolling by choosing the active
        /// group nearest the top of the viewport.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            cmpFeaturedGroup.Tick(dt);
            cmpDailyGroup.Tick(dt);
            cmpRewardAd.Tick(dt);
            // Before any tab is selected, only the group ticks above run, and both the highlight
            // tracking and the bounds snap below are skipped.
            if (selectedTab == SelectedStoreTab.NONE) {
                return;
            }

            SelectedStoreTab closestTabType = SelectedStoreTab.NONE;
            float closestDistance = float.MaxValue;
            // NGUI orders a panel's world corners as bottom-left, top-left, top-right,
            // bottom-right, so averaging corners 1 and 2 gives the midpoint of the viewport's top
            // edge. For example, (-100,300,0) and (100,300,0) give (0,300,0).
            var currentViewportCorners = ContentScroll_UIScrollView.panel.worldCorners;
            var currentViewport = (currentViewportCorners[1] + currentViewportCorners[2])* 0.5f;
            // Only groups active in the hierarchy compete, and the strict less-than means a tie
            // keeps the lower index. Example: toppers at distances 40, 15 and 90 for indices 0, 1
            // and 2 select index 1.
            for (int i = 0; i < groupTransforms.Length; i++) {
                var group = groupTransforms[i];
                if (group.gameObject.activeInHierarchy) {
                    var distance = Vector3.Distance(currentViewport, group.position);
                    if (distance < closestDistance) {
                        closestDistance = distance;
                        // Casting the array index back to the enum relies on the
                        // index-equals-tab-value layout Awake used to fill groupTransforms.
                        closestTabType = (SelectedStoreTab)i;
                    }
                }
            }

            // Buttons and badges update only when the nearest group changes. Scrolling into a
            // tab's group therefore marks it seen just as choosing it does, but without
            // re-centering the grid.
            if (closestTabType != selectedTab) {
                selectedTab = closestTabType;
                storeNavigationButtons.RunFuncOnAll(x => {
                    x.Select(x.type == selectedTab);
                });
                UpdateNewFlags(closestTabType);
            }

            // Once the clip offset passes 500 on y and the view is not being dragged, it is
            // snapped back inside its bounds at once; the check on isDragging leaves a drag in
            // progress uninterrupted.
            if (ContentScroll_UIPanel.clipOffset.y > 500 && !ContentScroll_UIScrollView.isDragging) {
                ContentScroll_UIScrollView.RestrictWithinBounds(true);
            }
        }
    }
}
