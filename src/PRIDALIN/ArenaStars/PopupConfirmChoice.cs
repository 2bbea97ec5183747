/*
 * A yes/no confirmation popup: Awake looks up the prefab's components into the fields below,
 * SetContent turns a YesNoContent into button callbacks and label text, and the two transition
 * coroutines fade the popup in and out. Init saves the screen overlay mask that was in effect and
 * hides the overlay, and TransOutCR puts that saved mask back, optionally with the back button and
 * profile bits cleared as the content asks. Init therefore has to run before TransOutCR, or
 * prevMask holds nothing useful to restore. The _content field is the state that SetContent shares
 * with TransOutCR.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using TinyTools;
namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// PopupConfirmChoice
    /// </summary>
    public class PopupConfirmChoice : UIBase
    {

		#region InstaFinderCode 
		/// <summary>
		/// InstaFinderCode to import content from a prefab
		/// </summary>
		[System.NonSerialized] 
		public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D exitButtonBacking_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D yesButton_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D noButton_BoxCollider2D;
		[System.NonSerialized] 
		public  PopupConfirmChoice PopupConfirmChoice_PopupConfirmChoice;
		[System.NonSerialized] 
		public  TinyButton Dim_TinyButton;
		[System.NonSerialized] 
		public  TinyButton exitButtonBacking_TinyButton;
		[System.NonSerialized] 
		public  TinyButton yesButton_TinyButton;
		[System.NonSerialized] 
		public  TinyButton noButton_TinyButton;
		[System.NonSerialized] 
		public  TinyLabel titleLabel_TinyLabel;
		[System.NonSerialized] 
		public  TinyLabel questionLabel_TinyLabel;
		[System.NonSerialized] 
		public  TinyLabel yesButtonLabel_TinyLabel;
		[System.NonSerialized] 
		public  TinyLabel noButtonLabel_TinyLabel;
		[System.NonSerialized] 
		public  UnityEngine.Transform PopupConfirmChoice_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform Dim_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform exitButtonBacking_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform exitButton_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform exitIcon_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform confirmContainer_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform titleLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform questionLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButton_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonBorder_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonBorderLight_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform noButton_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform noButtonBorder_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform noButtonBorderLight_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform noButtonLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform windowContainer_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform blackBacking_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform lightOutline_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform lightBacking_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform fill_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform fillBacking_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform upperContainer_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform upperBlackBacking_Transform;
		[System.NonSerialized] 
		public  UILabel titleLabel_UILabel;
		[System.NonSerialized] 
		public  UILabel questionLabel_UILabel;
		[System.NonSerialized] 
		public  UILabel yesButtonLabel_UILabel;
		[System.NonSerialized] 
		public  UILabel noButtonLabel_UILabel;
		[System.NonSerialized] 
		public  UIPanel PopupConfirmChoice_UIPanel;
		[System.NonSerialized] 
		public  UISprite Dim_UISprite;
		[System.NonSerialized] 
		public  UISprite exitButtonBacking_UISprite;
		[System.NonSerialized] 
		public  UISprite exitButton_UISprite;
		[System.NonSerialized] 
		public  UISprite exitIcon_UISprite;
		[System.NonSerialized] 
		public  UISprite yesButton_UISprite;
		[System.NonSerialized] 
		public  UISprite yesButtonBorder_UISprite;
		[System.NonSerialized] 
		public  UISprite yesButtonBorderLight_UISprite;
		[System.NonSerialized] 
		public  UISprite noButton_UISprite;
		[System.NonSerialized] 
		public  UISprite noButtonBorder_UISprite;
		[System.NonSerialized] 
		public  UISprite noButtonBorderLight_UISprite;
		[System.NonSerialized] 
		public  UISprite blackBacking_UISprite;
		[System.NonSerialized] 
		public  UISprite lightBacking_UISprite;
		[System.NonSerialized] 
		public  UISprite fillBacking_UISprite;
		[System.NonSerialized] 
		public  UISprite upperBlackBacking_UISprite;
		public void Awake()
		{
			// InstaFinderUtils.Dic fills dic once from this gameObject, and every Set call below
			// reads from that same dictionary using a key string that repeats the field's own
			// name, so a renamed field or key has to be changed in both places.
			Dictionary<string, UnityEngine.Component> dic; InstaFinderUtils.Dic(gameObject, out dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref Dim_BoxCollider2D,  "Dim_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref exitButtonBacking_BoxCollider2D,  "exitButtonBacking_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref yesButton_BoxCollider2D,  "yesButton_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref noButton_BoxCollider2D,  "noButton_BoxCollider2D",dic);
			InstaFinderUtils.Set<PopupConfirmChoice>(ref PopupConfirmChoice_PopupConfirmChoice,  "PopupConfirmChoice_PopupConfirmChoice",dic);
			InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton,  "Dim_TinyButton",dic);
			InstaFinderUtils.Set<TinyButton>(ref exitButtonBacking_TinyButton,  "exitButtonBacking_TinyButton",dic);
			InstaFinderUtils.Set<TinyButton>(ref yesButton_TinyButton,  "yesButton_TinyButton",dic);
			InstaFinderUtils.Set<TinyButton>(ref noButton_TinyButton,  "noButton_TinyButton",dic);
			InstaFinderUtils.Set<TinyLabel>(ref titleLabel_TinyLabel,  "titleLabel_TinyLabel",dic);
			InstaFinderUtils.Set<TinyLabel>(ref questionLabel_TinyLabel,  "questionLabel_TinyLabel",dic);
			InstaFinderUtils.Set<TinyLabel>(ref yesButtonLabel_TinyLabel,  "yesButtonLabel_TinyLabel",dic);
			InstaFinderUtils.Set<TinyLabel>(ref noButtonLabel_TinyLabel,  "noButtonLabel_TinyLabel",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref PopupConfirmChoice_Transform,  "PopupConfirmChoice_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref Dim_Transform,  "Dim_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref exitButtonBacking_Transform,  "exitButtonBacking_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref exitButton_Transform,  "exitButton_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref exitIcon_Transform,  "exitIcon_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref confirmContainer_Transform,  "confirmContainer_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref titleLabel_Transform,  "titleLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref questionLabel_Transform,  "questionLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButton_Transform,  "yesButton_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonBorder_Transform,  "yesButtonBorder_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonBorderLight_Transform,  "yesButtonBorderLight_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonLabel_Transform,  "yesButtonLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref noButton_Transform,  "noButton_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref noButtonBorder_Transform,  "noButtonBorder_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref noButtonBorderLight_Transform,  "noButtonBorderLight_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref noButtonLabel_Transform,  "noButtonLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref windowContainer_Transform,  "windowContainer_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref blackBacking_Transform,  "blackBacking_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref lightOutline_Transform,  "lightOutline_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref lightBacking_Transform,  "lightBacking_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref fill_Transform,  "fill_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref fillBacking_Transform,  "fillBacking_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref upperContainer_Transform,  "upperContainer_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref upperBlackBacking_Transform,  "upperBlackBacking_Transform",dic);
			InstaFinderUtils.Set<UILabel>(ref titleLabel_UILabel,  "titleLabel_UILabel",dic);
			InstaFinderUtils.Set<UILabel>(ref questionLabel_UILabel,  "questionLabel_UILabel",dic);
			InstaFinderUtils.Set<UILabel>(ref yesButtonLabel_UILabel,  "yesButtonLabel_UILabel",dic);
			InstaFinderUtils.Set<UILabel>(ref noButtonLabel_UILabel,  "noButtonLabel_UILabel",dic);
			InstaFinderUtils.Set<UIPanel>(ref PopupConfirmChoice_UIPanel,  "PopupConfirmChoice_UIPanel",dic);
			InstaFinderUtils.Set<UISprite>(ref Dim_UISprite,  "Dim_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref exitButtonBacking_UISprite,  "exitButtonBacking_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref exitButton_UISprite,  "exitButton_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite,  "exitIcon_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref yesButton_UISprite,  "yesButton_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorder_UISprite,  "yesButtonBorder_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorderLight_UISprite,  "yesButtonBorderLight_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref noButton_UISprite,  "noButton_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref noButtonBorder_UISprite,  "noButtonBorder_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref noButtonBorderLight_UISprite,  "noButtonBorderLight_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref blackBacking_UISprite,  "blackBacking_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref lightBacking_UISprite,  "lightBacking_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref fillBacking_UISprite,  "fillBacking_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref upperBlackBacking_UISprite,  "upperBlackBacking_UISprite",dic);

            // A clickSoundId of 0 counts as "no sound chosen", so only an exit button left at 0
            // gets the close-window sound, and any nonzero id already set on the prefab is kept.
            if (exitButtonBacking_TinyButton.clickSoundId == 0)
                exitButtonBacking_TinyButton.clickSoundId = (int)GameDefinition.closeWindowSoundEffect;
		}	
		#endregion

        /// <summary>
        /// Written in Init and read back in TransOutCR, where it is the mask that gets restored
        /// when the popup closes.
        /// </summary>
        public OverlayElementType prevMask;
        public override void Init()
        {
            base.Init();
			// This is read before the ShowOverlayBits call below, so the saved value is the mask
			// that was showing when the popup opened rather than the cleared one.
			prevMask = ScreenOverlay.currentMask;
			// Passing None hides every overlay element while the popup is open; they come back in
			// TransOutCR.
			GAME.ShowOverlayBits(OverlayElementType.None);
        }

        /// <summary>
        /// Adds nothing beyond the base class tick.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        /// <summary>
        /// Adds nothing beyond the base class cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// Stays null whenever SetContent receives anything that is not a YesNoContent, and
        /// TransOutCR checks for that null before using the mask flags.
        /// </summary>
        YesNoContent _content;
		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			// This is cleared on every call, so content from an earlier SetContent can't leak into
			// this one's callbacks or into the mask removals in TransOutCR.
			this._content = null;
            // These are the defaults for content that is not YesNoContent: No and a tap on the dim
            // close the popup with no callback, and Yes is set to null on the next line.
            noButton_TinyButton.clickCallback = this.Close;
			Dim_TinyButton.clickCallback = this.Close;

			 yesButton_TinyButton.clickCallback = null;
            if (content is YesNoContent)
            {

                this._content = content as YesNoContent;

				// Close runs first and the caller's callback second; yesCallback is called
				// directly, while the other buttons call noCallback through SafeInvoke.
				this.yesButton_TinyButton.clickCallback = delegate
                {
					Close ();
					this._content.yesCallback();
				};
				// Replaces the plain Close default set above, so for YesNoContent the No button
				// also runs noCallback after closing.
				this.noButton_TinyButton.clickCallback = delegate {
					Close ();
					this._content.noCallback.SafeInvoke();
				};
                // When tapDimToClose is false, this delegate does nothing, so a tap on the dim no
                // longer closes the popup as the earlier default did.
                Dim_TinyButton.clickCallback = delegate {
					if(this._content.tapDimToClose)                {
						Close ();
						this._content.noCallback.SafeInvoke();
                    }
                };

                // The exit button acts exactly like No: it closes the popup and then runs
                // noCallback.
                exitButtonBacking_TinyButton.clickCallback = delegate {

                    Close();
                    this._content.noCallback.SafeInvoke();
                };

                 // The content decides whether the exit button is shown at all; its callback above
                 // is set either way.
                 exitButtonBacking_Transform.SetActive(this._content.showExitButton);

                questionLabel_UILabel.text = this._content.message;
                titleLabel_UILabel.text = this._content.title;
				// A null or empty custom label falls back to the localized text. For example, yes
				// = "" gives TinyLoc.GetText("generic_yes"), and yes = "Buy" shows "Buy".
				yesButtonLabel_UILabel.text = this._content.yes.IsNullOrEmpty() ? TinyLoc.GetText("generic_yes") : this._content.yes;
				noButtonLabel_UILabel.text = this._content.no.IsNullOrEmpty() ? TinyLoc.GetText("generic_no") : this._content.no;
            }

        }

        public override IEnumerator TransInCR()
        {
			// The dim fade is started as its own coroutine with 0.75f as its second argument, so
			// it runs next to the panel fade and is not waited on.
			StartCoroutine (FadeInCR (this.Dim_UISprite, 0.75f));

            // The transition counts as finished when the panel fade ends, whatever state the dim
            // fade is in.
            yield return (FadeInCR(this.PopupConfirmChoice_UIPanel));
        }

        public override IEnumerator TransOutCR()
        {
            // With no YesNoContent, the saved mask is restored unchanged.
            if(_content!=null )
            {
				// Only the named bit is cleared. For example, a saved mask of BackButton | Profile
				// with removeBackButtonMask set becomes Profile alone, and clearing a bit that was
				// not set leaves the mask as it was.
				if (this._content.removeBackButtonMask)
					this.prevMask &= ~OverlayElementType.BackButton;
				if (this._content.removeProfileMask)
					this.prevMask &= ~OverlayElementType.Profile;
            }
			// The overlay is restored before the fades start, so it reappears while the popup is
			// still fading out.
			GAME.ShowOverlayBits (this.prevMask);
			// As in TransInCR, the dim fade runs on its own and only the panel fade below is
			// awaited.
			StartCoroutine (FadeOutCR (Dim_UISprite));
            yield return (FadeOutCR(PopupConfirmChoice_UIPanel));
        }
    }
}
