using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The first screen: a loading message that the start-up steps change as they go. On the
	/// first run it picks the device's language before any text is shown.
	/// </summary>
	public class ScreenLoading : UIBase
	{
		public static ScreenLoading instance;

		[NonSerialized] public ScreenLoading ScreenLoading_ScreenLoading;
		[NonSerialized] public TinyLabel LoadingLabel_TinyLabel;
		[NonSerialized] public Transform ScreenLoading_Transform;
		[NonSerialized] public Transform LoadingLabel_Transform;
		[NonSerialized] public Transform LoadingDots_Transform;
		[NonSerialized] public UILabel LoadingLabel_UILabel;
		[NonSerialized] public UIPanel ScreenLoading_UIPanel;
		[NonSerialized] public UISprite LoadingDots_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref ScreenLoading_ScreenLoading, "ScreenLoading_ScreenLoading", dic );
			InstaFinderUtils.Set( ref LoadingLabel_TinyLabel, "LoadingLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref ScreenLoading_Transform, "ScreenLoading_Transform", dic );
			InstaFinderUtils.Set( ref LoadingLabel_Transform, "LoadingLabel_Transform", dic );
			InstaFinderUtils.Set( ref LoadingDots_Transform, "LoadingDots_Transform", dic );
			InstaFinderUtils.Set( ref LoadingLabel_UILabel, "LoadingLabel_UILabel", dic );
			InstaFinderUtils.Set( ref ScreenLoading_UIPanel, "ScreenLoading_UIPanel", dic );
			InstaFinderUtils.Set( ref LoadingDots_UISprite, "LoadingDots_UISprite", dic );

			instance = this;
			languageSelected = false;
			ShowLoadingLabels( false );
		}

		/// <summary>
		/// Set once the language for the first run has been chosen.
		/// </summary>
		[NonSerialized] public bool languageSelected;


		/// <summary>
		/// Takes the device's language when the game has it, English otherwise, loads it and
		/// keeps it as the player's choice; then the loading labels show.
		/// </summary>
		public void DetectLanguage()
		{
			eTinyLocLanguage language = LanguageForDevice( Application.systemLanguage.ToString() );

			TinyLoc.LoadLanguage( language, true );
			ArenaStars.localSettings.language = language;
			ArenaStars.localSettings.initialLanguageSelected = true;
			ArenaStars.SaveSettingsLocally();

			languageSelected = true;
			ShowLoadingLabels( true );
		}

		/// <summary>
		/// The game's language named like the device's one, English when the game has none.
		/// </summary>
		public static eTinyLocLanguage LanguageForDevice( string deviceLanguage )
		{
			eTinyLocLanguage language;
			if( !string.IsNullOrEmpty( deviceLanguage ) && Enum.TryParse( deviceLanguage, true, out language ) && Enum.IsDefined( typeof( eTinyLocLanguage ), language ) )
			{
				return language;
			}
			return eTinyLocLanguage.English;
		}

		public void ShowLoadingLabels( bool show )
		{
			LoadingLabel_Transform.SetActive( show );
			LoadingDots_Transform.SetActive( show );
		}

		public void SetLoadingMessage( string message )
		{
			LoadingLabel_UILabel.text = message;
		}

		public override void Cleanup()
		{
			if( instance == this )
			{
				instance = null;
			}
			base.Cleanup();
		}

		public override IEnumerator TransInCR()
		{
			yield return FadeInCR( ScreenLoading_UIPanel, 1f, 0f );
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutCR( ScreenLoading_UIPanel, 0f );
		}
	}
}
