/*
 * Drives an options popup: Awake finds every child component by key, wires the button callbacks
 * and hides the blocking overlay, Init records the screen overlay mask and redraws the view, and
 * the transition coroutines fade the dim backdrop and the panel in and out. The sound and music
 * toggles flip values in the shared local settings, apply them, save them locally and queue a
 * server save, then redraw. The Google Play toggle links or unlinks the platform account
 * asynchronously, guarded by a flag and a full-screen overlay. Buttons that open a follow-up popup
 * store a static callback and close this popup, and OnClosed runs that callback. The saved overlay
 * mask passes through a second static field so that the next Init can restore it.
 */
using UnityEngine;
using PRIDALIN.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Overrides UIBase hooks. All public component fields are runtime references filled in Awake,
	/// so they hold nothing until Awake has run, and every later method reads them without null
	/// checks.
	/// </summary>
	public class PopupOptions : UIBase
	{
        #region Serialized variables

/// <summary>
/// Awake fills every field in this region using a string key that repeats the field's own name. A
/// field and its key string must be renamed together, or that lookup no longer matches.
/// NonSerialized keeps Unity from storing these references with the object, so their values come
/// only from that lookup.
/// </summary>
[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D SoundButtonInnerDark_BoxCollider2D;
[NonSerialized] public BoxCollider2D MusicButtonInnerDark_BoxCollider2D;
[NonSerialized] public BoxCollider2D LanguageButtonInnerDark_BoxCollider2D;
[NonSerialized] public BoxCollider2D NotifSettingsButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D GameplayButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D FacebookButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D GooglePlayButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D HelpButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D TermsOfServiceButton_BoxCollider2D;
[NonSerialized] public BoxCollider2D AboutButton_BoxCollider2D;
/// <summary>
/// Collider on the overlay that ShowOverlay switches on while an account link or unlink request is
/// pending.
/// </summary>
[NonSerialized] public BoxCollider2D DimOverlay_BoxCollider2D;
/// <summary>
/// A PopupOptions reference found by the same lookup in this object's hierarchy.
/// </summary>
[NonSerialized] public PopupOptions PopupOptions_PopupOptions;
/// <summary>
/// Click targets. Awake sets clickCallback on ten of them (the close button and nine option
/// buttons), and TransInCR sets it on Dim_TinyButton only once the fade-in is done.
/// </summary>
[NonSerialized] public TinyButton Dim_TinyButton;
[NonSerialized] public TinyButton closeButton_TinyButton;
[NonSerialized] public TinyButton SoundButtonInnerDark_TinyButton;
[NonSerialized] public TinyButton MusicButtonInnerDark_TinyButton;
[NonSerialized] public TinyButton LanguageButtonInnerDark_TinyButton;
[NonSerialized] public TinyButton NotifSettingsButton_TinyButton;
[NonSerialized] public TinyButton GameplayButton_TinyButton;
[NonSerialized] public TinyButton FacebookButton_TinyButton;
[NonSerialized] public TinyButton GooglePlayButton_TinyButton;
[NonSerialized] public TinyButton HelpButton_TinyButton;
[NonSerialized] public TinyButton TermsOfServiceButton_TinyButton;
[NonSerialized] public TinyButton AboutButton_TinyButton;
[NonSerialized] public TinyLabel OptionsTitleLabel_TinyLabel;
[NonSerialized] public TinyLabel NotifSettingsButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel GameplayButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel GooglePlayLoginLabel_TinyLabel;
[NonSerialized] public TinyLabel FacebookLoginLabel_TinyLabel;
[NonSerialized] public TinyLabel FacebookButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel GooglePlayButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel HelpButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel TermsOfServiceButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel AboutButtonLabel_TinyLabel;
[NonSerialized] public TinyLabel IDLabel_TinyLabel;
[NonSerialized] public TinyLabel VersionLabel_TinyLabel;
/// <summary>
/// Transforms used mainly to switch objects on and off, such as the dim covers over the sound and
/// music buttons and the On/Off variants of the Google Play button.
/// </summary>
[NonSerialized] public Transform PopupOptions_Transform;
[NonSerialized] public Transform Dim_Transform;
[NonSerialized] public Transform OptionsContainer_Transform;
[NonSerialized] public Transform OptionsContainerBacking_Transform;
[NonSerialized] public Transform OptionsContainerBackingInnerLight_Transform;
[NonSerialized] public Transform OptionsContainerBackingInner_Transform;
[NonSerialized] public Transform OptionsTitleBacking_Transform;
[NonSerialized] public Transform OptionsTitleLabel_Transform;
[NonSerialized] public Transform NewButtonsContainer_Transform;
[NonSerialized] public Transform closeButton_Transform;
[NonSerialized] public Transform closeButtonInner_Transform;
[NonSerialized] public Transform exitIcon_Transform;
[NonSerialized] public Transform MainButtonsContainer_Transform;
[NonSerialized] public Transform SoundButtonContainer_Transform;
[NonSerialized] public Transform SoundButtonSizeContainer_Transform;
[NonSerialized] public Transform SoundButtonBacking_Transform;
[NonSerialized] public Transform SoundButtonInnerDim_Transform;
[NonSerialized] public Transform SoundButtonInnerLight_Transform;
[NonSerialized] public Transform SoundButtonInnerDark_Transform;
[NonSerialized] public Transform SoundButton_Transform;
[NonSerialized] public Transform SoundButtonIcon_Transform;
[NonSerialized] public Transform MusicButtonContainer_Transform;
[NonSerialized] public Transform MusicButtonSizeContainer_Transform;
[NonSerialized] public Transform MusicButtonBacking_Transform;
[NonSerialized] public Transform MusicButtonInnerDim_Transform;
[NonSerialized] public Transform MusicButtonInnerLight_Transform;
[NonSerialized] public Transform MusicButtonInnerDark_Transform;
[NonSerialized] public Transform MusicButton_Transform;
[NonSerialized] public Transform MusicButtonIcon_Transform;
[NonSerialized] public Transform LanguageButtonContainer_Transform;
[NonSerialized] public Transform LanguageButtonSizeContainer_Transform;
[NonSerialized] public Transform LanguageButtonBacking_Transform;
[NonSerialized] public Transform LanguageButtonInnerDark_Transform;
[NonSerialized] public Transform LanguageButton_Transform;
[NonSerialized] public Transform LanguageButtonIcon_Transform;
[NonSerialized] public Transform LanguageButtonInnerDim_Transform;
[NonSerialized] public Transform ButtonsContainer_Transform;
[NonSerialized] public Transform NotifSettingsButtonContainer_Transform;
[NonSerialized] public Transform NotifSettingsButtonSizeContainer_Transform;
[NonSerialized] public Transform NotifSettings2ButtonContainer_Transform;
[NonSerialized] public Transform ShadowTapEffect_Transform;
[NonSerialized] public Transform NotifSettingsIcon_Transform;
[NonSerialized] public Transform NotifSettingsButtonLabel_Transform;
[NonSerialized] public Transform NotifSettingsButton_Transform;
[NonSerialized] public Transform NotifSettingsButtonInner_Transform;
[NonSerialized] public Transform GameplayButtonContainer_Transform;
[NonSerialized] public Transform GameplayButtonSizeContainer_Transform;
[NonSerialized] public Transform Gameplay2ButtonContainer_Transform;
[NonSerialized] public Transform ShadowMirror_Transform;
[NonSerialized] public Transform MirrorIcon_Transform;
[NonSerialized] public Transform GameplayButtonLabel_Transform;
[NonSerialized] public Transform GameplayButton_Transform;
[NonSerialized] public Transform GameplayButtonInner_Transform;
[NonSerialized] public Transform GooglePlayLoginLabel_Transform;
[NonSerialized] public Transform FacebookLoginLabel_Transform;
[NonSerialized] public Transform FacebookButtonContainer_Transform;
[NonSerialized] public Transform FacebookButtonSizeContainer_Transform;
[NonSerialized] public Transform ShadowFacebook_Transform;
[NonSerialized] public Transform FacebookButtonLabel_Transform;
[NonSerialized] public Transform FacebookButtonIcon_Transform;
[NonSerialized] public Transform FacebookButton_Transform;
[NonSerialized] public Transform FacebookButtonInner_Transform;
[NonSerialized] public Transform FacebookButtonOff_Transform;
[NonSerialized] public Transform FacebookButtonOffInner_Transform;
[NonSerialized] public Transform FacebookButtonOn_Transform;
[NonSerialized] public Transform FacebookButtonOnInner_Transform;
[NonSerialized] public Transform GooglePlayButtonContainer_Transform;
[NonSerialized] public Transform GooglePlayButtonSizeContainer_Transform;
[NonSerialized] public Transform GooglePlayButtonLabel_Transform;
[NonSerialized] public Transform ShadowGoogle_Transform;
[NonSerialized] public Transform GooglePlayButtonIcon_Transform;
[NonSerialized] public Transform GooglePlayButton_Transform;
[NonSerialized] public Transform GooglePlayButtonInner_Transform;
[NonSerialized] public Transform GooglePlayButtonOff_Transform;
[NonSerialized] public Transform GooglePlayButtonOffInner_Transform;
[NonSerialized] public Transform GooglePlayButtonOn_Transform;
[NonSerialized] public Transform GooglePlayButtonOnInner_Transform;
[NonSerialized] public Transform HelpButtonContainer_Transform;
[NonSerialized] public Transform HelpButtonSizeContainer_Transform;
[NonSerialized] public Transform HelpButtonContainer2_Transform;
[NonSerialized] public Transform HelpButtonLabel_Transform;
[NonSerialized] public Transform ShadowHelp_Transform;
[NonSerialized] public Transform HelpIcon_Transform;
[NonSerialized] public Transform HelpButton_Transform;
[NonSerialized] public Transform HelpButtonInner_Transform;
[NonSerialized] public Transform HelpButtonOff_Transform;
[NonSerialized] public Transform HelpButtonOn_Transform;
[NonSerialized] public Transform HelpButtonOnInner_Transform;
[NonSerialized] public Transform TermsOfServiceButtonContainer_Transform;
[NonSerialized] public Transform TermsOfServiceButtonSizeContainer_Transform;
[NonSerialized] public Transform TermsOfServiceContainer_Transform;
[NonSerialized] public Transform TermIcon_Transform;
[NonSerialized] public Transform TermsOfServiceButtonLabel_Transform;
[NonSerialized] public Transform ShadowTerms_Transform;
[NonSerialized] public Transform TermsOfServiceButton_Transform;
[NonSerialized] public Transform TermsOfServiceButtonInner_Transform;
[NonSerialized] public Transform TermsOfServiceButtonOff_Transform;
[NonSerialized] public Transform TermsOfServiceButtonOn_Transform;
[NonSerialized] public Transform TermsOfServiceButtonOnInner_Transform;
[NonSerialized] public Transform AboutButtonContainer_Transform;
[NonSerialized] public Transform AboutButtonSizeContainer_Transform;
[NonSerialized] public Transform AboutButtonLabel_Transform;
[NonSerialized] public Transform AboutShadow_Transform;
[NonSerialized] public Transform AboutButtonIcon_Transform;
[NonSerialized] public Transform AboutButton_Transform;
[NonSerialized] public Transform AboutButtonInner_Transform;
[NonSerialized] public Transform AboutButtonOn_Transform;
[NonSerialized] public Transform AboutButtonOnInner_Transform;
[NonSerialized] public Transform IDLabel_Transform;
[NonSerialized] public Transform VersionLabel_Transform;
[NonSerialized] public Transform DimOverlay_Transform;
/// <summary>
/// UILabels that RefreshButtons fills, mostly through localizer delegates and in two cases through
/// plain text.
/// </summary>
[NonSerialized] public UILabel OptionsTitleLabel_UILabel;
[NonSerialized] public UILabel NotifSettingsButtonLabel_UILabel;
[NonSerialized] public UILabel GameplayButtonLabel_UILabel;
[NonSerialized] public UILabel GooglePlayLoginLabel_UILabel;
[NonSerialized] public UILabel FacebookLoginLabel_UILabel;
[NonSerialized] public UILabel FacebookButtonLabel_UILabel;
[NonSerialized] public UILabel GooglePlayButtonLabel_UILabel;
[NonSerialized] public UILabel HelpButtonLabel_UILabel;
[NonSerialized] public UILabel TermsOfServiceButtonLabel_UILabel;
[NonSerialized] public UILabel AboutButtonLabel_UILabel;
[NonSerialized] public UILabel IDLabel_UILabel;
[NonSerialized] public UILabel VersionLabel_UILabel;
/// <summary>
/// Panel faded as a whole by TransInCR and TransOutCR.
/// </summary>
[NonSerialized] public UIPanel PopupOptions_UIPanel;
/// <summary>
/// Dim backdrop sprite, faded to 0.75 on open and to 0 on close, and used as a tap-to-close target
/// once open.
/// </summary>
[NonSerialized] public UISprite Dim_UISprite;
[NonSerialized] public UISprite OptionsContainerBacking_UISprite;
[NonSerialized] public UISprite OptionsContainerBackingInnerLight_UISprite;
[NonSerialized] public UISprite OptionsContainerBackingInner_UISprite;
[NonSerialized] public UISprite OptionsTitleBacking_UISprite;
[NonSerialized] public UISprite closeButton_UISprite;
[NonSerialized] public UISprite closeButtonInner_UISprite;
[NonSerialized] public UISprite exitIcon_UISprite;
[NonSerialized] public UISprite SoundButtonContainer_UISprite;
[NonSerialized] public UISprite SoundButtonBacking_UISprite;
[NonSerialized] public UISprite SoundButtonInnerDim_UISprite;
[NonSerialized] public UISprite SoundButtonInnerLight_UISprite;
[NonSerialized] public UISprite SoundButtonInnerDark_UISprite;
[NonSerialized] public UISprite SoundButton_UISprite;
[NonSerialized] public UISprite SoundButtonIcon_UISprite;
[NonSerialized] public UISprite MusicButtonContainer_UISprite;
[NonSerialized] public UISprite MusicButtonBacking_UISprite;
[NonSerialized] public UISprite MusicButtonInnerDim_UISprite;
[NonSerialized] public UISprite MusicButtonInnerLight_UISprite;
[NonSerialized] public UISprite MusicButtonInnerDark_UISprite;
[NonSerialized] public UISprite MusicButton_UISprite;
[NonSerialized] public UISprite MusicButtonIcon_UISprite;
[NonSerialized] public UISprite LanguageButtonContainer_UISprite;
[NonSerialized] public UISprite LanguageButtonBacking_UISprite;
[NonSerialized] public UISprite LanguageButtonInnerDark_UISprite;
[NonSerialized] public UISprite LanguageButton_UISprite;
[NonSerialized] public UISprite LanguageButtonIcon_UISprite;
[NonSerialized] public UISprite LanguageButtonInnerDim_UISprite;
[NonSerialized] public UISprite NotifSettingsButtonContainer_UISprite;
[NonSerialized] public UISprite ShadowTapEffect_UISprite;
[NonSerialized] public UISprite NotifSettingsIcon_UISprite;
[NonSerialized] public UISprite NotifSettingsButton_UISprite;
[NonSerialized] public UISprite NotifSettingsButtonInner_UISprite;
[NonSerialized] public UISprite GameplayButtonContainer_UISprite;
[NonSerialized] public UISprite ShadowMirror_UISprite;
[NonSerialized] public UISprite MirrorIcon_UISprite;
[NonSerialized] public UISprite GameplayButton_UISprite;
[NonSerialized] public UISprite GameplayButtonInner_UISprite;
[NonSerialized] public UISprite FacebookButtonContainer_UISprite;
[NonSerialized] public UISprite ShadowFacebook_UISprite;
[NonSerialized] public UISprite FacebookButtonIcon_UISprite;
[NonSerialized] public UISprite FacebookButton_UISprite;
[NonSerialized] public UISprite FacebookButtonInner_UISprite;
[NonSerialized] public UISprite FacebookButtonOff_UISprite;
[NonSerialized] public UISprite FacebookButtonOffInner_UISprite;
[NonSerialized] public UISprite FacebookButtonOn_UISprite;
[NonSerialized] public UISprite FacebookButtonOnInner_UISprite;
[NonSerialized] public UISprite GooglePlayButtonContainer_UISprite;
[NonSerialized] public UISprite ShadowGoogle_UISprite;
[NonSerialized] public UISprite GooglePlayButtonIcon_UISprite;
[NonSerialized] public UISprite GooglePlayButton_UISprite;
[NonSerialized] public UISprite GooglePlayButtonInner_UISprite;
[NonSerialized] public UISprite GooglePlayButtonOff_UISprite;
[NonSerialized] public UISprite GooglePlayButtonOffInner_UISprite;
[NonSerialized] public UISprite GooglePlayButtonOn_UISprite;
[NonSerialized] public UISprite GooglePlayButtonOnInner_UISprite;
[NonSerialized] public UISprite HelpButtonContainer_UISprite;
[NonSerialized] public UISprite ShadowHelp_UISprite;
[NonSerialized] public UISprite HelpIcon_UISprite;
[NonSerialized] public UISprite HelpButton_UISprite;
[NonSerialized] public UISprite HelpButtonInner_UISprite;
[NonSerialized] public UISprite HelpButtonOff_UISprite;
[NonSerialized] public UISprite HelpButtonOn_UISprite;
[NonSerialized] public UISprite HelpButtonOnInner_UISprite;
[NonSerialized] public UISprite TermsOfServiceButtonContainer_UISprite;
[NonSerialized] public UISprite TermIcon_UISprite;
[NonSerialized] public UISprite ShadowTerms_UISprite;
[NonSerialized] public UISprite TermsOfServiceButton_UISprite;
[NonSerialized] public UISprite TermsOfServiceButtonInner_UISprite;
[NonSerialized] public UISprite TermsOfServiceButtonOff_UISprite;
[NonSerialized] public UISprite TermsOfServiceButtonOn_UISprite;
[NonSerialized] public UISprite TermsOfServiceButtonOnInner_UISprite;
[NonSerialized] public UISprite AboutButtonContainer_UISprite;
[NonSerialized] public UISprite AboutShadow_UISprite;
[NonSerialized] public UISprite AboutButtonIcon_UISprite;
[NonSerialized] public UISprite AboutButton_UISprite;
[NonSerialized] public UISprite AboutButtonInner_UISprite;
[NonSerialized] public UISprite AboutButtonOn_UISprite;
[NonSerialized] public UISprite AboutButtonOnInner_UISprite;
[NonSerialized] public UISprite DimOverlay_UISprite;
[NonSerialized] public UIWidget OptionsContainer_UIWidget;

        #endregion
        
		// Local static instance.
		public static PopupOptions instance;
		
		/// <summary>
		/// Follow-up action to run after this popup closes. It is static so it still exists after
		/// this instance is gone. ShowGameplaySettings and ShowNotifSettings set it just before
		/// Close. While it is non-null, TransOutCR skips restoring the overlay. Only the next Init
		/// clears it, not OnClosed.
		/// </summary>
		public static Action onPopupClosed;
		
		/// <summary>
		/// Overlay mask handed from OnClosed to the next Init. A reopened options popup uses it to
		/// restore the mask from before the first opening, instead of whatever mask it finds then.
		/// </summary>
		public static OverlayElementType callbackPrevMask;
		
		/// <summary>
		/// Overlay mask that TransOutCR restores when no follow-up is pending. Init sets it, either
		/// from the current mask or from callbackPrevMask.
		/// </summary>
		public OverlayElementType prevMask;
		
		/// <summary>
		/// True while a link or unlink request is in flight, or while the id-in-use dialog is
		/// waiting for its button. ToggleGooglePlay ignores taps while it is set.
		/// </summary>
		bool _linkingAccount;
		
		/// <summary>
		/// Runs before Init. All lookups and wiring happen here once per object, because Init,
		/// RefreshButtons and each click callback dereference these fields directly.
		/// </summary>
		public void Awake()
		{
			// dir maps each key string to a component found under this gameObject. It is built
			// once and then read by every Set call below.
			Dictionary<string, Component> dir;
			InstaFinderUtils.Dic(gameObject, out dir);

            // Each Set copies the component stored under the given key into the ref field. Keys
            // match field names exactly, so adding a field means adding both a declaration and a
            // Set line with the same string.
            InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDark_BoxCollider2D, "SoundButtonInnerDark_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDark_BoxCollider2D, "MusicButtonInnerDark_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDark_BoxCollider2D, "LanguageButtonInnerDark_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref NotifSettingsButton_BoxCollider2D, "NotifSettingsButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref GameplayButton_BoxCollider2D, "GameplayButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref FacebookButton_BoxCollider2D, "FacebookButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref GooglePlayButton_BoxCollider2D, "GooglePlayButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref HelpButton_BoxCollider2D, "HelpButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButton_BoxCollider2D, "TermsOfServiceButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref AboutButton_BoxCollider2D, "AboutButton_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref DimOverlay_BoxCollider2D, "DimOverlay_BoxCollider2D", dir);
            InstaFinderUtils.Set(ref PopupOptions_PopupOptions, "PopupOptions_PopupOptions", dir);
            InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", dir);
            InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDark_TinyButton, "SoundButtonInnerDark_TinyButton", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDark_TinyButton, "MusicButtonInnerDark_TinyButton", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDark_TinyButton, "LanguageButtonInnerDark_TinyButton", dir);
            InstaFinderUtils.Set(ref NotifSettingsButton_TinyButton, "NotifSettingsButton_TinyButton", dir);
            InstaFinderUtils.Set(ref GameplayButton_TinyButton, "GameplayButton_TinyButton", dir);
            InstaFinderUtils.Set(ref FacebookButton_TinyButton, "FacebookButton_TinyButton", dir);
            InstaFinderUtils.Set(ref GooglePlayButton_TinyButton, "GooglePlayButton_TinyButton", dir);
            InstaFinderUtils.Set(ref HelpButton_TinyButton, "HelpButton_TinyButton", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButton_TinyButton, "TermsOfServiceButton_TinyButton", dir);
            InstaFinderUtils.Set(ref AboutButton_TinyButton, "AboutButton_TinyButton", dir);
            InstaFinderUtils.Set(ref OptionsTitleLabel_TinyLabel, "OptionsTitleLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonLabel_TinyLabel, "NotifSettingsButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref GameplayButtonLabel_TinyLabel, "GameplayButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref GooglePlayLoginLabel_TinyLabel, "GooglePlayLoginLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref FacebookLoginLabel_TinyLabel, "FacebookLoginLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref FacebookButtonLabel_TinyLabel, "FacebookButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonLabel_TinyLabel, "GooglePlayButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref HelpButtonLabel_TinyLabel, "HelpButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonLabel_TinyLabel, "TermsOfServiceButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref AboutButtonLabel_TinyLabel, "AboutButtonLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref IDLabel_TinyLabel, "IDLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref VersionLabel_TinyLabel, "VersionLabel_TinyLabel", dir);
            InstaFinderUtils.Set(ref PopupOptions_Transform, "PopupOptions_Transform", dir);
            InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", dir);
            InstaFinderUtils.Set(ref OptionsContainer_Transform, "OptionsContainer_Transform", dir);
            InstaFinderUtils.Set(ref OptionsContainerBacking_Transform, "OptionsContainerBacking_Transform", dir);
            InstaFinderUtils.Set(ref OptionsContainerBackingInnerLight_Transform, "OptionsContainerBackingInnerLight_Transform", dir);
            InstaFinderUtils.Set(ref OptionsContainerBackingInner_Transform, "OptionsContainerBackingInner_Transform", dir);
            InstaFinderUtils.Set(ref OptionsTitleBacking_Transform, "OptionsTitleBacking_Transform", dir);
            InstaFinderUtils.Set(ref OptionsTitleLabel_Transform, "OptionsTitleLabel_Transform", dir);
            InstaFinderUtils.Set(ref NewButtonsContainer_Transform, "NewButtonsContainer_Transform", dir);
            InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", dir);
            InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", dir);
            InstaFinderUtils.Set(ref MainButtonsContainer_Transform, "MainButtonsContainer_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonContainer_Transform, "SoundButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonSizeContainer_Transform, "SoundButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonBacking_Transform, "SoundButtonBacking_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDim_Transform, "SoundButtonInnerDim_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerLight_Transform, "SoundButtonInnerLight_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDark_Transform, "SoundButtonInnerDark_Transform", dir);
            InstaFinderUtils.Set(ref SoundButton_Transform, "SoundButton_Transform", dir);
            InstaFinderUtils.Set(ref SoundButtonIcon_Transform, "SoundButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonContainer_Transform, "MusicButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonSizeContainer_Transform, "MusicButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonBacking_Transform, "MusicButtonBacking_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDim_Transform, "MusicButtonInnerDim_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerLight_Transform, "MusicButtonInnerLight_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDark_Transform, "MusicButtonInnerDark_Transform", dir);
            InstaFinderUtils.Set(ref MusicButton_Transform, "MusicButton_Transform", dir);
            InstaFinderUtils.Set(ref MusicButtonIcon_Transform, "MusicButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonContainer_Transform, "LanguageButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonSizeContainer_Transform, "LanguageButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonBacking_Transform, "LanguageButtonBacking_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDark_Transform, "LanguageButtonInnerDark_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButton_Transform, "LanguageButton_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonIcon_Transform, "LanguageButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDim_Transform, "LanguageButtonInnerDim_Transform", dir);
            InstaFinderUtils.Set(ref ButtonsContainer_Transform, "ButtonsContainer_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonContainer_Transform, "NotifSettingsButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonSizeContainer_Transform, "NotifSettingsButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettings2ButtonContainer_Transform, "NotifSettings2ButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref ShadowTapEffect_Transform, "ShadowTapEffect_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsIcon_Transform, "NotifSettingsIcon_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonLabel_Transform, "NotifSettingsButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsButton_Transform, "NotifSettingsButton_Transform", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonInner_Transform, "NotifSettingsButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref GameplayButtonContainer_Transform, "GameplayButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref GameplayButtonSizeContainer_Transform, "GameplayButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref Gameplay2ButtonContainer_Transform, "Gameplay2ButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref ShadowMirror_Transform, "ShadowMirror_Transform", dir);
            InstaFinderUtils.Set(ref MirrorIcon_Transform, "MirrorIcon_Transform", dir);
            InstaFinderUtils.Set(ref GameplayButtonLabel_Transform, "GameplayButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref GameplayButton_Transform, "GameplayButton_Transform", dir);
            InstaFinderUtils.Set(ref GameplayButtonInner_Transform, "GameplayButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayLoginLabel_Transform, "GooglePlayLoginLabel_Transform", dir);
            InstaFinderUtils.Set(ref FacebookLoginLabel_Transform, "FacebookLoginLabel_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonContainer_Transform, "FacebookButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonSizeContainer_Transform, "FacebookButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref ShadowFacebook_Transform, "ShadowFacebook_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonLabel_Transform, "FacebookButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonIcon_Transform, "FacebookButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButton_Transform, "FacebookButton_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonInner_Transform, "FacebookButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonOff_Transform, "FacebookButtonOff_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonOffInner_Transform, "FacebookButtonOffInner_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonOn_Transform, "FacebookButtonOn_Transform", dir);
            InstaFinderUtils.Set(ref FacebookButtonOnInner_Transform, "FacebookButtonOnInner_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonContainer_Transform, "GooglePlayButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonSizeContainer_Transform, "GooglePlayButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonLabel_Transform, "GooglePlayButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref ShadowGoogle_Transform, "ShadowGoogle_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonIcon_Transform, "GooglePlayButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButton_Transform, "GooglePlayButton_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonInner_Transform, "GooglePlayButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOff_Transform, "GooglePlayButtonOff_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOffInner_Transform, "GooglePlayButtonOffInner_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOn_Transform, "GooglePlayButtonOn_Transform", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOnInner_Transform, "GooglePlayButtonOnInner_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonContainer_Transform, "HelpButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonSizeContainer_Transform, "HelpButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonContainer2_Transform, "HelpButtonContainer2_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonLabel_Transform, "HelpButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref ShadowHelp_Transform, "ShadowHelp_Transform", dir);
            InstaFinderUtils.Set(ref HelpIcon_Transform, "HelpIcon_Transform", dir);
            InstaFinderUtils.Set(ref HelpButton_Transform, "HelpButton_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonInner_Transform, "HelpButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonOff_Transform, "HelpButtonOff_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonOn_Transform, "HelpButtonOn_Transform", dir);
            InstaFinderUtils.Set(ref HelpButtonOnInner_Transform, "HelpButtonOnInner_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonContainer_Transform, "TermsOfServiceButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonSizeContainer_Transform, "TermsOfServiceButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceContainer_Transform, "TermsOfServiceContainer_Transform", dir);
            InstaFinderUtils.Set(ref TermIcon_Transform, "TermIcon_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonLabel_Transform, "TermsOfServiceButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref ShadowTerms_Transform, "ShadowTerms_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButton_Transform, "TermsOfServiceButton_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonInner_Transform, "TermsOfServiceButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOff_Transform, "TermsOfServiceButtonOff_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOn_Transform, "TermsOfServiceButtonOn_Transform", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOnInner_Transform, "TermsOfServiceButtonOnInner_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonContainer_Transform, "AboutButtonContainer_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonSizeContainer_Transform, "AboutButtonSizeContainer_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonLabel_Transform, "AboutButtonLabel_Transform", dir);
            InstaFinderUtils.Set(ref AboutShadow_Transform, "AboutShadow_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonIcon_Transform, "AboutButtonIcon_Transform", dir);
            InstaFinderUtils.Set(ref AboutButton_Transform, "AboutButton_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonInner_Transform, "AboutButtonInner_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonOn_Transform, "AboutButtonOn_Transform", dir);
            InstaFinderUtils.Set(ref AboutButtonOnInner_Transform, "AboutButtonOnInner_Transform", dir);
            InstaFinderUtils.Set(ref IDLabel_Transform, "IDLabel_Transform", dir);
            InstaFinderUtils.Set(ref VersionLabel_Transform, "VersionLabel_Transform", dir);
            InstaFinderUtils.Set(ref DimOverlay_Transform, "DimOverlay_Transform", dir);
            InstaFinderUtils.Set(ref OptionsTitleLabel_UILabel, "OptionsTitleLabel_UILabel", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonLabel_UILabel, "NotifSettingsButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref GameplayButtonLabel_UILabel, "GameplayButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref GooglePlayLoginLabel_UILabel, "GooglePlayLoginLabel_UILabel", dir);
            InstaFinderUtils.Set(ref FacebookLoginLabel_UILabel, "FacebookLoginLabel_UILabel", dir);
            InstaFinderUtils.Set(ref FacebookButtonLabel_UILabel, "FacebookButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonLabel_UILabel, "GooglePlayButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref HelpButtonLabel_UILabel, "HelpButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonLabel_UILabel, "TermsOfServiceButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref AboutButtonLabel_UILabel, "AboutButtonLabel_UILabel", dir);
            InstaFinderUtils.Set(ref IDLabel_UILabel, "IDLabel_UILabel", dir);
            InstaFinderUtils.Set(ref VersionLabel_UILabel, "VersionLabel_UILabel", dir);
            InstaFinderUtils.Set(ref PopupOptions_UIPanel, "PopupOptions_UIPanel", dir);
            InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", dir);
            InstaFinderUtils.Set(ref OptionsContainerBacking_UISprite, "OptionsContainerBacking_UISprite", dir);
            InstaFinderUtils.Set(ref OptionsContainerBackingInnerLight_UISprite, "OptionsContainerBackingInnerLight_UISprite", dir);
            InstaFinderUtils.Set(ref OptionsContainerBackingInner_UISprite, "OptionsContainerBackingInner_UISprite", dir);
            InstaFinderUtils.Set(ref OptionsTitleBacking_UISprite, "OptionsTitleBacking_UISprite", dir);
            InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", dir);
            InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonContainer_UISprite, "SoundButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonBacking_UISprite, "SoundButtonBacking_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDim_UISprite, "SoundButtonInnerDim_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerLight_UISprite, "SoundButtonInnerLight_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonInnerDark_UISprite, "SoundButtonInnerDark_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButton_UISprite, "SoundButton_UISprite", dir);
            InstaFinderUtils.Set(ref SoundButtonIcon_UISprite, "SoundButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonContainer_UISprite, "MusicButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonBacking_UISprite, "MusicButtonBacking_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDim_UISprite, "MusicButtonInnerDim_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerLight_UISprite, "MusicButtonInnerLight_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonInnerDark_UISprite, "MusicButtonInnerDark_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButton_UISprite, "MusicButton_UISprite", dir);
            InstaFinderUtils.Set(ref MusicButtonIcon_UISprite, "MusicButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButtonContainer_UISprite, "LanguageButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButtonBacking_UISprite, "LanguageButtonBacking_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDark_UISprite, "LanguageButtonInnerDark_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButton_UISprite, "LanguageButton_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButtonIcon_UISprite, "LanguageButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref LanguageButtonInnerDim_UISprite, "LanguageButtonInnerDim_UISprite", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonContainer_UISprite, "NotifSettingsButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowTapEffect_UISprite, "ShadowTapEffect_UISprite", dir);
            InstaFinderUtils.Set(ref NotifSettingsIcon_UISprite, "NotifSettingsIcon_UISprite", dir);
            InstaFinderUtils.Set(ref NotifSettingsButton_UISprite, "NotifSettingsButton_UISprite", dir);
            InstaFinderUtils.Set(ref NotifSettingsButtonInner_UISprite, "NotifSettingsButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref GameplayButtonContainer_UISprite, "GameplayButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowMirror_UISprite, "ShadowMirror_UISprite", dir);
            InstaFinderUtils.Set(ref MirrorIcon_UISprite, "MirrorIcon_UISprite", dir);
            InstaFinderUtils.Set(ref GameplayButton_UISprite, "GameplayButton_UISprite", dir);
            InstaFinderUtils.Set(ref GameplayButtonInner_UISprite, "GameplayButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonContainer_UISprite, "FacebookButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowFacebook_UISprite, "ShadowFacebook_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonIcon_UISprite, "FacebookButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButton_UISprite, "FacebookButton_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonInner_UISprite, "FacebookButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonOff_UISprite, "FacebookButtonOff_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonOffInner_UISprite, "FacebookButtonOffInner_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonOn_UISprite, "FacebookButtonOn_UISprite", dir);
            InstaFinderUtils.Set(ref FacebookButtonOnInner_UISprite, "FacebookButtonOnInner_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonContainer_UISprite, "GooglePlayButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowGoogle_UISprite, "ShadowGoogle_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonIcon_UISprite, "GooglePlayButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButton_UISprite, "GooglePlayButton_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonInner_UISprite, "GooglePlayButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOff_UISprite, "GooglePlayButtonOff_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOffInner_UISprite, "GooglePlayButtonOffInner_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOn_UISprite, "GooglePlayButtonOn_UISprite", dir);
            InstaFinderUtils.Set(ref GooglePlayButtonOnInner_UISprite, "GooglePlayButtonOnInner_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButtonContainer_UISprite, "HelpButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowHelp_UISprite, "ShadowHelp_UISprite", dir);
            InstaFinderUtils.Set(ref HelpIcon_UISprite, "HelpIcon_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButton_UISprite, "HelpButton_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButtonInner_UISprite, "HelpButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButtonOff_UISprite, "HelpButtonOff_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButtonOn_UISprite, "HelpButtonOn_UISprite", dir);
            InstaFinderUtils.Set(ref HelpButtonOnInner_UISprite, "HelpButtonOnInner_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonContainer_UISprite, "TermsOfServiceButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref TermIcon_UISprite, "TermIcon_UISprite", dir);
            InstaFinderUtils.Set(ref ShadowTerms_UISprite, "ShadowTerms_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButton_UISprite, "TermsOfServiceButton_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonInner_UISprite, "TermsOfServiceButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOff_UISprite, "TermsOfServiceButtonOff_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOn_UISprite, "TermsOfServiceButtonOn_UISprite", dir);
            InstaFinderUtils.Set(ref TermsOfServiceButtonOnInner_UISprite, "TermsOfServiceButtonOnInner_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButtonContainer_UISprite, "AboutButtonContainer_UISprite", dir);
            InstaFinderUtils.Set(ref AboutShadow_UISprite, "AboutShadow_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButtonIcon_UISprite, "AboutButtonIcon_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButton_UISprite, "AboutButton_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButtonInner_UISprite, "AboutButtonInner_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButtonOn_UISprite, "AboutButtonOn_UISprite", dir);
            InstaFinderUtils.Set(ref AboutButtonOnInner_UISprite, "AboutButtonOnInner_UISprite", dir);
            InstaFinderUtils.Set(ref DimOverlay_UISprite, "DimOverlay_UISprite", dir);
            InstaFinderUtils.Set(ref OptionsContainer_UIWidget, "OptionsContainer_UIWidget", dir);

			// Wiring has to follow the lookups, because the buttons come from them. Language,
			// sound and music take their clicks on the InnerDark child's button; the other options
			// use the button object itself.
			NotifSettingsButton_TinyButton.clickCallback = ShowNotifSettings;

			LanguageButtonInnerDark_TinyButton.clickCallback = ChangeLanguage;

			GameplayButton_TinyButton.clickCallback = ShowGameplaySettings;

			SoundButtonInnerDark_TinyButton.clickCallback = ToggleSound;

			MusicButtonInnerDark_TinyButton.clickCallback = ToggleMusic;

			FacebookButton_TinyButton.clickCallback = ToggleFacebook;

			GooglePlayButton_TinyButton.clickCallback = ToggleGooglePlay;

			TermsOfServiceButton_TinyButton.clickCallback = TermsOfService;

			HelpButton_TinyButton.clickCallback = HelpAndSupport;
			
			// Starts with the blocking overlay hidden. Only ToggleGooglePlay shows it, and only
			// until a request replies.
			ShowOverlay(false);

			// The Google Play row is active only on Android, the same check that ToggleGooglePlay
			// repeats before doing anything.
			GooglePlayButtonContainer_Transform.gameObject.SetActive(TinyPlatform.GetPlatformType() == eTinyPlatformType.Android);
			
			// The close button calls Close at once. The dim backdrop gets the same callback only
			// after TransInCR finishes.
			closeButton_TinyButton.clickCallback = Close;

			// A sound id of 0 counts as unset. Any non-zero id already set on the button is kept,
			// and only a zero falls back to the game's close-window effect, cast from its
			// definition to int.
			if(closeButton_TinyButton.clickSoundId == 0)
			{
				closeButton_TinyButton.clickSoundId = (int)ArenaStars.GameDefinition.closeWindowSoundEffect;
			}
		}
		
		/// <summary>
		/// Per-opening setup, and the order matters. prevMask must read ScreenOverlay.currentMask
		/// before ShowOverlayBits(None) runs, and the pending-callback check may then replace it.
		/// RefreshButtons runs last so the redraw sees the final state.
		/// </summary>
		public override void Init()
		{
			// Published for the static Refresh. It keeps pointing at the last instance that ran
			// Init.
			instance = this;
			
			base.Init();
			
			prevMask = ScreenOverlay.currentMask;
			
			// Hides every overlay element while options is up. TransOutCR puts prevMask back on a
			// plain close.
			GAME.ShowOverlayBits(OverlayElementType.None);

			// A callback still set here means an earlier options popup closed to open a follow-up.
			// Trace: first opening with mask M stores prevMask M and sets None. The gameplay
			// button closes it, and OnClosed copies M into callbackPrevMask. On the next opening
			// the current mask can still be the None set before, so prevMask is replaced with M
			// and the callback cleared. A later plain close then restores M.
			if (onPopupClosed != null)
			{
				prevMask = callbackPrevMask;
				onPopupClosed = null;
			}

			// Redraws toggles, icon and labels from the current settings and account state on
			// every opening.
			RefreshButtons();
		}
        
		/// <summary>
		/// The text labels follow the language through localizer delegates set in RefreshButtons,
		/// but the language icon is a sprite name and needs rebuilding here. The name comes from
		/// TinyLoc.currentLanguage, not from the lang argument: a language that formats as Xx gives
		/// the sprite LanguageUI_XxIcon.
		/// </summary>
		public override void LocalizationChanged(eTinyLocLanguage lang)
		{
			base.LocalizationChanged(lang);

			string name = string.Format("LanguageUI_{0}Icon", TinyLoc.currentLanguage);
			LanguageButtonIcon_UISprite.spriteName = name;
		}

		/// <summary>
		/// Adds nothing to the base per-frame update.
		/// </summary>
		public override void Tick (float dt)
		{
			base.Tick (dt);
		}
		
		/// <summary>
		/// Closes options and queues the gameplay settings popup from the stored callback, instead
		/// of opening it directly from here. Because the callback is static, it still runs after
		/// this instance has closed.
		/// </summary>
		void ShowGameplaySettings()
		{
			// Must be set before Close, because TransOutCR and OnClosed both test it during the
			// close.
			onPopupClosed = delegate {
				TinyUI.Queue<PopupGameplaySettings>();
			};

			Close();
		}

		
		/// <summary>
		/// Unlike the gameplay and notification buttons, this opens the language popup directly
		/// with Show while options stays open. It sets no onPopupClosed and passes content whose
		/// callback is null.
		/// </summary>
		void ChangeLanguage()
		{

			var content = new PopupChangeLanguageContent {
				callback = null
			};

		    TinyUI.Show<PopupChangeLanguage>(false, true, content);
		}
		
		/// <summary>
		/// Same pattern as ShowGameplaySettings, with the notification settings popup as the
		/// follow-up.
		/// </summary>
		void ShowNotifSettings()
		{
			onPopupClosed = delegate {
				TinyUI.Queue<PopupNotificationSettings>();
			};

			Close();
		}
		
		/// <summary>
		/// When a follow-up is pending, stores prevMask in callbackPrevMask first and then runs the
		/// follow-up. The callback is left set on purpose: the next Init tests it to know it should
		/// take the stored mask, and clears it. With nothing pending this does nothing, since
		/// TransOutCR has already handled the overlay.
		/// </summary>
		public override void OnClosed()
		{
			if (onPopupClosed != null)
			{
				callbackPrevMask  = prevMask;
				onPopupClosed();
			}
		}
		
		/// <summary>
		/// Flips the shared sound setting and applies it at once. It then saves locally and queues
		/// a server save, and redraws so the dim cover over the sound button matches. Example:
		/// soundEnabled true becomes false, and RefreshButtons activates SoundButtonInnerDim.
		/// </summary>
		void ToggleSound()
		{
			var settings = ArenaStars.localSettings;
			settings.soundEnabled = !settings.soundEnabled;
			settings.ApplySettings();
			
			SaveSettings();
			RefreshButtons();

			// Logs the value after the flip, so it shows the new state.
			Debug.Log(settings.soundEnabled);
		}
		
		void ToggleFacebook()
		{
			Debug.Log("ToggleFacebook");
		}


		/// <summary>
		/// SetActive is not a member of Unity's Transform, so this calls an extension method on
		/// Transform. It toggles the DimOverlay, whose collider and sprite are looked up in Awake.
		/// </summary>
		void ShowOverlay(bool show)
		{
			DimOverlay_Transform.SetActive(show);
		}

		/// <summary>
		/// Links the platform account when disconnected and unlinks it when connected. Both
		/// requests are asynchronous and report through the delegate. Every outcome clears
		/// _linkingAccount, except the id-in-use case, which waits for its dialog.
		/// </summary>
		void ToggleGooglePlay()
		{
			// Repeats the platform gate from Awake, so nothing happens off Android even if this
			// callback is reached.
			if (TinyPlatform.GetPlatformType() != eTinyPlatformType.Android)
				return;

			// Ignores taps while a request or the id-in-use dialog is pending, so two requests
			// never overlap. The flag is raised before either path starts.
			if (_linkingAccount)
				return;

			_linkingAccount = true;

			// Unlink path. The overlay blocks input until the reply arrives.
			if (PlayerManager.IsConnectedWithPlatformAccount)
			{
				ShowOverlay(true);

				// The success argument is not read. Any reply leaves the player disconnected and
				// logged out, with the saved data marked unlinked and written to disk before the
				// guard flag clears and the view redraws.
				TinyPlatform.UnLinkSocial(delegate(bool success)
				                          {
					PlayerManager.IsConnectedWithPlatformAccount = false;
					TinyPlatform.ForceLogout();
					TinyPlatform.saveData.linked = false;
					TinyPlatform.SaveDataFileToDisk();
					_linkingAccount = false;

					RefreshButtons();
					ShowOverlay(false);
				});
				// Keeps the link path below from also running after an unlink has been started.
				return;
			}

			// Link path. The overlay goes up before the request and comes down first thing in the
			// reply, whatever the outcome.
			ShowOverlay(true);

			TinyPlatform.LinkSocial(delegate(bool success, bool platformIdInUse)
			                        {
				ShowOverlay(false);

				// On success the connected state is recorded in PlayerManager and in the saved
				// data, and written to disk before the buttons redraw and the guard clears.
				if (success)
				{
					PlayerManager.IsConnectedWithPlatformAccount = true;
					TinyPlatform.saveData.linked = true;
					TinyPlatform.SaveDataFileToDisk();
					RefreshButtons();
					_linkingAccount = false;
				}
				else
				{
					// The platform account is already tied to another player. A dialog explains
					// this, and the guard flag stays set until its button is pressed, so further
					// taps on the Google Play button do nothing while the dialog is up.
					if (platformIdInUse)
					{
						TinyUI.Show<PopupDialogue>(false, true, new PopupDialogueContent
						                           {
							title = TinyLoc.GetText("ui_common_error"),

							message = TinyLoc.GetText("ui_link_platform_account_id_in_use"),

							buttonText = TinyLoc.GetText("ui_common_ok"),

							buttonCallback = delegate
							{
								// Pressing the dialog button resets to the disconnected,
								// logged-out state and allows new requests.
								PlayerManager.IsConnectedWithPlatformAccount = false;
								TinyPlatform.ForceLogout();
								RefreshButtons();
								_linkingAccount = false;
							},
						});
					}

					else
					{
						// Any other failure resets the same state at once, with no dialog. Unlike
						// the success path, no failure path here changes or writes the saved
						// linked flag.
						PlayerManager.IsConnectedWithPlatformAccount = false;
						TinyPlatform.ForceLogout();
						RefreshButtons();
						_linkingAccount = false;
					}


				}
			});
		}

		/// <summary>
		/// Opens the help popup directly, without closing this one through the onPopupClosed path.
		/// </summary>
		void HelpAndSupport()
		{
			TinyUI.Show<PopupHelp>();
		}

		/// <summary>
		/// Opens an external page with Application.OpenURL, which passes the address to the system.
		/// This popup's state is unchanged.
		/// </summary>
		void TermsOfService()
		{
			Application.OpenURL("http://www.studio.example/ToS");

		}

		/// <summary>
		/// Saves locally first, then queues a server save instead of sending it here. Both toggles
		/// call this after applying the change, so both places hold the value that was applied.
		/// </summary>
		public void SaveSettings()
		{
			ArenaStars.SaveSettingsLocally();
			ArenaStars.QueueSaveSettingsToServer();
		}
		
		/// <summary>
		/// Static entry point for other code to redraw. It goes through instance, so Init must have
		/// run at least once before it is called.
		/// </summary>
		public static void Refresh()
		{
			instance.RefreshButtons();
		}

		/// <summary>
		/// Rebuilds the visual state from ArenaStars.localSettings, TinyLoc and PlayerManager. Most
		/// labels get a localizer delegate, which looks the text up in TinyLoc when it is invoked
		/// instead of fixing a string now. Calling this again after any state change is how every
		/// toggle updates the view.
		/// </summary>
		void RefreshButtons()
		{
			var settings = ArenaStars.localSettings;
			
			OptionsTitleLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_options");};
			
			// A dim cover marks a disabled toggle: it is active when the setting is off and hidden
			// when it is on.
			SoundButtonInnerDim_Transform.gameObject.SetActive(!settings.soundEnabled);
			MusicButtonInnerDim_Transform.gameObject.SetActive(!settings.musicEnabled);

			// Same sprite naming as LocalizationChanged, so the icon is also correct on an opening
			// that comes without a language change.
			string name = string.Format("LanguageUI_{0}Icon", TinyLoc.currentLanguage);
			LanguageButtonIcon_UISprite.spriteName = name;
			
			HelpButtonLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_help_and_support"); };
			TermsOfServiceButtonLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_terms_of_service"); };
			
			FacebookLoginLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_facebook"); };
			GooglePlayLoginLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_google_play_login"); };

			// Exactly one of the On and Off variants is active, chosen by the single connection
			// flag.
			GooglePlayButtonOn_Transform.gameObject.SetActive(PlayerManager.IsConnectedWithPlatformAccount);
			GooglePlayButtonOff_Transform.gameObject.SetActive(!PlayerManager.IsConnectedWithPlatformAccount);

			// Set as plain text, not through a localizer, so it stays in the language that was
			// current at this call until the next refresh.
			GooglePlayButtonLabel_UILabel.text = PlayerManager.IsConnectedWithPlatformAccount ? TinyLoc.GetText("ui_connected") :  TinyLoc.GetText("ui_disconnected");

			// Substitutes the player code into the {VALUE} placeholder each time the delegate
			// runs. For example, a template ID {VALUE} with code AB12 gives ID AB12.
			IDLabel_UILabel.localizer = delegate { return TinyLoc.GetText("ui_id").Replace("{VALUE}", PlayerManager.PlayerCode); };

			// The version string is set directly because it needs no translation.
			VersionLabel_UILabel.text = BuildSettings.VersionString;

		}
		
		/// <summary>
		/// Music counterpart of ToggleSound: flip, apply, save locally and queue a server save,
		/// then redraw the music dim cover.
		/// </summary>
		void ToggleMusic()
		{
			var settings = ArenaStars.localSettings;
			settings.musicEnabled = !settings.musicEnabled;
			settings.ApplySettings();

			SaveSettings();
			RefreshButtons();
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// This popup reads no content; the argument only goes on to the base.
		/// </summary>
		public override void SetContent(object content = null)
		{
			base.SetContent(content);
		}
		
		/// <summary>
		/// The backdrop fade runs alongside through StartCoroutine, while this coroutine waits for
		/// the panel fade to finish. Tapping the dim backdrop closes the popup only after the panel
		/// is fully in.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInCR(Dim_UISprite, 0.75f));
			
			yield return FadeInCR(PopupOptions_UIPanel, 1f, 0f);
			
			Dim_TinyButton.clickCallback = Close;
			
			yield break;
		}
		
		public override IEnumerator TransOutCR()
		{
			// Detaches the backdrop tap first, so taps during the fade-out cannot call Close
			// again.
			Dim_TinyButton.clickCallback = null;
			
			// Restores the overlay only when no follow-up is pending. Otherwise the overlay stays
			// hidden for the follow-up, and prevMask carries on through OnClosed and
			// callbackPrevMask.
			if (onPopupClosed == null)
			{
				GAME.ShowOverlayBits(prevMask);
			}

			// Both fades start together, and the coroutine ends once the panel reaches 0.
			StartCoroutine(FadeOutCR(Dim_UISprite, 0f));
			
			yield return FadeOutCR(PopupOptions_UIPanel, 0f);
			
			yield break;
		}
	}
}
