/*
 * Runs a yes/no popup whose title and question come from the localization keys for full chest
 * slots. Awake caches child components by name. Init sizes the dim backdrop, attaches localizer
 * delegates, resets the clickedYes and clickedNo flags, and wires yes to ClickedYes while no and
 * the dim backdrop both go to ClickedNo. Each click handler records its answer and closes.
 * TransInCR fades the dim to 0.9 while the window moves in. TransOutCR detaches the buttons and
 * restores the HUD; only after the window has moved out does it act on a yes, by hiding
 * ScreenOverlay for 0.5 and calling InnerScreenHome.instance.StartSearching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class PopupChestsFull : UIBase
	{
		/// <summary>
		/// Child component references, none serialized by Unity, each filled in Awake under a key
		/// identical to the field's own name.
		/// </summary>
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D yesButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D noButton_BoxCollider2D;
		[NonSerialized] public PopupChestsFull PopupChestsFull_PopupChestsFull;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton yesButton_TinyButton;
		[NonSerialized] public TinyButton noButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public TinyLabel questionLabel_TinyLabel;
		[NonSerialized] public TinyLabel yesButtonLabel_TinyLabel;
		[NonSerialized] public TinyLabel noButtonLabel_TinyLabel;
		[NonSerialized] public Transform PopupChestsFull_Transform;
		[NonSerialized] public Transform Dim_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform titleBacking_Transform;
		[NonSerialized] public Transform titleLabel_Transform;
		[NonSerialized] public Transform ChestIcon_Transform;
		[NonSerialized] public Transform CrossedOutIcon_Transform;
		[NonSerialized] public Transform questionLabel_Transform;
		[NonSerialized] public Transform yesButton_Transform;
		[NonSerialized] public Transform yesButtonBorder_Transform;
		[NonSerialized] public Transform yesButtonBorderLight_Transform;
		[NonSerialized] public Transform yesButtonLabel_Transform;
		[NonSerialized] public Transform noButton_Transform;
		[NonSerialized] public Transform noButtonBorder_Transform;
		[NonSerialized] public Transform noButtonBorderLight_Transform;
		[NonSerialized] public Transform noButtonLabel_Transform;
		[NonSerialized] public Transform windowContainer_Transform;
		[NonSerialized] public Transform blackBacking_Transform;
		[NonSerialized] public Transform lightOutline_Transform;
		[NonSerialized] public Transform lightBacking_Transform;
		[NonSerialized] public Transform fill_Transform;
		[NonSerialized] public Transform fillBacking_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel questionLabel_UILabel;
		[NonSerialized] public UILabel yesButtonLabel_UILabel;
		[NonSerialized] public UILabel noButtonLabel_UILabel;
		[NonSerialized] public UIPanel PopupChestsFull_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite titleBacking_UISprite;
		[NonSerialized] public UISprite ChestIcon_UISprite;
		[NonSerialized] public UISprite CrossedOutIcon_UISprite;
		[NonSerialized] public UISprite yesButton_UISprite;
		[NonSerialized] public UISprite yesButtonBorder_UISprite;
		[NonSerialized] public UISprite yesButtonBorderLight_UISprite;
		[NonSerialized] public UISprite noButton_UISprite;
		[NonSerialized] public UISprite noButtonBorder_UISprite;
		[NonSerialized] public UISprite noButtonBorderLight_UISprite;
		[NonSerialized] public UISprite blackBacking_UISprite;
		[NonSerialized] public UISprite lightBacking_UISprite;
		[NonSerialized] public UISprite fillBacking_UISprite;


		/// <summary>
		/// Same lookup pattern as PopupChestRush.Awake: one name-keyed dictionary built from this
		/// object, then one Set call per cached field with the matching key.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> dic;
			this.gameObject.Dic( out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref yesButton_BoxCollider2D, "yesButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref noButton_BoxCollider2D, "noButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupChestsFull_PopupChestsFull, "PopupChestsFull_PopupChestsFull", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref yesButton_TinyButton, "yesButton_TinyButton", dic );
			InstaFinderUtils.Set( ref noButton_TinyButton, "noButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref questionLabel_TinyLabel, "questionLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref yesButtonLabel_TinyLabel, "yesButtonLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref noButtonLabel_TinyLabel, "noButtonLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupChestsFull_Transform, "PopupChestsFull_Transform", dic );
			InstaFinderUtils.Set( ref Dim_Transform, "Dim_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref titleBacking_Transform, "titleBacking_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_Transform, "titleLabel_Transform", dic );
			InstaFinderUtils.Set( ref ChestIcon_Transform, "ChestIcon_Transform", dic );
			InstaFinderUtils.Set( ref CrossedOutIcon_Transform, "CrossedOutIcon_Transform", dic );
			InstaFinderUtils.Set( ref questionLabel_Transform, "questionLabel_Transform", dic );
			InstaFinderUtils.Set( ref yesButton_Transform, "yesButton_Transform", dic );
			InstaFinderUtils.Set( ref yesButtonBorder_Transform, "yesButtonBorder_Transform", dic );
			InstaFinderUtils.Set( ref yesButtonBorderLight_Transform, "yesButtonBorderLight_Transform", dic );
			InstaFinderUtils.Set( ref yesButtonLabel_Transform, "yesButtonLabel_Transform", dic );
			InstaFinderUtils.Set( ref noButton_Transform, "noButton_Transform", dic );
			InstaFinderUtils.Set( ref noButtonBorder_Transform, "noButtonBorder_Transform", dic );
			InstaFinderUtils.Set( ref noButtonBorderLight_Transform, "noButtonBorderLight_Transform", dic );
			InstaFinderUtils.Set( ref noButtonLabel_Transform, "noButtonLabel_Transform", dic );
			InstaFinderUtils.Set( ref windowContainer_Transform, "windowContainer_Transform", dic );
			InstaFinderUtils.Set( ref blackBacking_Transform, "blackBacking_Transform", dic );
			InstaFinderUtils.Set( ref lightOutline_Transform, "lightOutline_Transform", dic );
			InstaFinderUtils.Set( ref lightBacking_Transform, "lightBacking_Transform", dic );
			InstaFinderUtils.Set( ref fill_Transform, "fill_Transform", dic );
			InstaFinderUtils.Set( ref fillBacking_Transform, "fillBacking_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref questionLabel_UILabel, "questionLabel_UILabel", dic );
			InstaFinderUtils.Set( ref yesButtonLabel_UILabel, "yesButtonLabel_UILabel", dic );
			InstaFinderUtils.Set( ref noButtonLabel_UILabel, "noButtonLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupChestsFull_UIPanel, "PopupChestsFull_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref titleBacking_UISprite, "titleBacking_UISprite", dic );
			InstaFinderUtils.Set( ref ChestIcon_UISprite, "ChestIcon_UISprite", dic );
			InstaFinderUtils.Set( ref CrossedOutIcon_UISprite, "CrossedOutIcon_UISprite", dic );
			InstaFinderUtils.Set( ref yesButton_UISprite, "yesButton_UISprite", dic );
			InstaFinderUtils.Set( ref yesButtonBorder_UISprite, "yesButtonBorder_UISprite", dic );
			InstaFinderUtils.Set( ref yesButtonBorderLight_UISprite, "yesButtonBorderLight_UISprite", dic );
			InstaFinderUtils.Set( ref noButton_UISprite, "noButton_UISprite", dic );
			InstaFinderUtils.Set( ref noButtonBorder_UISprite, "noButtonBorder_UISprite", dic );
			InstaFinderUtils.Set( ref noButtonBorderLight_UISprite, "noButtonBorderLight_UISprite", dic );
			InstaFinderUtils.Set( ref blackBacking_UISprite, "blackBacking_UISprite", dic );
			InstaFinderUtils.Set( ref lightBacking_UISprite, "lightBacking_UISprite", dic );
			InstaFinderUtils.Set( ref fillBacking_UISprite, "fillBacking_UISprite", dic );
		}
		
		/// <summary>
		/// Answer flags set by the click handlers; within this class TransOutCR reads only
		/// clickedYes, while clickedNo is set and never read here.
		/// </summary>
		public bool clickedYes;
		public bool clickedNo;

		public override void Init()
		{
			base.Init();

			// Sized once in Init, whereas PopupChestRush re-applies the same call on every Tick.
			Dim_UISprite.SetMaxDimensions();

			// The labels get their text through delegates rather than assigned strings, so
			// TinyLoc.GetText runs whenever a label invokes its localizer.
			titleLabel_UILabel.localizer = delegate
			{
				return TinyLoc.GetText( "ui_popup_chest_slots_full_title" );
			};
			questionLabel_UILabel.localizer = delegate
			{
				return TinyLoc.GetText( "ui_popup_chest_slots_full_message" );
			};

			// The flags are reset before the buttons are rewired; a true left over from an earlier
			// answer would otherwise make TransOutCR start the search again.
			clickedYes = false;
			clickedNo = false;
			noButton_TinyButton.clickCallback = ClickedNo;
			yesButton_TinyButton.clickCallback = ClickedYes;
			// Tapping the dim backdrop counts as No, so dismissing the popup that way never starts
			// the search.
			Dim_TinyButton.clickCallback = ClickedNo;

		}

		/// <summary>
		/// The flag is set before Close so it already holds the answer when the closing transition
		/// reads it.
		/// </summary>
		void ClickedYes()
		{
			clickedYes = true;
			Close();
		}

		/// <summary>
		/// Same pattern as ClickedYes; clickedNo records the answer and triggers nothing extra on
		/// the way out.
		/// </summary>
		void ClickedNo()
		{
			clickedNo = true;
			Close();
		}

		/// <summary>
		/// Tick, Cleanup and SetContent only defer to UIBase; any content passed in is left
		/// entirely to the base class.
		/// </summary>
		public override void Tick( float dt )
		{
			base.Tick( dt );
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		public override void SetContent( object content = null )
		{
			base.SetContent( content );
		}


		public override IEnumerator TransInCR()
		{
			// Requests OverlayElementType.None here, unlike PopupChestRush, which keeps the
			// currencies overlay shown.
			GAME.ShowOverlayBits( OverlayElementType.None );

			// The dim fade runs as a separate coroutine so it overlaps the window's move-in, and
			// the transition ends when MoveInCR ends, whether or not the fade has finished.
			StartCoroutine( FadeInCR( Dim_UISprite, 0.9f ) );
			yield return MoveInCR( Window_Transform );
		}

		public override IEnumerator TransOutCR()
		{
			// Callbacks are removed first so no button can change the flags or call Close again
			// while the window moves out.
			Dim_TinyButton.clickCallback = null;
			noButton_TinyButton.clickCallback = null;
			yesButton_TinyButton.clickCallback = null;
			ScreenMain.ShowMainHudElements();
			// As on the way in, the dim fades in parallel and only the window's move-out is waited
			// on.
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
			// The answer is acted on only after the window has moved out; a No needs nothing
			// further here.
			if( clickedYes )
			{
				// ScreenOverlay is switched off and a delayed function switches it back on after
				// 0.5, while StartSearching runs right away without waiting for that delay.
				ScreenOverlay.instance.transform.SetActive( false );
				MonoBehaviorUtility.DelayedFunction( () => ScreenOverlay.instance.transform.SetActive( true ), 0.5f );
				InnerScreenHome.instance.StartSearching();
			}
		}
    }
}
