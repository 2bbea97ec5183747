/*
 * Holds cached references to the portrait's child components, plus the static Spawn that creates
 * the object. Spawn gets an instance from the shared prefab and runs Instafind only if that
 * instance hasn't been filled yet, so a reused object keeps its references. Instafind reads a
 * name-to-component map from the object and copies each entry into the field of the same name. It
 * then records the starting depth of every widget under the root. The other part of this class
 * uses these fields for every visibility, callback and sprite change.
 */
namespace PRIDALIN.ArenaStars
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    
    
    public partial class CmpUnitRosterPortrait : TinyCmp
    {
       /// <summary>
       /// Used as the prefab name in Spawn and as the key passed to TinyObjectPooling.Despawn in
       /// Destroy.
       /// </summary>
       const string CMP_NAME = "CmpUnitRosterPortrait";
       /// <summary>
       /// Shared by all instances and passed by ref to ObjFromPrefab, so a value assigned there is
       /// seen by every later Spawn.
       /// </summary>
       static GameObject prefab;
    
    		
    		/// <summary>
    		/// Set at the start of Instafind; Spawn checks it to skip the lookup on an instance
    		/// that already has its references.
    		/// </summary>
    		[NonSerialized]
    		public bool instafound;
    
    		/// <summary>
    		/// Every field below is NonSerialized, so Unity stores none of them with the prefab or
    		/// scene and each stays null until Instafind fills it. SetContent turns this icon
    		/// collider on and off together with its button.
    		/// </summary>
    		[NonSerialized]
    		public BoxCollider2D TeamFighterSprite_BoxCollider2D;
    		
    		[NonSerialized]
    		public BoxCollider2D upgradeButton_BoxCollider2D;
    		
    		[NonSerialized]
    		public BoxCollider2D InfoButton_BoxCollider2D;
    		
    		[NonSerialized]
    		public BoxCollider2D UseButton_BoxCollider2D;
    		
    		[NonSerialized]
    		public BoxCollider2D CancelButton_BoxCollider2D;
    		
    		/// <summary>
    		/// The icon button gets Clicked in SetContent. The info, use and cancel buttons get
    		/// their handlers in SetContent and UseClick, and the upgrade button gets one in
    		/// SetUpgradeButton.
    		/// </summary>
    		[NonSerialized]
    		public TinyButton TeamFighterSprite_TinyButton;
    		
    		[NonSerialized]
    		public TinyButton upgradeButton_TinyButton;
    		
    		[NonSerialized]
    		public TinyButton InfoButton_TinyButton;
    		
    		[NonSerialized]
    		public TinyButton UseButton_TinyButton;
    		
    		[NonSerialized]
    		public TinyButton CancelButton_TinyButton;
    		
    		[NonSerialized]
    		public TinyCenterOnClick TeamFighterSprite_TinyCenterOnClick;
    		
    		[NonSerialized]
    		public TinyCenterOnClick upgradeButton_TinyCenterOnClick;
    		
    		[NonSerialized]
    		public TinyLabel upgradeLabel_TinyLabel;
    		
    		[NonSerialized]
    		public TinyLabel InUseLabel_TinyLabel;
    		
    		[NonSerialized]
    		public TinyLabel InfoButtonlabel_TinyLabel;
    		
    		[NonSerialized]
    		public TinyLabel UseButtonlabel_TinyLabel;
    		
    		[NonSerialized]
    		public TinyLabel CancelButtonlabel_TinyLabel;
    		
    		[NonSerialized]
    		public TinyLabel NewLabel_TinyLabel;
    		
    		/// <summary>
    		/// Root transform; Clicked passes its position and the transform itself to
    		/// ShowScrollingText, and Instafind scans the widgets under it.
    		/// </summary>
    		[NonSerialized]
    		public Transform CmpUnitRosterPortrait_Transform;
    		
    		[NonSerialized]
    		public Transform TeamFighterBorderBacking_Transform;
    		
    		[NonSerialized]
    		public Transform TeamFighterBorder_Transform;
    		
    		[NonSerialized]
    		public Transform TeamFighterSprite_Transform;
    		
    		[NonSerialized]
    		public Transform SelectedSprite_Transform;
    		
    		/// <summary>
    		/// UnitProgressDock and ManaCostDock below are the parents of the progress bar and mana
    		/// display spawned in SetContent.
    		/// </summary>
    		[NonSerialized]
    		public Transform UnitProgressDock_Transform;
    		
    		/// <summary>
    		/// While this container is visible, SetSelected hides the Info button.
    		/// </summary>
    		[NonSerialized]
    		public Transform upgradeContainer_Transform;
    		
    		[NonSerialized]
    		public Transform Arrow_Transform;
    		
    		[NonSerialized]
    		public Transform ArrowInner_Transform;
    		
    		[NonSerialized]
    		public Transform upgradeButton_Transform;
    		
    		[NonSerialized]
    		public Transform upgradeLabel_Transform;
    		
    		[NonSerialized]
    		public Transform UpgradeBlack_Transform;
    		
    		[NonSerialized]
    		public Transform upgradeBacking_Transform;
    		
    		[NonSerialized]
    		public Transform ManaCostDock_Transform;
    		
    		/// <summary>
    		/// Shown exactly while the portrait is selected; SetContent hides it.
    		/// </summary>
    		[NonSerialized]
    		public Transform selectedOutline_Transform;
    		
    		/// <summary>
    		/// Shown when the validator rejects the card; Clicked and SetSelected read its
    		/// visibility back as state.
    		/// </summary>
    		[NonSerialized]
    		public Transform InUseLabel_Transform;
    		
    		[NonSerialized]
    		public Transform InfoButton_Transform;
    		
    		[NonSerialized]
    		public Transform InfoButtonInner_Transform;
    		
    		[NonSerialized]
    		public Transform InfoBlack_Transform;
    		
    		[NonSerialized]
    		public Transform InfoButtonlabel_Transform;
    		
    		[NonSerialized]
    		public Transform UseButton_Transform;
    		
    		[NonSerialized]
    		public Transform UseButtonInner_Transform;
    		
    		[NonSerialized]
    		public Transform UseBlack_Transform;
    		
    		[NonSerialized]
    		public Transform UseButtonlabel_Transform;
    		
    		/// <summary>
    		/// Clicked checks this object's activeSelf, while SetSelected's callers and
    		/// ClickedUpgradeButton go by activeInHierarchy.
    		/// </summary>
    		[NonSerialized]
    		public Transform CancelButton_Transform;
    		
    		[NonSerialized]
    		public Transform CancelButtonInner_Transform;
    		
    		[NonSerialized]
    		public Transform CancelBlack_Transform;
    		
    		[NonSerialized]
    		public Transform CancelButtonlabel_Transform;
    		
    		/// <summary>
    		/// The new-card badge, shown from persisted device data and hidden by ClearNewFlag.
    		/// </summary>
    		[NonSerialized]
    		public Transform NewContainer_Transform;
    		
    		[NonSerialized]
    		public Transform NewLabel_Transform;
    		
    		[NonSerialized]
    		public UIDragScrollView TeamFighterSprite_UIDragScrollView;
    		
    		/// <summary>
    		/// upgradeLabel_UILabel and InfoButtonlabel_UILabel get localizer delegates that fetch
    		/// their text through TinyLoc when called.
    		/// </summary>
    		[NonSerialized]
    		public UILabel upgradeLabel_UILabel;
    		
    		[NonSerialized]
    		public UILabel InUseLabel_UILabel;
    		
    		[NonSerialized]
    		public UILabel InfoButtonlabel_UILabel;
    		
    		[NonSerialized]
    		public UILabel UseButtonlabel_UILabel;
    		
    		[NonSerialized]
    		public UILabel CancelButtonlabel_UILabel;
    		
    		[NonSerialized]
    		public UILabel NewLabel_UILabel;
    		
    		[NonSerialized]
    		public UILiveEffect Arrow_UILiveEffect;
    		
    		[NonSerialized]
    		public UILiveEffect ArrowInner_UILiveEffect;
    		
    		[NonSerialized]
    		public UILiveEffect upgradeButton_UILiveEffect;
    		
    		[NonSerialized]
    		public UISprite TeamFighterBorderBacking_UISprite;
    		
    		[NonSerialized]
    		public UISprite TeamFighterBorder_UISprite;
    		
    		/// <summary>
    		/// The card icon; its spriteName comes from CardDef.IconName and its color from
    		/// currentOwnedColor.
    		/// </summary>
    		[NonSerialized]
    		public UISprite TeamFighterSprite_UISprite;
    		
    		[NonSerialized]
    		public UISprite SelectedSprite_UISprite;
    		
    		[NonSerialized]
    		public UISprite Arrow_UISprite;
    		
    		[NonSerialized]
    		public UISprite ArrowInner_UISprite;
    		
    		[NonSerialized]
    		public UISprite upgradeButton_UISprite;
    		
    		[NonSerialized]
    		public UISprite UpgradeBlack_UISprite;
    		
    		[NonSerialized]
    		public UISprite upgradeBacking_UISprite;
    		
    		[NonSerialized]
    		public UISprite selectedOutline_UISprite;
    		
    		[NonSerialized]
    		public UISprite InfoButton_UISprite;
    		
    		[NonSerialized]
    		public UISprite InfoButtonInner_UISprite;
    		
    		[NonSerialized]
    		public UISprite InfoBlack_UISprite;
    		
    		[NonSerialized]
    		public UISprite UseButton_UISprite;
    		
    		/// <summary>
    		/// Tinted Colors.activeBlue when the card is valid, else Colors.notActiveBlue.
    		/// </summary>
    		[NonSerialized]
    		public UISprite UseButtonInner_UISprite;
    		
    		[NonSerialized]
    		public UISprite UseBlack_UISprite;
    		
    		[NonSerialized]
    		public UISprite CancelButton_UISprite;
    		
    		[NonSerialized]
    		public UISprite CancelButtonInner_UISprite;
    		
    		[NonSerialized]
    		public UISprite CancelBlack_UISprite;
    		
    		[NonSerialized]
    		public UISprite NewContainer_UISprite;
    		
    		[NonSerialized]
    		public UIWidget CmpUnitRosterPortrait_UIWidget;
    		
    		/// <summary>
    		/// Each map key is the child object's name, an underscore and the component type,
    		/// matching the field it fills; instafound is set before any lookup.
    		/// </summary>
    		void Instafind()
    		{
    			Dictionary<string, Component> mappings;
    			// Builds the map once; every Set below reads from it.
    			InstaFinderUtils.Dic(gameObject, out mappings);
    			this.instafound = true;
    			
    			// Set takes the field by ref so it can assign the component found under the given
    			// key.
    			InstaFinderUtils.Set<BoxCollider2D>(ref TeamFighterSprite_BoxCollider2D, "TeamFighterSprite_BoxCollider2D", mappings);
    			
    									InstaFinderUtils.Set<BoxCollider2D>(ref upgradeButton_BoxCollider2D, "upgradeButton_BoxCollider2D", mappings);
    			
    									InstaFinderUtils.Set<BoxCollider2D>(ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", mappings);
    			
    									InstaFinderUtils.Set<BoxCollider2D>(ref UseButton_BoxCollider2D, "UseButton_BoxCollider2D", mappings);
    			
    									InstaFinderUtils.Set<BoxCollider2D>(ref CancelButton_BoxCollider2D, "CancelButton_BoxCollider2D", mappings);
    			
    									InstaFinderUtils.Set<TinyButton>(ref TeamFighterSprite_TinyButton, "TeamFighterSprite_TinyButton", mappings);
    			
    									InstaFinderUtils.Set<TinyButton>(ref upgradeButton_TinyButton, "upgradeButton_TinyButton", mappings);
    			
    									InstaFinderUtils.Set<TinyButton>(ref InfoButton_TinyButton, "InfoButton_TinyButton", mappings);
    			
    									InstaFinderUtils.Set<TinyButton>(ref UseButton_TinyButton, "UseButton_TinyButton", mappings);
    			
    									InstaFinderUtils.Set<TinyButton>(ref CancelButton_TinyButton, "CancelButton_TinyButton", mappings);
    			
    									InstaFinderUtils.Set<TinyCenterOnClick>(ref TeamFighterSprite_TinyCenterOnClick, "TeamFighterSprite_TinyCenterOnClick", mappings);
    			
    									InstaFinderUtils.Set<TinyCenterOnClick>(ref upgradeButton_TinyCenterOnClick, "upgradeButton_TinyCenterOnClick", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref upgradeLabel_TinyLabel, "upgradeLabel_TinyLabel", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref InUseLabel_TinyLabel, "InUseLabel_TinyLabel", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref InfoButtonlabel_TinyLabel, "InfoButtonlabel_TinyLabel", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref UseButtonlabel_TinyLabel, "UseButtonlabel_TinyLabel", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref CancelButtonlabel_TinyLabel, "CancelButtonlabel_TinyLabel", mappings);
    			
    									InstaFinderUtils.Set<TinyLabel>(ref NewLabel_TinyLabel, "NewLabel_TinyLabel", mappings);
    			
    									// The root transform is looked up like any child, under
    									// its own object name.
    									InstaFinderUtils.Set<Transform>(ref CmpUnitRosterPortrait_Transform, "CmpUnitRosterPortrait_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref TeamFighterBorderBacking_Transform, "TeamFighterBorderBacking_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref TeamFighterBorder_Transform, "TeamFighterBorder_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref TeamFighterSprite_Transform, "TeamFighterSprite_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref SelectedSprite_Transform, "SelectedSprite_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UnitProgressDock_Transform, "UnitProgressDock_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref upgradeContainer_Transform, "upgradeContainer_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref Arrow_Transform, "Arrow_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref ArrowInner_Transform, "ArrowInner_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref upgradeButton_Transform, "upgradeButton_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref upgradeLabel_Transform, "upgradeLabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UpgradeBlack_Transform, "UpgradeBlack_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref upgradeBacking_Transform, "upgradeBacking_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref ManaCostDock_Transform, "ManaCostDock_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref selectedOutline_Transform, "selectedOutline_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref InUseLabel_Transform, "InUseLabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref InfoButton_Transform, "InfoButton_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref InfoButtonInner_Transform, "InfoButtonInner_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref InfoBlack_Transform, "InfoBlack_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref InfoButtonlabel_Transform, "InfoButtonlabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UseButton_Transform, "UseButton_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UseButtonInner_Transform, "UseButtonInner_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UseBlack_Transform, "UseBlack_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref UseButtonlabel_Transform, "UseButtonlabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref CancelButton_Transform, "CancelButton_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref CancelButtonInner_Transform, "CancelButtonInner_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref CancelBlack_Transform, "CancelBlack_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref CancelButtonlabel_Transform, "CancelButtonlabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref NewContainer_Transform, "NewContainer_Transform", mappings);
    			
    									InstaFinderUtils.Set<Transform>(ref NewLabel_Transform, "NewLabel_Transform", mappings);
    			
    									InstaFinderUtils.Set<UIDragScrollView>(ref TeamFighterSprite_UIDragScrollView, "TeamFighterSprite_UIDragScrollView", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref upgradeLabel_UILabel, "upgradeLabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref InUseLabel_UILabel, "InUseLabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref InfoButtonlabel_UILabel, "InfoButtonlabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref UseButtonlabel_UILabel, "UseButtonlabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref CancelButtonlabel_UILabel, "CancelButtonlabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILabel>(ref NewLabel_UILabel, "NewLabel_UILabel", mappings);
    			
    									InstaFinderUtils.Set<UILiveEffect>(ref Arrow_UILiveEffect, "Arrow_UILiveEffect", mappings);
    			
    									InstaFinderUtils.Set<UILiveEffect>(ref ArrowInner_UILiveEffect, "ArrowInner_UILiveEffect", mappings);
    			
    									InstaFinderUtils.Set<UILiveEffect>(ref upgradeButton_UILiveEffect, "upgradeButton_UILiveEffect", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref TeamFighterBorderBacking_UISprite, "TeamFighterBorderBacking_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref TeamFighterBorder_UISprite, "TeamFighterBorder_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref TeamFighterSprite_UISprite, "TeamFighterSprite_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref SelectedSprite_UISprite, "SelectedSprite_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref Arrow_UISprite, "Arrow_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref ArrowInner_UISprite, "ArrowInner_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref upgradeButton_UISprite, "upgradeButton_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref UpgradeBlack_UISprite, "UpgradeBlack_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref upgradeBacking_UISprite, "upgradeBacking_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref selectedOutline_UISprite, "selectedOutline_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref InfoButton_UISprite, "InfoButton_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref InfoButtonInner_UISprite, "InfoButtonInner_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref InfoBlack_UISprite, "InfoBlack_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref UseButton_UISprite, "UseButton_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref UseButtonInner_UISprite, "UseButtonInner_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref UseBlack_UISprite, "UseBlack_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref CancelButton_UISprite, "CancelButton_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref CancelButtonInner_UISprite, "CancelButtonInner_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref CancelBlack_UISprite, "CancelBlack_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UISprite>(ref NewContainer_UISprite, "NewContainer_UISprite", mappings);
    			
    									InstaFinderUtils.Set<UIWidget>(ref CmpUnitRosterPortrait_UIWidget, "CmpUnitRosterPortrait_UIWidget", mappings);
    			
    			// Must follow the assignment of CmpUnitRosterPortrait_Transform above, since the
    			// scan starts from it; each widget found under the root is added to _initialDepths
    			// with its current depth.
    			var found_widgets = this.CmpUnitRosterPortrait_Transform.GetComponentsInChildren<UIWidget>();
    			found_widgets.Foreach(w => this._initialDepths.Add(w, w.depth));
    		}
    
       /// <summary>
    		/// Spawns a CmpUnitRosterPortrait in the scene.
    		/// </summary>
       public static CmpUnitRosterPortrait Spawn(Transform parent)
       {
          // The prefab field goes in by ref, and the result is cast with as.
          var root = TinyCmp.ObjFromPrefab<CmpUnitRosterPortrait>(ref prefab, CMP_NAME, parent) as CmpUnitRosterPortrait;
          // Skipped when instafound is already true, so an instance that already has its
          // references isn't looked up again.
          if (!root.instafound)
             root.Instafind();
          return root;
       }
    }
}
