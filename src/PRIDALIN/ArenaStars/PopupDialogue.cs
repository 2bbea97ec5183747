/*
 * Shows a one-button message whose title, text, button label and visible controls all come from a
 * PopupDialogueContent, or from a default one when none is given. SetContent fills the labels and
 * handlers. ClickedButton and TransOutCR both go through RunCallback, where the _callbackRan flag
 * lets the button callback run at most once per SetContent. Closing with Escape is switched
 * through the base closeWithEscape field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A message with a title and one button. The button's callback runs once: on the button,
	/// or, when the popup is closed another way, as it closes. Whether the button, the close
	/// button and Escape are offered comes from the content.
	/// </summary>
	public class PopupDialogue : UIBase
	{
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D okButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public PopupDialogue PopupDialogue_PopupDialogue;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton okButton_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public TinyLabel messageLabel_TinyLabel;
		[NonSerialized] public TinyLabel okButtonLabel_TinyLabel;
		[NonSerialized] public Transform PopupDialogue_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform okButton_Transform;
		[NonSerialized] public Transform closeButton_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel messageLabel_UILabel;
		[NonSerialized] public UILabel okButtonLabel_UILabel;
		[NonSerialized] public UIPanel PopupDialogue_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite okButton_UISprite;
		[NonSerialized] public UISprite closeButton_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref okButton_BoxCollider2D, "okButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupDialogue_PopupDialogue, "PopupDialogue_PopupDialogue", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref okButton_TinyButton, "okButton_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref messageLabel_TinyLabel, "messageLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref okButtonLabel_TinyLabel, "okButtonLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupDialogue_Transform, "PopupDialogue_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref okButton_Transform, "okButton_Transform", dic );
			InstaFinderUtils.Set( ref closeButton_Transform, "closeButton_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref messageLabel_UILabel, "messageLabel_UILabel", dic );
			InstaFinderUtils.Set( ref okButtonLabel_UILabel, "okButtonLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupDialogue_UIPanel, "PopupDialogue_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref okButton_UISprite, "okButton_UISprite", dic );
			InstaFinderUtils.Set( ref closeButton_UISprite, "closeButton_UISprite", dic );
		}

		PopupDialogueContent _content;
		/// <summary>
		/// Reset by SetContent; true once the button callback has run for the current content.
		/// </summary>
		bool _callbackRan;


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			// A null or mistyped content becomes a default one, so after SetContent the later
			// reads of _content never see null.
			_content = content as PopupDialogueContent ?? new PopupDialogueContent();
			_callbackRan = false;

			titleLabel_UILabel.text = _content.title ?? string.Empty;
			messageLabel_UILabel.text = _content.message ?? string.Empty;
			// An empty or null button text falls back to the localized ui_common_ok text.
			okButtonLabel_UILabel.text = string.IsNullOrEmpty( _content.buttonText ) ? TinyLoc.GetText( "ui_common_ok" ) : _content.buttonText;

			okButton_Transform.SetActive( _content.showButton );
			closeButton_Transform.SetActive( _content.showCloseButton );
			closeWithEscape = _content.canCloseWithEscape;

			okButton_TinyButton.clickCallback = ClickedButton;
			// The close button closes the popup only when it is shown; otherwise it gets no
			// handler.
			closeButton_TinyButton.clickCallback = _content.showCloseButton ? (Action)Close : null;
			// The dim stays inert until TransInCR, which may attach Close.
			Dim_TinyButton.clickCallback = null;
		}

		void ClickedButton()
		{
			RunCallback();

			// When closeAfterClick is false, the popup stays open and the button stays wired, but
			// the guard in RunCallback makes later presses do nothing.
			if( _content.closeAfterClick )
			{
				Close();
			}
		}

		void RunCallback()
		{
			// With closeAfterClick true, ClickedButton runs the callback and sets the flag, and
			// Close leads to TransOutCR, whose call returns here, so the callback runs once.
			if( _callbackRan )
				return;

			_callbackRan = true;
			_content.buttonCallback.SafeInvoke();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );

			// Tapping outside counts as the close button, and only where one is offered.
			if( _content != null && _content.showCloseButton )
			{
				Dim_TinyButton.clickCallback = Close;
			}
		}

		public override IEnumerator TransOutCR()
		{
			// All handlers are removed first, so no tap during the move-out can close again or
			// rerun anything.
			Dim_TinyButton.clickCallback = null;
			okButton_TinyButton.clickCallback = null;
			closeButton_TinyButton.clickCallback = null;

			// Closing without the button still answers the dialog, so a caller waiting on the
			// callback (a retry, an overlay to restore) is not left waiting.
			if( _content != null )
			{
				RunCallback();
			}

			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
