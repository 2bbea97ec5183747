/*
 * Shows the help-and-support panel. Awake fills the component fields. Init sets the localized
 * title and creates or reuses a single help-info block in the container, and Cleanup destroys that
 * block. The open transition hides every overlay element and slides the window in; the close
 * transition restores the overlay mask saved in Init. The static handlers need no instance: they
 * open a support email or the community pages through the platform's URL opener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Help and support: a help panel whose buttons mail support or open the community pages.
	/// The handlers are static so the same panel can sit elsewhere (the home info box).
	/// </summary>
	public class PopupHelp : UIBase
	{
		public const string REDDIT_URL = "http://www.studio.example/reddit";
		public const string DISCORD_URL = "http://www.studio.example/discord";

		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public PopupHelp PopupHelp_PopupHelp;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform PopupHelp_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform HelpInfoContainer_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UIPanel PopupHelp_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			// Collects this object's components into a lookup keyed by strings such as
			// "Dim_BoxCollider2D"; each Set below copies the entry with its exact key into a
			// field, so a renamed key leaves that field unset.
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupHelp_PopupHelp, "PopupHelp_PopupHelp", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupHelp_Transform, "PopupHelp_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref HelpInfoContainer_Transform, "HelpInfoContainer_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupHelp_UIPanel, "PopupHelp_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
		}

		CmpHelpInfo _helpInfo;
		OverlayElementType _prevMask;


		public override void Init()
		{
			// Saved here and put back in TransOutCR, because TransInCR hides every overlay element
			// while the panel is open.
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			titleLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_options_help_and_support" );
			// The block is spawned once and reused on later openings until Cleanup nulls it, so
			// reopening does not add copies to the container.
			if( _helpInfo == null )
			{
				_helpInfo = CmpHelpInfo.Spawn( HelpInfoContainer_Transform );
			}
			_helpInfo.SetContent();
			closeButton_TinyButton.clickCallback = Close;
		}

		public override void Cleanup()
		{
			if( _helpInfo != null )
			{
				_helpInfo.Destroy();
				_helpInfo = null;
			}
			base.Cleanup();
		}

		/// <summary>
		/// Opens a mail to support, with the player's id in the subject so support can find the
		/// account.
		/// </summary>
		public static void SupportEmail()
		{
			// The localized subject and the player code are joined with a space and escaped
			// together, so spaces and symbols stay intact inside the mailto query string.
			string subject = Uri.EscapeDataString( TinyLoc.GetText( "ui_support_email_subject" ) + " " + PlayerManager.PlayerCode );
			Application.OpenURL( "mailto:" + DefManager.globalGameDefs.supportEmail + "?subject=" + subject );
		}

		public static void ClickedReddit()
		{
			Application.OpenURL( REDDIT_URL );
		}

		public static void ClickedDiscord()
		{
			Application.OpenURL( DISCORD_URL );
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );
			// Set only after the window has finished moving in, so a tap on the dim during the
			// slide cannot close the panel partway.
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			// Cleared first so another tap on the dim during the slide-out cannot call Close
			// again.
			Dim_TinyButton.clickCallback = null;
			GAME.ShowOverlayBits( _prevMask );
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
