/*
 * Caches references to the princess edit screen's UI components and fills them when the component
 * wakes. Awake asks InstaFinderUtils.Dic for one dictionary of components, keyed by string and
 * built from this GameObject. It then copies each entry into its matching field through
 * InstaFinderUtils.Set, using a key that repeats the field's own name. Once the references are in
 * place, it groups two pairs of panel transforms into the stats and customizables arrays and
 * publishes this component as the static instance. The screen logic in ScreenPrincessEdit.cs reads
 * these fields for layout, buttons, labels and fades, so it relies on Awake having already run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	#region Tiny_Screen
	public partial class ScreenPrincessEdit
	{
		/// <summary>
		/// Every reference field below is marked NonSerialized, so Unity neither saves it with the
		/// scene or prefab nor shows it in the Inspector. Each one starts null on a new instance
		/// and gets its value only from Awake. The text before the underscore ties together the
		/// BoxCollider2D, TinyButton, Transform and widget fields of one UI element. This collider
		/// is passed, together with scrollCollider_UIWidget, to the roster scroll view's
		/// BeforePopulate and AfterPopulate calls in Init.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D scrollCollider_BoxCollider2D;
		/// <summary>
		/// Hit area of the skins toggle button; what a click does is decided by
		/// SkinsButton_TinyButton's callback, which StateSwitchCR swaps.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D SkinsButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D EquipButton_BoxCollider2D;
		/// <summary>
		/// Paired with SkinsScrollCollider_UIWidget around the spawning of skin slots in
		/// SetCurrentSkinsAndColors.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D SkinsScrollCollider_BoxCollider2D;
		/// <summary>
		/// Paired with ColorScrollCollider_UIWidget around the spawning of color slots in
		/// SetCurrentSkinsAndColors.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D ColorScrollCollider_BoxCollider2D;
		/// <summary>
		/// Hit areas for the two skin-browsing arrows; whether a click reaches ClickedLeft or
		/// ClickedRight depends on the callbacks Tick assigns.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D ArrowLeft_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D ArrowRight_BoxCollider2D;
		/// <summary>
		/// This collider and AbilityIcon_BoxCollider2D are two separate hit areas whose buttons
		/// both run ToggleShowingAbilities, so clicking either one opens or closes the ability
		/// panel.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D AbilityBackingPurple1_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D AbilityIcon_BoxCollider2D;
		/// <summary>
		/// A reference of this same type, filled from the dictionary under its own key like every
		/// other field. The static instance field is set separately, from this object itself, at
		/// the end of Awake.
		/// </summary>
		[System.NonSerialized]
		public ScreenPrincessEdit ScreenPrincessEdit_ScreenPrincessEdit;
		/// <summary>
		/// StateSwitchCR clears this button's clickCallback before the fade-out and sets it again
		/// only after the fade-in. The button therefore does nothing during the two 0.2-second
		/// fades, and each press switches to the state opposite the one just shown.
		/// </summary>
		[System.NonSerialized]
		public TinyButton SkinsButton_TinyButton;
		/// <summary>
		/// SetSkinContent points this at TryEquipSkin only when the centered skin is equippable,
		/// and sets it to null otherwise.
		/// </summary>
		[System.NonSerialized]
		public TinyButton EquipButton_TinyButton;
		/// <summary>
		/// Tick clears both arrow callbacks every frame. It reassigns ClickedLeft and ClickedRight
		/// only when no ability slide is showing and the arrow containers have faded in to at least
		/// 0.99 alpha.
		/// </summary>
		[System.NonSerialized]
		public TinyButton ArrowLeft_TinyButton;
		[System.NonSerialized]
		public TinyButton ArrowRight_TinyButton;
		/// <summary>
		/// Init sets this button and AbilityIcon_TinyButton to the same ToggleShowingAbilities
		/// callback.
		/// </summary>
		[System.NonSerialized]
		public TinyButton AbilityBackingPurple1_TinyButton;
		[System.NonSerialized]
		public TinyButton AbilityIcon_TinyButton;
		/// <summary>
		/// The TinyLabel fields share their element names with the UILabel fields further down. The
		/// screen code writes text and color through the UILabel ones.
		/// </summary>
		[System.NonSerialized]
		public TinyLabel rosterlabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel totalLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel SkinsButtonText_TinyLabel;
		[System.NonSerialized]
		public TinyLabel CurPrincessFancyName_TinyLabel;
		[System.NonSerialized]
		public TinyLabel EquipLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel SkinName_TinyLabel;
		[System.NonSerialized]
		public TinyLabel attribsTitle_TinyLabel;
		[System.NonSerialized]
		public TinyLabel SkinsTitle_TinyLabel;
		[System.NonSerialized]
		public TinyLabel SkinSelectedLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel ColorsTitle_TinyLabel;
		[System.NonSerialized]
		public TinyLabel loreTitle_TinyLabel;
		[System.NonSerialized]
		public TinyLabel loreDesc_TinyLabel;
		/// <summary>
		/// Transforms for the screen's elements, one per named object, grouped here in the order
		/// they are filled in Awake.
		/// </summary>
		[System.NonSerialized]
		public Transform ScreenPrincessEdit_Transform;
		[System.NonSerialized]
		public Transform rosterSidePanel_Transform;
		[System.NonSerialized]
		public Transform rosterContainer_Transform;
		[System.NonSerialized]
		public Transform rosterlabel_Transform;
		[System.NonSerialized]
		public Transform totalLabel_Transform;
		[System.NonSerialized]
		public Transform blackBackingBar_Transform;
		[System.NonSerialized]
		public Transform whiteTopBorder_Transform;
		[System.NonSerialized]
		public Transform rosterScroll_Transform;
		/// <summary>
		/// Parent under which Init spawns one CmpPrincessRoster per enabled hero card.
		/// </summary>
		[System.NonSerialized]
		public Transform rosterGrid_Transform;
		[System.NonSerialized]
		public Transform scrollCollider_Transform;
		[System.NonSerialized]
		public Transform rosterBrowser_Transform;
		[System.NonSerialized]
		public Transform BottomRight_Transform;
		[System.NonSerialized]
		public Transform BottomLeft_Transform;
		[System.NonSerialized]
		public Transform BottomCenter_Transform;
		[System.NonSerialized]
		public Transform SkinsButton_Transform;
		[System.NonSerialized]
		public Transform SkinsButtonText_Transform;
		[System.NonSerialized]
		public Transform SkinsButtonInnerInner_Transform;
		[System.NonSerialized]
		public Transform SkinsButtonInner_Transform;
		[System.NonSerialized]
		public Transform TopRight_Transform;
		[System.NonSerialized]
		public Transform TopLeft_Transform;
		[System.NonSerialized]
		public Transform TopCenter_Transform;
		/// <summary>
		/// The matching label shows the displayed princess's name.
		/// </summary>
		[System.NonSerialized]
		public Transform CurPrincessFancyName_Transform;
		/// <summary>
		/// SetSkinContent activates this transform under the same equippable test that sets the
		/// button's callback, so the equip button is visible exactly when it is clickable.
		/// </summary>
		[System.NonSerialized]
		public Transform EquipButton_Transform;
		[System.NonSerialized]
		public Transform EquipLabel_Transform;
		[System.NonSerialized]
		public Transform EquipInnerLight_Transform;
		[System.NonSerialized]
		public Transform EquipInnerDark_Transform;
		/// <summary>
		/// Both lock transforms are active only while the centered skin is locked, that is, a real
		/// skin whose card or skin instance the player lacks.
		/// </summary>
		[System.NonSerialized]
		public Transform CurPrincessLockLeft_Transform;
		[System.NonSerialized]
		public Transform CurPrincessLockRight_Transform;
		/// <summary>
		/// First entry of the stats array built in Awake; StateSwitchCR keeps it active only in the
		/// Stats state.
		/// </summary>
		[System.NonSerialized]
		public Transform CurPrincessFancyNameBG_Transform;
		[System.NonSerialized]
		public Transform CurPrincessFancyCrown_Transform;
		[System.NonSerialized]
		public Transform CurPrincessFancyCrownDark_Transform;
		[System.NonSerialized]
		public Transform SkinNameBacking_Transform;
		[System.NonSerialized]
		public Transform SkinName_Transform;
		[System.NonSerialized]
		public Transform MidRight_Transform;
		/// <summary>
		/// Second entry of the stats array; StateSwitchCR shows and hides it together with the name
		/// backing.
		/// </summary>
		[System.NonSerialized]
		public Transform attributesBG_Transform;
		[System.NonSerialized]
		public Transform attribsTitle_Transform;
		[System.NonSerialized]
		public Transform attribsBGInner_Transform;
		/// <summary>
		/// Parent of the four CmpAttribProg bars spawned in Init. SetCurrentPrincessVisualAndStats
		/// fills them by index 0 to 3: health, power, speed, and the bar labelled as defense.
		/// </summary>
		[System.NonSerialized]
		public Transform attributesGrid_Transform;
		/// <summary>
		/// First entry of the customizables array; StateSwitchCR makes it active only in the Skins
		/// state.
		/// </summary>
		[System.NonSerialized]
		public Transform SkinsBG_Transform;
		[System.NonSerialized]
		public Transform SkinsScroll_Transform;
		/// <summary>
		/// Parent for the six skin slots spawned by SetCurrentSkinsAndColors.
		/// </summary>
		[System.NonSerialized]
		public Transform SkinsGrid_Transform;
		[System.NonSerialized]
		public Transform SkinsScrollCollider_Transform;
		[System.NonSerialized]
		public Transform SkinsTitle_Transform;
		[System.NonSerialized]
		public Transform SkinSelectedLabel_Transform;
		[System.NonSerialized]
		public Transform SkinsBGInner_Transform;
		/// <summary>
		/// Second entry of the customizables array, toggled together with SkinsBG_Transform.
		/// </summary>
		[System.NonSerialized]
		public Transform ColorsBG_Transform;
		[System.NonSerialized]
		public Transform ColorsTitle_Transform;
		[System.NonSerialized]
		public Transform ColorsBGInner_Transform;
		[System.NonSerialized]
		public Transform ColorScroll_Transform;
		/// <summary>
		/// Parent for the four color slots spawned by SetCurrentSkinsAndColors.
		/// </summary>
		[System.NonSerialized]
		public Transform ColorGrid_Transform;
		[System.NonSerialized]
		public Transform ColorScrollCollider_Transform;
		[System.NonSerialized]
		public Transform Center_Transform;
		[System.NonSerialized]
		public Transform LeftArrowContainer_Transform;
		[System.NonSerialized]
		public Transform ArrowLeft_Transform;
		[System.NonSerialized]
		public Transform ArrowLeftWhite_Transform;
		[System.NonSerialized]
		public Transform RightArrowContainer_Transform;
		[System.NonSerialized]
		public Transform ArrowRight_Transform;
		[System.NonSerialized]
		public Transform ArrowRightWhite_Transform;
		[System.NonSerialized]
		public Transform BackPanel_Transform;
		[System.NonSerialized]
		public Transform MidLeft_Transform;
		/// <summary>
		/// AbilitiesSlideCR moves this transform's local x between 0 and finalAbilitySlideoutX;
		/// Init puts it back at 0.
		/// </summary>
		[System.NonSerialized]
		public Transform AbilityContainer_Transform;
		[System.NonSerialized]
		public Transform AbilityBacking_Transform;
		[System.NonSerialized]
		public Transform AbilityBackingPurple1_Transform;
		[System.NonSerialized]
		public Transform AbilityBackingPurple2_Transform;
		/// <summary>
		/// Parent of the CmpAbilityPreview entries, which are cleared and respawned each time the
		/// displayed princess changes.
		/// </summary>
		[System.NonSerialized]
		public Transform abilitiesGrid_Transform;
		[System.NonSerialized]
		public Transform AbilityTabBacking_Transform;
		[System.NonSerialized]
		public Transform AbilityTabBackingPurple1_Transform;
		[System.NonSerialized]
		public Transform AbilityTabBackingPurple2_Transform;
		[System.NonSerialized]
		public Transform AbilityIcon_Transform;
		/// <summary>
		/// SetCurrentPrincessVisualAndStats deactivates this transform on every refresh.
		/// </summary>
		[System.NonSerialized]
		public Transform loreDescBG_Transform;
		[System.NonSerialized]
		public Transform loreTitle_Transform;
		[System.NonSerialized]
		public Transform loreDescBGInner_Transform;
		[System.NonSerialized]
		public Transform loreDesc_Transform;
		[System.NonSerialized]
		public Transform CenterLight_Transform;
		[System.NonSerialized]
		public Transform DimLeft_Transform;
		[System.NonSerialized]
		public Transform DimRight_Transform;
		/// <summary>
		/// Its onCenter is set to OnSkinCentered, so scrolling a skin slot into the center selects
		/// it as if it were clicked.
		/// </summary>
		[System.NonSerialized]
		public UICenterOnChild SkinsGrid_UICenterOnChild;
		/// <summary>
		/// Its onCenter is set to OnColorCentered, which selects the color slot that ends up
		/// centered.
		/// </summary>
		[System.NonSerialized]
		public UICenterOnChild ColorGrid_UICenterOnChild;
		/// <summary>
		/// Drag-scroll components on the three collider objects that back the roster, skin and
		/// color scroll views.
		/// </summary>
		[System.NonSerialized]
		public UIDragScrollView scrollCollider_UIDragScrollView;
		[System.NonSerialized]
		public UIDragScrollView SkinsScrollCollider_UIDragScrollView;
		[System.NonSerialized]
		public UIDragScrollView ColorScrollCollider_UIDragScrollView;
		/// <summary>
		/// Passed to AfterPopulate once every roster slot has been spawned under
		/// rosterGrid_Transform.
		/// </summary>
		[System.NonSerialized]
		public UIGrid rosterGrid_UIGrid;
		/// <summary>
		/// Init disables this grid and then calls Reposition on it directly, so the four attribute
		/// bars are laid out once.
		/// </summary>
		[System.NonSerialized]
		public UIGrid attributesGrid_UIGrid;
		[System.NonSerialized]
		public UIGrid SkinsGrid_UIGrid;
		[System.NonSerialized]
		public UIGrid ColorGrid_UIGrid;
		[System.NonSerialized]
		public UIGrid abilitiesGrid_UIGrid;
		[System.NonSerialized]
		public UILabel rosterlabel_UILabel;
		/// <summary>
		/// Shows the localized collected text with {VALUE} replaced by owned/total, for example
		/// 3/10. Both Init and SetCurrentPrincessVisualAndStats write it.
		/// </summary>
		[System.NonSerialized]
		public UILabel totalLabel_UILabel;
		/// <summary>
		/// StateSwitchCR sets this to the edit text in the Stats state and to the stats text in the
		/// Skins state, naming the state a press will switch to.
		/// </summary>
		[System.NonSerialized]
		public UILabel SkinsButtonText_UILabel;
		/// <summary>
		/// Written twice during a refresh. SetSkinContent, which runs last, leaves currentCardDef's
		/// name in it.
		/// </summary>
		[System.NonSerialized]
		public UILabel CurPrincessFancyName_UILabel;
		[System.NonSerialized]
		public UILabel EquipLabel_UILabel;
		/// <summary>
		/// Shows the skin's name, or the localized default text for the placeholder skin, colored
		/// by the skin's rarity.
		/// </summary>
		[System.NonSerialized]
		public UILabel SkinName_UILabel;
		[System.NonSerialized]
		public UILabel attribsTitle_UILabel;
		[System.NonSerialized]
		public UILabel SkinsTitle_UILabel;
		/// <summary>
		/// Receives the selectedString of whichever skin slot was last clicked or centered.
		/// </summary>
		[System.NonSerialized]
		public UILabel SkinSelectedLabel_UILabel;
		[System.NonSerialized]
		public UILabel ColorsTitle_UILabel;
		/// <summary>
		/// This label and loreDesc_UILabel take their text from keys built from the princess id.
		/// </summary>
		[System.NonSerialized]
		public UILabel loreTitle_UILabel;
		[System.NonSerialized]
		public UILabel loreDesc_UILabel;
		/// <summary>
		/// The screen's main panel: ShowCR and TransInCR fade it in, and HideCR and TransOutCR fade
		/// it out.
		/// </summary>
		[System.NonSerialized]
		public UIPanel ScreenPrincessEdit_UIPanel;
		[System.NonSerialized]
		public UIPanel rosterScroll_UIPanel;
		[System.NonSerialized]
		public UIPanel SkinsScroll_UIPanel;
		[System.NonSerialized]
		public UIPanel ColorScroll_UIPanel;
		/// <summary>
		/// Init sets this panel's sortingOrder to 99 each time the screen is initialized.
		/// </summary>
		[System.NonSerialized]
		public UIPanel BackPanel_UIPanel;
		/// <summary>
		/// Each of the three scroll views is populated between a BeforePopulate call and an
		/// AfterPopulate call, which take that view's own collider widget and BoxCollider2D.
		/// </summary>
		[System.NonSerialized]
		public UIScrollView rosterScroll_UIScrollView;
		[System.NonSerialized]
		public UIScrollView SkinsScroll_UIScrollView;
		[System.NonSerialized]
		public UIScrollView ColorScroll_UIScrollView;
		[System.NonSerialized]
		public UISprite rosterSidePanel_UISprite;
		[System.NonSerialized]
		public UISprite blackBackingBar_UISprite;
		[System.NonSerialized]
		public UISprite whiteTopBorder_UISprite;
		[System.NonSerialized]
		public UISprite SkinsButton_UISprite;
		[System.NonSerialized]
		public UISprite SkinsButtonInnerInner_UISprite;
		[System.NonSerialized]
		public UISprite SkinsButtonInner_UISprite;
		[System.NonSerialized]
		public UISprite EquipButton_UISprite;
		[System.NonSerialized]
		public UISprite EquipInnerLight_UISprite;
		[System.NonSerialized]
		public UISprite EquipInnerDark_UISprite;
		/// <summary>
		/// Sprites for the lock icons whose transforms SetSkinContent toggles.
		/// </summary>
		[System.NonSerialized]
		public UISprite CurPrincessLockLeft_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessLockRight_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessFancyNameBG_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessFancyCrown_UISprite;
		[System.NonSerialized]
		public UISprite CurPrincessFancyCrownDark_UISprite;
		[System.NonSerialized]
		public UISprite SkinNameBacking_UISprite;
		[System.NonSerialized]
		public UISprite attributesBG_UISprite;
		[System.NonSerialized]
		public UISprite attribsBGInner_UISprite;
		[System.NonSerialized]
		public UISprite SkinsBG_UISprite;
		[System.NonSerialized]
		public UISprite SkinsBGInner_UISprite;
		[System.NonSerialized]
		public UISprite ColorsBG_UISprite;
		[System.NonSerialized]
		public UISprite ColorsBGInner_UISprite;
		[System.NonSerialized]
		public UISprite ArrowLeft_UISprite;
		[System.NonSerialized]
		public UISprite ArrowLeftWhite_UISprite;
		[System.NonSerialized]
		public UISprite ArrowRight_UISprite;
		[System.NonSerialized]
		public UISprite ArrowRightWhite_UISprite;
		[System.NonSerialized]
		public UISprite AbilityBacking_UISprite;
		[System.NonSerialized]
		public UISprite AbilityBackingPurple1_UISprite;
		[System.NonSerialized]
		public UISprite AbilityBackingPurple2_UISprite;
		[System.NonSerialized]
		public UISprite AbilityTabBacking_UISprite;
		[System.NonSerialized]
		public UISprite AbilityTabBackingPurple1_UISprite;
		[System.NonSerialized]
		public UISprite AbilityTabBackingPurple2_UISprite;
		[System.NonSerialized]
		public UISprite AbilityIcon_UISprite;
		[System.NonSerialized]
		public UISprite loreDescBG_UISprite;
		[System.NonSerialized]
		public UISprite loreDescBGInner_UISprite;
		[System.NonSerialized]
		public UISprite DimLeft_UISprite;
		[System.NonSerialized]
		public UISprite DimRight_UISprite;
		[System.NonSerialized]
		public UIWidget rosterContainer_UIWidget;
		[System.NonSerialized]
		public UIWidget rosterGrid_UIWidget;
		/// <summary>
		/// Collider widget paired with scrollCollider_BoxCollider2D in the roster scroll view's
		/// populate calls.
		/// </summary>
		[System.NonSerialized]
		public UIWidget scrollCollider_UIWidget;
		[System.NonSerialized]
		public UIWidget rosterBrowser_UIWidget;
		[System.NonSerialized]
		public UIWidget BottomRight_UIWidget;
		[System.NonSerialized]
		public UIWidget BottomLeft_UIWidget;
		/// <summary>
		/// StateSwitchCR fades this widget's alpha in step with MidRight_UIWidget, using the same
		/// value each frame.
		/// </summary>
		[System.NonSerialized]
		public UIWidget BottomCenter_UIWidget;
		[System.NonSerialized]
		public UIWidget TopRight_UIWidget;
		[System.NonSerialized]
		public UIWidget TopLeft_UIWidget;
		[System.NonSerialized]
		public UIWidget TopCenter_UIWidget;
		/// <summary>
		/// Init sets this widget's alpha to 0. Each StateSwitchCR fade starts from its current
		/// alpha, so a state switch that interrupts another continues from the alpha already
		/// reached instead of jumping.
		/// </summary>
		[System.NonSerialized]
		public UIWidget MidRight_UIWidget;
		[System.NonSerialized]
		public UIWidget SkinsGrid_UIWidget;
		[System.NonSerialized]
		public UIWidget SkinsScrollCollider_UIWidget;
		[System.NonSerialized]
		public UIWidget ColorGrid_UIWidget;
		[System.NonSerialized]
		public UIWidget ColorScrollCollider_UIWidget;
		[System.NonSerialized]
		public UIWidget Center_UIWidget;
		/// <summary>
		/// Tick reads this container's alpha, smooths it, and writes the result to both arrow
		/// containers, so the left and right alphas are always equal.
		/// </summary>
		[System.NonSerialized]
		public UIWidget LeftArrowContainer_UIWidget;
		[System.NonSerialized]
		public UIWidget RightArrowContainer_UIWidget;
		[System.NonSerialized]
		public UIWidget MidLeft_UIWidget;
		[System.NonSerialized]
		public UIWidget CenterLight_UIWidget;
		/// <summary>
		/// Fills every reference field from a single component dictionary, then builds the two
		/// panel groups and sets instance. Each Set call passes its field by ref, so the call
		/// writes to the field itself.
		/// </summary>
		public void Awake()
		{
			// Filled as an out parameter by Dic; every Set call below reads from this one
			// dictionary.
			Dictionary<string, Component> instaFinderComps;
			InstaFinderUtils.Dic(this.gameObject, out instaFinderComps);
			// Each key is written as the field's name: the element name, an underscore, then the
			// component type name. Only the key decides which entry a field receives, so renaming
			// a field or a scene object means keeping this string in step.
			InstaFinderUtils.Set(ref this.scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButton_BoxCollider2D, "SkinsButton_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipButton_BoxCollider2D, "EquipButton_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScrollCollider_BoxCollider2D, "SkinsScrollCollider_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScrollCollider_BoxCollider2D, "ColorScrollCollider_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeft_BoxCollider2D, "ArrowLeft_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRight_BoxCollider2D, "ArrowRight_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple1_BoxCollider2D, "AbilityBackingPurple1_BoxCollider2D", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityIcon_BoxCollider2D, "AbilityIcon_BoxCollider2D", instaFinderComps);
			// The screen's own component, looked up like any other entry.
			InstaFinderUtils.Set(ref this.ScreenPrincessEdit_ScreenPrincessEdit, "ScreenPrincessEdit_ScreenPrincessEdit", instaFinderComps);
			// Button components; Init, SetSkinContent, StateSwitchCR and Tick assign their
			// clickCallback later.
			InstaFinderUtils.Set(ref this.SkinsButton_TinyButton, "SkinsButton_TinyButton", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipButton_TinyButton, "EquipButton_TinyButton", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeft_TinyButton, "ArrowLeft_TinyButton", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRight_TinyButton, "ArrowRight_TinyButton", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple1_TinyButton, "AbilityBackingPurple1_TinyButton", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityIcon_TinyButton, "AbilityIcon_TinyButton", instaFinderComps);
			// Label components under the TinyLabel type, filled under the same names as the
			// UILabel group.
			InstaFinderUtils.Set(ref this.rosterlabel_TinyLabel, "rosterlabel_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.totalLabel_TinyLabel, "totalLabel_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonText_TinyLabel, "SkinsButtonText_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_TinyLabel, "CurPrincessFancyName_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipLabel_TinyLabel, "EquipLabel_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinName_TinyLabel, "SkinName_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.attribsTitle_TinyLabel, "attribsTitle_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsTitle_TinyLabel, "SkinsTitle_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinSelectedLabel_TinyLabel, "SkinSelectedLabel_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsTitle_TinyLabel, "ColorsTitle_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreTitle_TinyLabel, "loreTitle_TinyLabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDesc_TinyLabel, "loreDesc_TinyLabel", instaFinderComps);
			// Transforms for every named element, including the four that feed the stats and
			// customizables arrays below.
			InstaFinderUtils.Set(ref this.ScreenPrincessEdit_Transform, "ScreenPrincessEdit_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterSidePanel_Transform, "rosterSidePanel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterContainer_Transform, "rosterContainer_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterlabel_Transform, "rosterlabel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.totalLabel_Transform, "totalLabel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.blackBackingBar_Transform, "blackBackingBar_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.whiteTopBorder_Transform, "whiteTopBorder_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterScroll_Transform, "rosterScroll_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterGrid_Transform, "rosterGrid_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.scrollCollider_Transform, "scrollCollider_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterBrowser_Transform, "rosterBrowser_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomRight_Transform, "BottomRight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomLeft_Transform, "BottomLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomCenter_Transform, "BottomCenter_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButton_Transform, "SkinsButton_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonText_Transform, "SkinsButtonText_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonInnerInner_Transform, "SkinsButtonInnerInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonInner_Transform, "SkinsButtonInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopRight_Transform, "TopRight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopLeft_Transform, "TopLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopCenter_Transform, "TopCenter_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_Transform, "CurPrincessFancyName_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipButton_Transform, "EquipButton_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipLabel_Transform, "EquipLabel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipInnerLight_Transform, "EquipInnerLight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipInnerDark_Transform, "EquipInnerDark_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessLockLeft_Transform, "CurPrincessLockLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessLockRight_Transform, "CurPrincessLockRight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyNameBG_Transform, "CurPrincessFancyNameBG_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrown_Transform, "CurPrincessFancyCrown_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrownDark_Transform, "CurPrincessFancyCrownDark_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinNameBacking_Transform, "SkinNameBacking_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinName_Transform, "SkinName_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.MidRight_Transform, "MidRight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.attributesBG_Transform, "attributesBG_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.attribsTitle_Transform, "attribsTitle_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.attribsBGInner_Transform, "attribsBGInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.attributesGrid_Transform, "attributesGrid_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsBG_Transform, "SkinsBG_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScroll_Transform, "SkinsScroll_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsGrid_Transform, "SkinsGrid_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScrollCollider_Transform, "SkinsScrollCollider_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsTitle_Transform, "SkinsTitle_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinSelectedLabel_Transform, "SkinSelectedLabel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsBGInner_Transform, "SkinsBGInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsBG_Transform, "ColorsBG_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsTitle_Transform, "ColorsTitle_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsBGInner_Transform, "ColorsBGInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScroll_Transform, "ColorScroll_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorGrid_Transform, "ColorGrid_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScrollCollider_Transform, "ColorScrollCollider_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.Center_Transform, "Center_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.LeftArrowContainer_Transform, "LeftArrowContainer_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeft_Transform, "ArrowLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeftWhite_Transform, "ArrowLeftWhite_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.RightArrowContainer_Transform, "RightArrowContainer_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRight_Transform, "ArrowRight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRightWhite_Transform, "ArrowRightWhite_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.BackPanel_Transform, "BackPanel_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.MidLeft_Transform, "MidLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityContainer_Transform, "AbilityContainer_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBacking_Transform, "AbilityBacking_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple1_Transform, "AbilityBackingPurple1_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple2_Transform, "AbilityBackingPurple2_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.abilitiesGrid_Transform, "abilitiesGrid_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBacking_Transform, "AbilityTabBacking_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBackingPurple1_Transform, "AbilityTabBackingPurple1_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBackingPurple2_Transform, "AbilityTabBackingPurple2_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityIcon_Transform, "AbilityIcon_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDescBG_Transform, "loreDescBG_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreTitle_Transform, "loreTitle_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDescBGInner_Transform, "loreDescBGInner_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDesc_Transform, "loreDesc_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.CenterLight_Transform, "CenterLight_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.DimLeft_Transform, "DimLeft_Transform", instaFinderComps);
			InstaFinderUtils.Set(ref this.DimRight_Transform, "DimRight_Transform", instaFinderComps);
			// Centering helpers for the skin and color grids; SetCurrentSkinsAndColors attaches
			// the onCenter handlers to them.
			InstaFinderUtils.Set(ref this.SkinsGrid_UICenterOnChild, "SkinsGrid_UICenterOnChild", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorGrid_UICenterOnChild, "ColorGrid_UICenterOnChild", instaFinderComps);
			InstaFinderUtils.Set(ref this.scrollCollider_UIDragScrollView, "scrollCollider_UIDragScrollView", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScrollCollider_UIDragScrollView, "SkinsScrollCollider_UIDragScrollView", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScrollCollider_UIDragScrollView, "ColorScrollCollider_UIDragScrollView", instaFinderComps);
			// Grid layouts for the roster, attribute, skin, color and ability lists.
			InstaFinderUtils.Set(ref this.rosterGrid_UIGrid, "rosterGrid_UIGrid", instaFinderComps);
			InstaFinderUtils.Set(ref this.attributesGrid_UIGrid, "attributesGrid_UIGrid", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsGrid_UIGrid, "SkinsGrid_UIGrid", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorGrid_UIGrid, "ColorGrid_UIGrid", instaFinderComps);
			InstaFinderUtils.Set(ref this.abilitiesGrid_UIGrid, "abilitiesGrid_UIGrid", instaFinderComps);
			// UILabel components; these are the fields the screen code writes text into.
			InstaFinderUtils.Set(ref this.rosterlabel_UILabel, "rosterlabel_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.totalLabel_UILabel, "totalLabel_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonText_UILabel, "SkinsButtonText_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyName_UILabel, "CurPrincessFancyName_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipLabel_UILabel, "EquipLabel_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinName_UILabel, "SkinName_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.attribsTitle_UILabel, "attribsTitle_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsTitle_UILabel, "SkinsTitle_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinSelectedLabel_UILabel, "SkinSelectedLabel_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsTitle_UILabel, "ColorsTitle_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreTitle_UILabel, "loreTitle_UILabel", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDesc_UILabel, "loreDesc_UILabel", instaFinderComps);
			// Panels, including the main panel that the show and hide coroutines fade, and
			// BackPanel, whose sorting order Init sets.
			InstaFinderUtils.Set(ref this.ScreenPrincessEdit_UIPanel, "ScreenPrincessEdit_UIPanel", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterScroll_UIPanel, "rosterScroll_UIPanel", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScroll_UIPanel, "SkinsScroll_UIPanel", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScroll_UIPanel, "ColorScroll_UIPanel", instaFinderComps);
			InstaFinderUtils.Set(ref this.BackPanel_UIPanel, "BackPanel_UIPanel", instaFinderComps);
			// The three scroll views that the populate calls bracket.
			InstaFinderUtils.Set(ref this.rosterScroll_UIScrollView, "rosterScroll_UIScrollView", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScroll_UIScrollView, "SkinsScroll_UIScrollView", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScroll_UIScrollView, "ColorScroll_UIScrollView", instaFinderComps);
			// Sprite components for the backings, buttons, arrows, locks and ability tabs.
			InstaFinderUtils.Set(ref this.rosterSidePanel_UISprite, "rosterSidePanel_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.blackBackingBar_UISprite, "blackBackingBar_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.whiteTopBorder_UISprite, "whiteTopBorder_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButton_UISprite, "SkinsButton_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonInnerInner_UISprite, "SkinsButtonInnerInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsButtonInner_UISprite, "SkinsButtonInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipButton_UISprite, "EquipButton_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipInnerLight_UISprite, "EquipInnerLight_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.EquipInnerDark_UISprite, "EquipInnerDark_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessLockLeft_UISprite, "CurPrincessLockLeft_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessLockRight_UISprite, "CurPrincessLockRight_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyNameBG_UISprite, "CurPrincessFancyNameBG_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrown_UISprite, "CurPrincessFancyCrown_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.CurPrincessFancyCrownDark_UISprite, "CurPrincessFancyCrownDark_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinNameBacking_UISprite, "SkinNameBacking_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.attributesBG_UISprite, "attributesBG_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.attribsBGInner_UISprite, "attribsBGInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsBG_UISprite, "SkinsBG_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsBGInner_UISprite, "SkinsBGInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsBG_UISprite, "ColorsBG_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorsBGInner_UISprite, "ColorsBGInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeft_UISprite, "ArrowLeft_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowLeftWhite_UISprite, "ArrowLeftWhite_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRight_UISprite, "ArrowRight_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.ArrowRightWhite_UISprite, "ArrowRightWhite_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBacking_UISprite, "AbilityBacking_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple1_UISprite, "AbilityBackingPurple1_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityBackingPurple2_UISprite, "AbilityBackingPurple2_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBacking_UISprite, "AbilityTabBacking_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBackingPurple1_UISprite, "AbilityTabBackingPurple1_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityTabBackingPurple2_UISprite, "AbilityTabBackingPurple2_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.AbilityIcon_UISprite, "AbilityIcon_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDescBG_UISprite, "loreDescBG_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.loreDescBGInner_UISprite, "loreDescBGInner_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.DimLeft_UISprite, "DimLeft_UISprite", instaFinderComps);
			InstaFinderUtils.Set(ref this.DimRight_UISprite, "DimRight_UISprite", instaFinderComps);
			// Widgets, including MidRight, BottomCenter and the two arrow containers whose alpha
			// the screen fades.
			InstaFinderUtils.Set(ref this.rosterContainer_UIWidget, "rosterContainer_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterGrid_UIWidget, "rosterGrid_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.scrollCollider_UIWidget, "scrollCollider_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.rosterBrowser_UIWidget, "rosterBrowser_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomRight_UIWidget, "BottomRight_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomLeft_UIWidget, "BottomLeft_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.BottomCenter_UIWidget, "BottomCenter_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopRight_UIWidget, "TopRight_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopLeft_UIWidget, "TopLeft_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.TopCenter_UIWidget, "TopCenter_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.MidRight_UIWidget, "MidRight_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsGrid_UIWidget, "SkinsGrid_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.SkinsScrollCollider_UIWidget, "SkinsScrollCollider_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorGrid_UIWidget, "ColorGrid_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.ColorScrollCollider_UIWidget, "ColorScrollCollider_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.Center_UIWidget, "Center_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.LeftArrowContainer_UIWidget, "LeftArrowContainer_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.RightArrowContainer_UIWidget, "RightArrowContainer_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.MidLeft_UIWidget, "MidLeft_UIWidget", instaFinderComps);
			InstaFinderUtils.Set(ref this.CenterLight_UIWidget, "CenterLight_UIWidget", instaFinderComps);
			// Built only after the Set calls, because it copies the fields' current values; any
			// earlier and both entries would be null. StateSwitchCR turns this group on in the
			// Stats state and off otherwise.
			this.stats = new Transform[]
			{
				this.CurPrincessFancyNameBG_Transform,
				this.attributesBG_Transform
			};
			// The panel group that StateSwitchCR turns on in the Skins state, also built from
			// fields already filled above.
			this.customizables = new Transform[]
			{
				this.SkinsBG_Transform,
				this.ColorsBG_Transform
			};
			// Assigned last, once every reference field has been filled.
			instance = this;
		}
	}
	#endregion Tiny_Screen
}
