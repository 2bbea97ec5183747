/*
 * Shows one hero skin for sale as a store card. Spawn creates the card from its prefab, binds the
 * child components once and hooks the background button to OnClick. SetContent stores the skin
 * definition id and slot, raises the foreground panel above the store panel, then calls Refresh.
 * Refresh fills in the labels, price, currency icon, Spine hero animation and owned look from the
 * cached SkinDef and the player's current skins. OnClick checks ownership again: an owned skin
 * shows floating text, and an unowned one queues a PopupSkinInfo holding the id, the slot and this
 * card.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;

namespace PRIDALIN.ArenaStars {
	public class CmpIAPSkin : TinyCmp {
		private const string CMP_NAME = "CmpIAPSkin";
		/// <summary>
		/// One prefab reference shared by every instance of the class, passed by reference to
		/// ObjFromPrefab on each Spawn.
		/// </summary>
		private static GameObject prefab = null;
		/// <summary>
		/// Instafind sets this to true, so a later Spawn that returns this same object skips the
		/// lookups and the button hookup.
		/// </summary>
		[NonSerialized] public bool instafound = false;
		[NonSerialized] public BoxCollider2D BG_BoxCollider2D = null;
		[NonSerialized] public MeshFilter HeroAnimation_MeshFilter = null;
		[NonSerialized] public MeshRenderer HeroAnimation_MeshRenderer = null;
		[NonSerialized] public Spine.Unity.SkeletonAnimation HeroAnimation_SkeletonAnimation = null;
		[NonSerialized] public TinyButton BG_TinyButton = null;
		[NonSerialized] public TinyLabel HeroLabel_TinyLabel = null;
		[NonSerialized] public TinyLabel SkinLabel_TinyLabel = null;
		[NonSerialized] public TinyLabel Cost_TinyLabel = null;
		[NonSerialized] public TinyLabel InfoLabel_TinyLabel = null;
		[NonSerialized] public Transform CmpIAPSkin_Transform = null;
		[NonSerialized] public Transform SizeContainer_Transform = null;
		[NonSerialized] public Transform BG_Transform = null;
		[NonSerialized] public Transform BGImage_Transform = null;
		[NonSerialized] public Transform HeroContainer_Transform = null;
		[NonSerialized] public Transform HeroAnimation_Transform = null;
		[NonSerialized] public Transform FGContainer_Transform = null;
		[NonSerialized] public Transform NameBg_Transform = null;
		[NonSerialized] public Transform HeroLabel_Transform = null;
		[NonSerialized] public Transform SkinLabel_Transform = null;
		[NonSerialized] public Transform CurrencyContainer_Transform = null;
		[NonSerialized] public Transform BGPrice_Transform = null;
		[NonSerialized] public Transform CurrencyIcon_Transform = null;
		[NonSerialized] public Transform Cost_Transform = null;
		[NonSerialized] public Transform OwnedContainer_Transform = null;
		[NonSerialized] public Transform OwnedCheckmark_Transform = null;
		[NonSerialized] public Transform InfoButtonBlack_Transform = null;
		[NonSerialized] public Transform InfoButtonMid_Transform = null;
		[NonSerialized] public Transform InfoButtonLight_Transform = null;
		[NonSerialized] public Transform InfoLabel_Transform = null;
		[NonSerialized] public UIDragScrollView BG_UIDragScrollView = null;
		[NonSerialized] public UILabel HeroLabel_UILabel = null;
		[NonSerialized] public UILabel SkinLabel_UILabel = null;
		[NonSerialized] public UILabel Cost_UILabel = null;
		[NonSerialized] public UILabel InfoLabel_UILabel = null;
		[NonSerialized] public UIPanel FGContainer_UIPanel = null;
		[NonSerialized] public UISprite BG_UISprite = null;
		[NonSerialized] public UISprite BGImage_UISprite = null;
		[NonSerialized] public UISprite NameBg_UISprite = null;
		[NonSerialized] public UISprite BGPrice_UISprite = null;
		[NonSerialized] public UISprite CurrencyIcon_UISprite = null;
		[NonSerialized] public UISprite OwnedCheckmark_UISprite = null;
		[NonSerialized] public UISprite InfoButtonBlack_UISprite = null;
		[NonSerialized] public UISprite InfoButtonMid_UISprite = null;
		[NonSerialized] public UISprite InfoButtonLight_UISprite = null;
		[NonSerialized] public UIWidget CmpIAPSkin_UIWidget = null;
		/// <summary>
		/// _skinDefId and _slotIndex are set only by SetContent and are read later by Refresh and
		/// OnClick.
		/// </summary>
		private int _skinDefId;
		private int _slotIndex;
		/// <summary>
		/// Cached by SetContent, so Refresh needs SetContent to have run first, or _skinDef is
		/// still null when Refresh reads it.
		/// </summary>
		private SkinDef _skinDef;
		/// <summary>
		/// Replaced by a new instance on every Refresh, so this holds only the animation built
		/// last.
		/// </summary>
		private TinySpineAnimationInst _animation;

		/// <summary>
		/// Builds a name-to-component map over this object and assigns each field from the entry
		/// whose key matches the field's own name.
		/// </summary>
		private void Instafind() {
		Dictionary<string, Component> map;
		InstaFinderUtils.Dic(gameObject, out map);
		instafound = true;
		InstaFinderUtils.Set<BoxCollider2D>(ref BG_BoxCollider2D, "BG_BoxCollider2D", map);
		InstaFinderUtils.Set<MeshFilter>(ref HeroAnimation_MeshFilter, "HeroAnimation_MeshFilter", map);
		InstaFinderUtils.Set<MeshRenderer>(ref HeroAnimation_MeshRenderer, "HeroAnimation_MeshRenderer", map);
		InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref HeroAnimation_SkeletonAnimation, "HeroAnimation_SkeletonAnimation", map);
		InstaFinderUtils.Set<TinyButton>(ref BG_TinyButton, "BG_TinyButton", map);
		InstaFinderUtils.Set<TinyLabel>(ref HeroLabel_TinyLabel, "HeroLabel_TinyLabel", map);
		InstaFinderUtils.Set<TinyLabel>(ref SkinLabel_TinyLabel, "SkinLabel_TinyLabel", map);
		InstaFinderUtils.Set<TinyLabel>(ref Cost_TinyLabel, "Cost_TinyLabel", map);
		InstaFinderUtils.Set<TinyLabel>(ref InfoLabel_TinyLabel, "InfoLabel_TinyLabel", map);
		InstaFinderUtils.Set<Transform>(ref CmpIAPSkin_Transform, "CmpIAPSkin_Transform", map);
		InstaFinderUtils.Set<Transform>(ref SizeContainer_Transform, "SizeContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref BG_Transform, "BG_Transform", map);
		InstaFinderUtils.Set<Transform>(ref BGImage_Transform, "BGImage_Transform", map);
		InstaFinderUtils.Set<Transform>(ref HeroContainer_Transform, "HeroContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref HeroAnimation_Transform, "HeroAnimation_Transform", map);
		InstaFinderUtils.Set<Transform>(ref FGContainer_Transform, "FGContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref NameBg_Transform, "NameBg_Transform", map);
		InstaFinderUtils.Set<Transform>(ref HeroLabel_Transform, "HeroLabel_Transform", map);
		InstaFinderUtils.Set<Transform>(ref SkinLabel_Transform, "SkinLabel_Transform", map);
		InstaFinderUtils.Set<Transform>(ref CurrencyContainer_Transform, "CurrencyContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref BGPrice_Transform, "BGPrice_Transform", map);
		InstaFinderUtils.Set<Transform>(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", map);
		InstaFinderUtils.Set<Transform>(ref Cost_Transform, "Cost_Transform", map);
		InstaFinderUtils.Set<Transform>(ref OwnedContainer_Transform, "OwnedContainer_Transform", map);
		InstaFinderUtils.Set<Transform>(ref OwnedCheckmark_Transform, "OwnedCheckmark_Transform", map);
		InstaFinderUtils.Set<Transform>(ref InfoButtonBlack_Transform, "InfoButtonBlack_Transform", map);
		InstaFinderUtils.Set<Transform>(ref InfoButtonMid_Transform, "InfoButtonMid_Transform", map);
		InstaFinderUtils.Set<Transform>(ref InfoButtonLight_Transform, "InfoButtonLight_Transform", map);
		InstaFinderUtils.Set<Transform>(ref InfoLabel_Transform, "InfoLabel_Transform", map);
		InstaFinderUtils.Set<UIDragScrollView>(ref BG_UIDragScrollView, "BG_UIDragScrollView", map);
		InstaFinderUtils.Set<UILabel>(ref HeroLabel_UILabel, "HeroLabel_UILabel", map);
		InstaFinderUtils.Set<UILabel>(ref SkinLabel_UILabel, "SkinLabel_UILabel", map);
		InstaFinderUtils.Set<UILabel>(ref Cost_UILabel, "Cost_UILabel", map);
		InstaFinderUtils.Set<UILabel>(ref InfoLabel_UILabel, "InfoLabel_UILabel", map);
		InstaFinderUtils.Set<UIPanel>(ref FGContainer_UIPanel, "FGContainer_UIPanel", map);
		InstaFinderUtils.Set<UISprite>(ref BG_UISprite, "BG_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref BGImage_UISprite, "BGImage_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref NameBg_UISprite, "NameBg_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref BGPrice_UISprite, "BGPrice_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref OwnedCheckmark_UISprite, "OwnedCheckmark_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref InfoButtonBlack_UISprite, "InfoButtonBlack_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref InfoButtonMid_UISprite, "InfoButtonMid_UISprite", map);
		InstaFinderUtils.Set<UISprite>(ref InfoButtonLight_UISprite, "InfoButtonLight_UISprite", map);
		InstaFinderUtils.Set<UIWidget>(ref CmpIAPSkin_UIWidget, "CmpIAPSkin_UIWidget", map);

		// This must follow the Set call for CmpIAPSkin_Transform, because it uses that field to
		// record the depth of every child widget in _initialDepths, keyed by the widget.
		var widgets = CmpIAPSkin_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		/// <summary>
		/// Spawns from the shared prefab under parent, then binds the child components and wires
		/// the click handler only if this object has not been set up before.
		/// </summary>
		public static CmpIAPSkin Spawn(Transform parent) {
			var cmp = ObjFromPrefab<CmpIAPSkin>(ref prefab, CMP_NAME, parent) as CmpIAPSkin;
			if (!cmp.instafound) {
				cmp.Instafind();
				cmp.Initialize();
			}
			return cmp;
		}
		private void Initialize() {
		BG_TinyButton.clickCallback = OnClick;
		}

		/// <summary>
		/// Runs the base teardown first, then hands the object to the pool under CMP_NAME, the same
		/// name Spawn uses.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// slotIndex is only stored here, and OnClick later passes it on to the popup.
		/// </summary>
		public void SetContent(PlayerSkinsForSale skin, int slotIndex) {
			_skinDefId = skin.skinDefId;
			_slotIndex = slotIndex;
			_skinDef = TinyDefinition.LookupDefinition<SkinDef>(_skinDefId);

			// Keeps the foreground panel 5 above the store panel's sorting order. For example, a
			// store order of 10 gives 15. The store screen instance is read at call time, so it
			// must exist then.
			FGContainer_UIPanel.sortingOrder = InnerScreenStore.instance.Store_UIPanel.sortingOrder + 5;

			Refresh();
		}
		/// <summary>
		/// Rebuilds everything from _skinDef and the current ownership state, so calling it again
		/// picks up a skin bought since the last call.
		/// </summary>
		public void Refresh() {
			CardDef heroCard = TinyDefinition.LookupDefinition<CardDef>(_skinDef.heroCardId);
			// The localizers run later. The hero label keeps the card captured here, while the
			// skin label reads the _skinDef field each time it runs.
			HeroLabel_UILabel.localizer = () => { return heroCard.Name; };
			SkinLabel_UILabel.localizer = () => { return _skinDef.Name; };
			SkinLabel_UILabel.color = ArenaStars.GameDefinition.GetRarityColor(_skinDef.rarity);

			Cost_UILabel.text = _skinDef.cost.ToCommaString();
			CurrencyIcon_UISprite.spriteName = _skinDef.costType.IconName();

			// The hero card's typeDefId selects the PrincessDef, which supplies the animation
			// definition for the Spine instance.
			PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(heroCard.typeDefId);
			_animation = new TinySpineAnimationInst(null, princessDef.animationDef, princessDef, HeroAnimation_SkeletonAnimation);
			// The hero faces left and plays the skin named by the SkinDef, starting with the
			// MaskIdle animation.
			_animation.Initialize(eUnitFacingDirection.Left, _skinDef.SkinName);
			_animation.PlayAnimation(eSpineAnimationType.MaskIdle);

			// material spriteName:
			BGImage_UISprite.spriteName = "skin_backing_" + heroCard.id;

			// The skin counts as owned when GetInst returns any instance for this skin id.
			var hasSkin = PlayerManager.skins.GetInst(_skinDefId) != null;
			// Owned skins show the owned container and a dimmed backing, and they hide the price.
			OwnedContainer_Transform.SetActive(hasSkin);
			BGImage_UISprite.color = hasSkin ? Colors.DISABLED_COLOR : Color.white;
			CurrencyContainer_Transform.SetActive(!hasSkin);

			// An owned skin darkens the skeleton to 20% grey at full alpha. An unowned skin stays
			// white.
			HeroAnimation_SkeletonAnimation.skeleton.SetColor(hasSkin ? new Color(.2f, .2f, .2f, 1f) : Color.white);
			InfoButtonBlack_Transform.SetActive(!hasSkin);
		}

		/// <summary>
		/// Ownership is checked again at click time instead of using the state from the last
		/// Refresh.
		/// </summary>
		private void OnClick() {
		var hasSkin = PlayerManager.skins.GetInst(_skinDefId) != null;
		if (hasSkin) {
			// The text appears at the card's world position, and the method returns before any
			// popup is queued.
			ScreenOverlay.instance.ShowScrollingText(TinyLoc.GetText("ui_common_already_owned"), CmpIAPSkin_Transform.position);
			return;
		}

		// The popup gets the skin id, the slot and a reference to this card.
		var popupSkinInfoContent = new PopupSkinInfoContent();
		popupSkinInfoContent.skinDefId = _skinDefId;
		popupSkinInfoContent.slotIndex = _slotIndex;
		popupSkinInfoContent.skinCmp = this;
		TinyUI.Queue<PopupSkinInfo>(true, popupSkinInfoContent);
		}
	}
}
