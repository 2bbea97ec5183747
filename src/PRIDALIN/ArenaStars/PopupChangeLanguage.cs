/*
 * Fills a grid with one copy of a hidden template button per value of eTinyLocLanguage, each
 * labelled with the value's name and highlighted when it is the current language. Picking a copy
 * goes through SelectLanguage, which applies the language, runs the optional callback from
 * PopupChangeLanguageContent and closes the popup. The copies are destroyed when the buttons are
 * rebuilt and on Cleanup. ApplyLanguage is static, so a language can be loaded and stored without
 * opening the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Lists the game's languages, one button each, made from a template button. Picking one
	/// loads it, saves it in the settings (locally and to the server) and closes.
	/// </summary>
	public class PopupChangeLanguage : UIBase
	{
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D languageButton_BoxCollider2D;
		[NonSerialized] public PopupChangeLanguage PopupChangeLanguage_PopupChangeLanguage;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyButton languageButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform PopupChangeLanguage_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform languageGrid_Transform;
		[NonSerialized] public Transform languageButton_Transform;
		[NonSerialized] public UIGrid languageGrid_UIGrid;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel languageButton_UILabel;
		[NonSerialized] public UIPanel PopupChangeLanguage_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite languageButton_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref languageButton_BoxCollider2D, "languageButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupChangeLanguage_PopupChangeLanguage, "PopupChangeLanguage_PopupChangeLanguage", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref languageButton_TinyButton, "languageButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupChangeLanguage_Transform, "PopupChangeLanguage_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref languageGrid_Transform, "languageGrid_Transform", dic );
			InstaFinderUtils.Set( ref languageButton_Transform, "languageButton_Transform", dic );
			InstaFinderUtils.Set( ref languageGrid_UIGrid, "languageGrid_UIGrid", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref languageButton_UILabel, "languageButton_UILabel", dic );
			InstaFinderUtils.Set( ref PopupChangeLanguage_UIPanel, "PopupChangeLanguage_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref languageButton_UISprite, "languageButton_UISprite", dic );
		}

		/// <summary>
		/// Null when the popup is opened without a PopupChangeLanguageContent; SelectLanguage then
		/// skips the callback.
		/// </summary>
		PopupChangeLanguageContent _content;
		/// <summary>
		/// Copies made by BuildButtons, destroyed by ClearButtons on each rebuild and on Cleanup.
		/// </summary>
		List<GameObject> _buttons = new List<GameObject>();


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			_content = content as PopupChangeLanguageContent;
		}

		public override void Init()
		{
			base.Init();
			titleLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_options_language" );
			closeButton_TinyButton.clickCallback = Close;
			BuildButtons();
		}

		/// <summary>
		/// One copy of the template button per language, named after it, the current one marked.
		/// </summary>
		void BuildButtons()
		{
			// Earlier copies are destroyed first, so reopening never doubles the list.
			ClearButtons();
			// The template is deactivated before it is copied, so each copy starts inactive and is
			// switched on explicitly below while the template stays hidden.
			languageButton_Transform.SetActive( false );

			// Every value of the enum gets a button, in the order Enum.GetValues returns them,
			// which is ascending by underlying value.
			foreach( eTinyLocLanguage language in Enum.GetValues( typeof( eTinyLocLanguage ) ) )
			{
				GameObject copy = Instantiate( languageButton_Transform.gameObject, languageGrid_Transform );
				copy.name = "language_" + language;
				copy.SetActive( true );

				UILabel label = copy.GetComponent<UILabel>();
				if( label != null )
				{
					label.text = language.ToString();
					// White marks the language loaded now; all others use the disabled color.
					label.color = language == TinyLoc.currentLanguage ? Color.white : Colors.DISABLED_COLOR;
				}
				UISprite icon = copy.GetComponent<UISprite>();
				if( icon != null )
				{
					// The sprite name is built from the enum value's name, so each value needs a
					// sprite named in that LanguageUI_…Icon pattern.
					icon.spriteName = string.Format( "LanguageUI_{0}Icon", language );
				}

				// The click lambda captures this local, so each button selects its own language.
				eTinyLocLanguage picked = language;
				// Unlike the label and sprite, the TinyButton is used without a null check, so the
				// template must carry one.
				copy.GetComponent<TinyButton>().clickCallback = () => SelectLanguage( picked );
				_buttons.Add( copy );
			}
			// Laid out once, after every copy has been added.
			languageGrid_UIGrid.Reposition();
		}

		void ClearButtons()
		{
			for( int i = 0; i < _buttons.Count; i++ )
			{
				Destroy( _buttons[i] );
			}
			_buttons.Clear();
		}

		void SelectLanguage( eTinyLocLanguage language )
		{
			// The language is applied before the callback runs, so the callback already sees the
			// new language.
			ApplyLanguage( language );
			if( _content != null )
			{
				_content.callback.SafeInvoke();
			}
			Close();
		}

		/// <summary>
		/// Loads the language and keeps it as the player's choice, locally and on the server.
		/// </summary>
		public static void ApplyLanguage( eTinyLocLanguage language )
		{
			TinyLoc.LoadLanguage( language, true );
			// The settings are changed before both saves, so the local file and the queued server
			// save carry the same choice; initialLanguageSelected is set on every call.
			ArenaStars.localSettings.language = language;
			ArenaStars.localSettings.initialLanguageSelected = true;
			ArenaStars.SaveSettingsLocally();
			ArenaStars.QueueSaveSettingsToServer();
		}

		public override void Cleanup()
		{
			ClearButtons();
			base.Cleanup();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );
			// Tapping the dim closes the popup only once the window has moved in, and TransOutCR
			// removes that handler before moving out.
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			Dim_TinyButton.clickCallback = null;
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
