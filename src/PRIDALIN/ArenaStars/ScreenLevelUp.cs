/*
 * Plays a level-up sequence for a card, then waits for a tap to dismiss it. SetContent stores a
 * LevelUpContent. Init raises the static flag, blocks escape and the dim, and fills the labels
 * with the old values, including up to four stat rows. After the fade-in, LevelUpCR frames the
 * prop and plays its cheer. It then sets the new level, counts the card count and each stat up to
 * their final values, and shows the XP before closing is allowed. The fade-out restores the saved
 * overlay mask, lowers the flag and invokes onClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Celebrates a card's new level: the camera frames the unit, which cheers, while the level,
	/// the card count and each stat count up to their new values and the XP won is shown. A tap
	/// once it has played closes it.
	/// </summary>
	public class ScreenLevelUp : UIBase
	{
		/// <summary>
		/// True from the moment the screen opens until it has closed; other screens keep their
		/// props and controls still meanwhile.
		/// </summary>
		public static bool inLevelUpSequence;

		/// <summary>
		/// Matches the four numbered row fields gathered in Awake; any stats beyond this count are
		/// not shown.
		/// </summary>
		public const int STAT_ROWS = 4;
		public const float COUNT_TIME = 0.6f;
		public const float STAT_STAGGER_TIME = 0.15f;

		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public ScreenLevelUp ScreenLevelUp_ScreenLevelUp;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public Transform ScreenLevelUp_Transform;
		[NonSerialized] public Transform levelLabel_Transform;
		[NonSerialized] public Transform tapToContinue_Transform;
		[NonSerialized] public Transform statRow0_Transform;
		[NonSerialized] public Transform statRow1_Transform;
		[NonSerialized] public Transform statRow2_Transform;
		[NonSerialized] public Transform statRow3_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel cardNameLabel_UILabel;
		[NonSerialized] public UILabel levelLabel_UILabel;
		[NonSerialized] public UILabel cardCountLabel_UILabel;
		[NonSerialized] public UILabel xpLabel_UILabel;
		[NonSerialized] public UILabel tapToContinue_UILabel;
		[NonSerialized] public UILabel statRow0_UILabel;
		[NonSerialized] public UILabel statRow1_UILabel;
		[NonSerialized] public UILabel statRow2_UILabel;
		[NonSerialized] public UILabel statRow3_UILabel;
		[NonSerialized] public UILabel statRow0Increase_UILabel;
		[NonSerialized] public UILabel statRow1Increase_UILabel;
		[NonSerialized] public UILabel statRow2Increase_UILabel;
		[NonSerialized] public UILabel statRow3Increase_UILabel;
		[NonSerialized] public UIPanel ScreenLevelUp_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite cardCountFill_UISprite;
		[NonSerialized] public UISprite statRow0_UISprite;
		[NonSerialized] public UISprite statRow1_UISprite;
		[NonSerialized] public UISprite statRow2_UISprite;
		[NonSerialized] public UISprite statRow3_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref ScreenLevelUp_ScreenLevelUp, "ScreenLevelUp_ScreenLevelUp", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref ScreenLevelUp_Transform, "ScreenLevelUp_Transform", dic );
			InstaFinderUtils.Set( ref levelLabel_Transform, "levelLabel_Transform", dic );
			InstaFinderUtils.Set( ref tapToContinue_Transform, "tapToContinue_Transform", dic );
			InstaFinderUtils.Set( ref statRow0_Transform, "statRow0_Transform", dic );
			InstaFinderUtils.Set( ref statRow1_Transform, "statRow1_Transform", dic );
			InstaFinderUtils.Set( ref statRow2_Transform, "statRow2_Transform", dic );
			InstaFinderUtils.Set( ref statRow3_Transform, "statRow3_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref cardNameLabel_UILabel, "cardNameLabel_UILabel", dic );
			InstaFinderUtils.Set( ref levelLabel_UILabel, "levelLabel_UILabel", dic );
			InstaFinderUtils.Set( ref cardCountLabel_UILabel, "cardCountLabel_UILabel", dic );
			InstaFinderUtils.Set( ref xpLabel_UILabel, "xpLabel_UILabel", dic );
			InstaFinderUtils.Set( ref tapToContinue_UILabel, "tapToContinue_UILabel", dic );
			InstaFinderUtils.Set( ref statRow0_UILabel, "statRow0_UILabel", dic );
			InstaFinderUtils.Set( ref statRow1_UILabel, "statRow1_UILabel", dic );
			InstaFinderUtils.Set( ref statRow2_UILabel, "statRow2_UILabel", dic );
			InstaFinderUtils.Set( ref statRow3_UILabel, "statRow3_UILabel", dic );
			InstaFinderUtils.Set( ref statRow0Increase_UILabel, "statRow0Increase_UILabel", dic );
			InstaFinderUtils.Set( ref statRow1Increase_UILabel, "statRow1Increase_UILabel", dic );
			InstaFinderUtils.Set( ref statRow2Increase_UILabel, "statRow2Increase_UILabel", dic );
			InstaFinderUtils.Set( ref statRow3Increase_UILabel, "statRow3Increase_UILabel", dic );
			InstaFinderUtils.Set( ref ScreenLevelUp_UIPanel, "ScreenLevelUp_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref cardCountFill_UISprite, "cardCountFill_UISprite", dic );
			InstaFinderUtils.Set( ref statRow0_UISprite, "statRow0_UISprite", dic );
			InstaFinderUtils.Set( ref statRow1_UISprite, "statRow1_UISprite", dic );
			InstaFinderUtils.Set( ref statRow2_UISprite, "statRow2_UISprite", dic );
			InstaFinderUtils.Set( ref statRow3_UISprite, "statRow3_UISprite", dic );

			// Gathers the numbered row fields into arrays in row order, so Init and LevelUpCR can
			// reach row i by index; every array holds STAT_ROWS entries.
			_statRows = new Transform[] { statRow0_Transform, statRow1_Transform, statRow2_Transform, statRow3_Transform };
			_statLabels = new UILabel[] { statRow0_UILabel, statRow1_UILabel, statRow2_UILabel, statRow3_UILabel };
			_statIncreaseLabels = new UILabel[] { statRow0Increase_UILabel, statRow1Increase_UILabel, statRow2Increase_UILabel, statRow3Increase_UILabel };
			_statIcons = new UISprite[] { statRow0_UISprite, statRow1_UISprite, statRow2_UISprite, statRow3_UISprite };
		}

		LevelUpContent _content;
		OverlayElementType _prevMask;
		Transform[] _statRows;
		UILabel[] _statLabels;
		UILabel[] _statIncreaseLabels;
		UISprite[] _statIcons;
		bool _finished;


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			_content = content as LevelUpContent;
		}

		public override void Init()
		{
			// Raised before anything else in Init and lowered only at the end of TransOutCR.
			inLevelUpSequence = true;
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			_finished = false;
			// Escape and the dim stay disabled until LevelUpCR ends, so the sequence cannot be cut
			// short.
			closeWithEscape = false;
			Dim_TinyButton.clickCallback = null;
			tapToContinue_Transform.SetActive( false );
			titleLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_level_up_title" );
			tapToContinue_UILabel.localizer = () => TinyLoc.GetText( "ui_common_tap_to_continue" );

			cardNameLabel_UILabel.text = _content.cardInst != null ? _content.cardInst.CardDef.Name : string.Empty;
			levelLabel_UILabel.text = _content.currentLevel.ToString();
			// Shows the starting count over the old maximum, or the max text when the card is
			// maxed.
			SetCardCount( _content.currentCardCount, _content.maxCardCount );
			xpLabel_UILabel.text = string.Empty;

			// A null stat list counts as empty, which hides every row.
			StatIncreaseContent[] stats = _content.statsIncreased ?? new StatIncreaseContent[0];
			for( int i = 0; i < STAT_ROWS; i++ )
			{
				// Rows beyond the number of stats are hidden; e.g. two stats show rows 0 and 1 and
				// hide 2 and 3. The increase labels are blanked on every row, so nothing from an
				// earlier opening remains.
				bool used = i < stats.Length;
				_statRows[i].SetActive( used );
				_statIncreaseLabels[i].text = string.Empty;
				if( used )
				{
					_statIcons[i].spriteName = stats[i].statIcon;
					_statLabels[i].text = stats[i].statName + " " + FormatStat( stats[i].currentAmount, stats[i].decimalPoints );
				}
			}
		}

		/// <summary>
		/// A stat value with the given number of decimals, e.g. 2.5 with 1 gives "2.5".
		/// </summary>
		public static string FormatStat( float value, int decimalPoints )
		{
			// A negative decimal count becomes 0, and the invariant culture keeps "." as the
			// separator on any device locale; e.g. 2.456 with 2 gives "2.46", and with -1 gives
			// "2".
			return value.ToString( "F" + Mathf.Max( 0, decimalPoints ), CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// The change of a stat with its sign, e.g. "+12" or "-0.5"; empty when it does not
		/// change at the shown precision.
		/// </summary>
		public static string StatChangeText( float currentAmount, float finalValue, int decimalPoints )
		{
			float change = finalValue - currentAmount;
			// The size of the change is formatted at the shown precision and compared with zero
			// formatted the same way, so a change that rounds away gives an empty string. E.g. 10
			// to 10.04 with 1 decimal gives "0.0", which matches zero, so the result is empty; 10
			// to 12 with 0 decimals gives "+2".
			string text = FormatStat( Mathf.Abs( change ), decimalPoints );
			if( FormatStat( 0f, decimalPoints ) == text )
				return string.Empty;

			// A zero change has already returned, so a change that is not positive here is
			// negative.
			return ( change > 0f ? "+" : "-" ) + text;
		}

		void SetCardCount( int count, int max )
		{
			// A maxed card shows the max text and a full bar whatever count is passed in.
			if( _content.maxed )
			{
				cardCountLabel_UILabel.text = TinyLoc.GetText( "ui_common_max" );
				cardCountFill_UISprite.fillAmount = 1f;
				return;
			}
			cardCountLabel_UILabel.text = count + "/" + max;
			// The fill is count over max, clamped to 0..1, and a max of 0 or less shows full. E.g.
			// 30 of 40 fills 0.75, and 50 of 40 fills 1.
			cardCountFill_UISprite.fillAmount = max > 0 ? Mathf.Clamp01( (float)count / max ) : 1f;
		}

		IEnumerator LevelUpCR()
		{
			SceneProp prop = _content.propToFocusOn;
			// Framing is skipped when autoShowDontFocus is set or no management camera exists; the
			// prop is still shown below.
			if( !_content.autoShowDontFocus && ScreenMain.managementCamera != null )
			{
				Bounds bounds = _content.boundsToFocusOn;
				// Bounds of zero size count as none given; a box of princessBoundsSize at the
				// prop's position is used instead.
				if( bounds.size == Vector3.zero && prop != null )
				{
					bounds = new Bounds( prop.transform.position, ScreenMain.instance.princessBoundsSize );
				}
				ScreenMain.managementCamera.CenterOnBounds( bounds );
				// Waits frame by frame until the camera has finished centering.
				while( ScreenMain.managementCamera.centeringToBounds )
				{
					yield return null;
				}
			}

			if( prop != null )
			{
				prop.Show( true );
				// The cheer plays only when the sequence exists and has at least one entry.
				if( _content.cheerAnimSequence != null && _content.cheerAnimSequence.Length > 0 )
				{
					prop.PlayAnimSequence( _content.cheerAnimSequence );
				}
			}

			Game.PlaySound( eSoundFXType.CardProgressFill );
			levelLabel_UILabel.text = _content.finalLevel.ToString();
			// Awaited so the card count starts only after the level pop has finished.
			yield return TinyCR.Pop( levelLabel_Transform, 0.2f, 0.2f );

			int nextMax = _content.nextCardCount;
			// t runs from 0 to 1, and the count is interpolated and rounded; the old maximum is
			// shown until t reaches 1, then nextCardCount. E.g. from 10 to 4, the midpoint shows 7
			// over the old maximum.
			yield return TinyCR.FloatCounter( ( float t ) =>
			{
				int count = Mathf.RoundToInt( Mathf.Lerp( _content.currentCardCount, _content.finalCardCount, t ) );
				SetCardCount( count, t < 1f ? _content.maxCardCount : nextMax );
			}, 0f, 1f, COUNT_TIME, TinyUI.curves.reallyFastToSlow );
			// Set once more after the counter, so the final count and maximum stand whatever the
			// curve's last step showed.
			SetCardCount( _content.finalCardCount, nextMax );

			StatIncreaseContent[] stats = _content.statsIncreased ?? new StatIncreaseContent[0];
			for( int i = 0; i < stats.Length && i < STAT_ROWS; i++ )
			{
				StatIncreaseContent stat = stats[i];
				UILabel label = _statLabels[i];
				// Each stat counts on its own coroutine, so the rows overlap; the loop waits only
				// STAT_STAGGER_TIME between starting them.
				GAME.RunCR( TinyCR.FloatCounter( ( float value ) =>
				{
					label.text = stat.statName + " " + FormatStat( value, stat.decimalPoints );
				}, stat.currentAmount, stat.finalValue, COUNT_TIME, TinyUI.curves.reallyFastToSlow ) );

				// The increase text is set straight from the final value and is not counted up.
				_statIncreaseLabels[i].text = StatChangeText( stat.currentAmount, stat.finalValue, stat.decimalPoints );
				// The colour follows stat.positive, not the sign of the change.
				_statIncreaseLabels[i].color = stat.positive ? Color.green : Color.red;
				TinyCR.Pop( _statRows[i], 0.1f, 0.1f );
				yield return new WaitForSeconds( STAT_STAGGER_TIME );
			}
			// The last stat counter starts just before the stagger wait, so waiting a further
			// COUNT_TIME lets it finish before closing is allowed.
			yield return new WaitForSeconds( COUNT_TIME );

			// The XP text and the overlay's level snap happen only for a positive amount.
			if( _content.xpAmountToSpawn > 0 )
			{
				xpLabel_UILabel.text = "+" + _content.xpAmountToSpawn.ToCommaString() + " " + TinyLoc.GetText( "ui_common_xp" );
				ScreenOverlay.instance.ForceSnapLevelAndProgress();
			}

			// Closing is possible only from here: the tap hint appears, and escape and the dim
			// both close the screen.
			_finished = true;
			tapToContinue_Transform.SetActive( true );
			closeWithEscape = true;
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.6f ) );
			yield return FadeInCR( ScreenLevelUp_UIPanel, 1f, 0f );
			// Starts after the fade-in has finished; TransInCR ends without waiting for the
			// sequence.
			StartCoroutine( LevelUpCR() );
		}

		public override IEnumerator TransOutCR()
		{
			Dim_TinyButton.clickCallback = null;
			StartCoroutine( FadeOutCR( Dim_UISprite, 0f ) );
			yield return FadeOutCR( ScreenLevelUp_UIPanel, 0f );

			// Runs only after the fade-out has finished, so onClose is called once the screen is
			// gone.
			GAME.ShowOverlayBits( _prevMask );
			inLevelUpSequence = false;
			if( _content != null )
			{
				_content.onClose.SafeInvoke();
			}
		}
	}
}
