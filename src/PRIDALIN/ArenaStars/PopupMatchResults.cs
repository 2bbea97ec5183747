/*
 * Shows how a finished match ended, then waits on the server for what it earned. SetContent stores
 * the match-end data. Init fills in the outcome, the names and the KO counts from that data and
 * the running game, hides the rewards and the continue button, and starts polling. A missing,
 * failed or not-ready answer schedules another poll after RESULTS_RETRY_TIME; the first good
 * answer fills and reveals the rewards and the continue button. Continue sets _leaving, which
 * stops pending polls and ignores repeat taps, then closes the popup and fades to the home screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The end of a match: victory, defeat or draw, each side's KOs, then what the server
	/// granted (trophies, gold, a chest). Continue is offered once the server has answered, and
	/// takes the player back to the home screen.
	/// </summary>
	public class PopupMatchResults : UIBase
	{
		public const float FADE_TIME = 0.3f;
		public const float RESULTS_RETRY_TIME = 1f;

		[NonSerialized] public BoxCollider2D continueButton_BoxCollider2D;
		[NonSerialized] public PopupMatchResults PopupMatchResults_PopupMatchResults;
		[NonSerialized] public TinyButton continueButton_TinyButton;
		[NonSerialized] public TinyLabel resultLabel_TinyLabel;
		[NonSerialized] public Transform PopupMatchResults_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform continueButton_Transform;
		[NonSerialized] public Transform rewardsContainer_Transform;
		[NonSerialized] public Transform chestLabel_Transform;
		[NonSerialized] public UILabel resultLabel_UILabel;
		[NonSerialized] public UILabel ourNameLabel_UILabel;
		[NonSerialized] public UILabel ourKOsLabel_UILabel;
		[NonSerialized] public UILabel theirNameLabel_UILabel;
		[NonSerialized] public UILabel theirKOsLabel_UILabel;
		[NonSerialized] public UILabel trophiesLabel_UILabel;
		[NonSerialized] public UILabel goldLabel_UILabel;
		[NonSerialized] public UILabel chestLabel_UILabel;
		[NonSerialized] public UILabel continueButton_UILabel;
		[NonSerialized] public UIPanel PopupMatchResults_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref continueButton_BoxCollider2D, "continueButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupMatchResults_PopupMatchResults, "PopupMatchResults_PopupMatchResults", dic );
			InstaFinderUtils.Set( ref continueButton_TinyButton, "continueButton_TinyButton", dic );
			InstaFinderUtils.Set( ref resultLabel_TinyLabel, "resultLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupMatchResults_Transform, "PopupMatchResults_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref continueButton_Transform, "continueButton_Transform", dic );
			InstaFinderUtils.Set( ref rewardsContainer_Transform, "rewardsContainer_Transform", dic );
			InstaFinderUtils.Set( ref chestLabel_Transform, "chestLabel_Transform", dic );
			InstaFinderUtils.Set( ref resultLabel_UILabel, "resultLabel_UILabel", dic );
			InstaFinderUtils.Set( ref ourNameLabel_UILabel, "ourNameLabel_UILabel", dic );
			InstaFinderUtils.Set( ref ourKOsLabel_UILabel, "ourKOsLabel_UILabel", dic );
			InstaFinderUtils.Set( ref theirNameLabel_UILabel, "theirNameLabel_UILabel", dic );
			InstaFinderUtils.Set( ref theirKOsLabel_UILabel, "theirKOsLabel_UILabel", dic );
			InstaFinderUtils.Set( ref trophiesLabel_UILabel, "trophiesLabel_UILabel", dic );
			InstaFinderUtils.Set( ref goldLabel_UILabel, "goldLabel_UILabel", dic );
			InstaFinderUtils.Set( ref chestLabel_UILabel, "chestLabel_UILabel", dic );
			InstaFinderUtils.Set( ref continueButton_UILabel, "continueButton_UILabel", dic );
			InstaFinderUtils.Set( ref PopupMatchResults_UIPanel, "PopupMatchResults_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
		}

		MatchUpdate.MatchEndData _results;
		/// <summary>
		/// Set once the player continues; a poll answer that arrives afterwards sees it and stops,
		/// and Continue uses it to ignore repeat taps.
		/// </summary>
		bool _leaving;


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			_results = content as MatchUpdate.MatchEndData;
		}

		public override void Init()
		{
			base.Init();
			_leaving = false;
			// Escape cannot dismiss this popup; the continue button, shown once the rewards
			// arrive, is the only way out.
			closeWithEscape = false;
			continueButton_Transform.SetActive( false );
			rewardsContainer_Transform.SetActive( false );
			continueButton_UILabel.localizer = () => TinyLoc.GetText( "ui_common_continue" );
			continueButton_TinyButton.clickCallback = Continue;

			Game game = Game.instance;
			// With no running game or no player data, the player's team is taken as 0.
			int myTeam = game != null && game.myPlayerData != null ? (int)game.myPlayerData.team : 0;
			// Missing results give -1, which ResultToken reads as a draw.
			int winningTeam = _results != null ? (int)_results.winningTeam : -1;
			resultLabel_UILabel.text = TinyLoc.GetText( ResultToken( winningTeam, myTeam ) );

			if( game != null )
			{
				ourNameLabel_UILabel.text = game.myPlayerData != null ? game.myPlayerData.name : string.Empty;
				theirNameLabel_UILabel.text = game.theirPlayerData != null ? game.theirPlayerData.name : string.Empty;
			}
			if( _results != null )
			{
				// Team0Data need not be the player's side, so its Team is compared with the
				// player's team to decide which count is ours. E.g. myTeam 1 with Team0Data.Team 0
				// puts Team1Data's KOs on our label and Team0Data's on theirs.
				bool team0IsOurs = _results.Team0Data.Team == myTeam;
				ourKOsLabel_UILabel.text = ( team0IsOurs ? _results.Team0Data.HeroKOs : _results.Team1Data.HeroKOs ).ToString();
				theirKOsLabel_UILabel.text = ( team0IsOurs ? _results.Team1Data.HeroKOs : _results.Team0Data.HeroKOs ).ToString();
			}

			RequestResults();
		}

		/// <summary>
		/// The text token of the outcome: a winning team of -1 is a draw.
		/// </summary>
		public static string ResultToken( int winningTeam, int myTeam )
		{
			if( winningTeam == -1 )
				return "ui_battle_draw";

			return winningTeam == myTeam ? "ui_screen_game_victory" : "ui_screen_game_defeat";
		}

		/// <summary>
		/// Asks the server what the match earned; while it is not ready yet, asks again a moment
		/// later.
		/// </summary>
		void RequestResults()
		{
			// Read again on every request and captured by its callback; ShowRewards subtracts it
			// from the server's new trophy total.
			long trophiesBefore = (long)Game.instance.myPlayerData.trophies;
			PlayerDataMediator.CheckMatchResults( ( MatchResultsResponse response ) =>
			{
				// An answer arriving after the player has continued is dropped, and no retry is
				// scheduled.
				if( _leaving )
					return;

				if( response == null || !response.success || response.notReady )
				{
					// There is no retry limit: polling repeats every RESULTS_RETRY_TIME seconds
					// until a successful, ready answer arrives or _leaving is set.
					MonoBehaviorUtility.DelayedFunction( RequestResults, RESULTS_RETRY_TIME );
					return;
				}

				ShowRewards( response, trophiesBefore );
			} );
		}

		void ShowRewards( MatchResultsResponse response, long trophiesBefore )
		{
			// Only a positive change gets a "+" prefix. E.g. 1200 before and 1230 after gives a
			// change of 30, shown with "+"; a change of 0 gets no prefix.
			long trophyChange = response.newTrophyAmount - trophiesBefore;
			trophiesLabel_UILabel.text = ( trophyChange > 0 ? "+" : string.Empty ) + trophyChange.ToCommaString();
			goldLabel_UILabel.text = "+" + response.softCurrency.ToCommaString();
			// A newChestId of -1 means no chest was granted, so the chest line stays hidden.
			chestLabel_Transform.SetActive( response.newChestId != -1 );
			chestLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_match_result_new_chest" );

			rewardsContainer_Transform.SetActive( true );
			continueButton_Transform.SetActive( true );
			TinyCR.Pop( rewardsContainer_Transform );
			ScreenOverlay.instance.RefreshPlayerDataUI();
		}

		void Continue()
		{
			if( _leaving )
				return;

			_leaving = true;
			// Cleared together with the flag, so the button cannot fire again while the popup
			// closes.
			continueButton_TinyButton.clickCallback = null;
			Close();
			// Started on GAME rather than on this popup, which is closing.
			GAME.RunCR( GoToMainMenu( eMainSelectionType.Home ) );
		}

		/// <summary>
		/// Leaves the match for the main screen on the given tab, behind a white fade.
		/// </summary>
		public static IEnumerator GoToMainMenu( eMainSelectionType startingScreen )
		{
			// Fades to opaque white over FADE_TIME and swaps the game for the main screen while
			// the screen is covered, then fades back. timeScale is set to 1 first, so the main
			// screen runs at normal speed whatever the match left it at.
			yield return ScreenOverlay.instance.FadeOverlayCR( Color.white, 0f, 1f, FADE_TIME );
			Time.timeScale = 1f;
			ArenaStars.instance.CleanupGame();
			ArenaStars.instance.ShowMainScreen( startingScreen );
			yield return ScreenOverlay.instance.FadeOverlayCR( Color.white, 1f, 0f, FADE_TIME );
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
