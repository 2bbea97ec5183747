/*
 * Builds a scrollable list of every arena definition sorted by tier, marking as locked each arena
 * whose tier is above the player's highest reached tier, and records that highest tier as seen on
 * the device. Init spawns the entries between the scroll view's BeforePopulate and AfterPopulate
 * calls and saves the seen tier. The transitions hide the overlay bits and later restore the mask
 * captured in Init. On the way out, a pending unlock flag in the device data is cleared once and
 * saved, and the overlay and main screen are refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Every arena from the first up, each with its prizes and the cards it unlocks; arenas above
	/// the highest one reached are locked. Seeing the ladder clears the new-arena badge and ends
	/// an arena-unlock presentation.
	/// </summary>
	public class PopupArenaLadder : UIBase
	{
		/// <summary>
		/// Set in both Awake and Init, so it points at the ladder most recently awakened or opened.
		/// </summary>
		public static PopupArenaLadder instance;

		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D scrollCollider_BoxCollider2D;
		[NonSerialized] public PopupArenaLadder PopupArenaLadder_PopupArenaLadder;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform PopupArenaLadder_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform arenaGrid_Transform;
		[NonSerialized] public UIGrid arenaGrid_UIGrid;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UIPanel PopupArenaLadder_UIPanel;
		[NonSerialized] public UIScrollView arenaScroll_UIScrollView;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UIWidget scrollCollider_UIWidget;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			// Awake fills each field from a component dictionary built over this game object,
			// keyed by the same names as the fields.
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupArenaLadder_PopupArenaLadder, "PopupArenaLadder_PopupArenaLadder", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupArenaLadder_Transform, "PopupArenaLadder_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref arenaGrid_Transform, "arenaGrid_Transform", dic );
			InstaFinderUtils.Set( ref arenaGrid_UIGrid, "arenaGrid_UIGrid", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupArenaLadder_UIPanel, "PopupArenaLadder_UIPanel", dic );
			InstaFinderUtils.Set( ref arenaScroll_UIScrollView, "arenaScroll_UIScrollView", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref scrollCollider_UIWidget, "scrollCollider_UIWidget", dic );
			instance = this;
		}

		List<CmpArenaEntry> _entries = new List<CmpArenaEntry>();
		/// <summary>
		/// Overlay mask in force when the ladder opened; TransOutCR puts it back.
		/// </summary>
		OverlayElementType _prevMask;


		public override void Init()
		{
			instance = this;
			// Captured in Init, before TransInCR replaces the mask with None, so it holds the mask
			// of the screen underneath.
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			titleLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_arena_ladder_title" );
			closeButton_TinyButton.clickCallback = Close;

			// Entries from an earlier opening are released before new ones spawn, so the grid
			// never holds two sets.
			TinyCmp.CleanupTinyCmpList( _entries );
			// Ascending by tierNumber, so the ladder reads from the lowest tier up whatever order
			// the definitions come in.
			List<ArenaDefinition> arenas = TinyDefinition.GetDefs<ArenaDefinition>().OrderBy( a => a.tierNumber ).ToList();
			int highestTier = PlayerManager.HighestArenaTier;
			arenaScroll_UIScrollView.BeforePopulate( scrollCollider_UIWidget, scrollCollider_BoxCollider2D );
			for( int i = 0; i < arenas.Count; i++ )
			{
				CmpArenaEntry entry = CmpArenaEntry.Spawn( arenaGrid_Transform );
				// Locked only when the tier is strictly above the highest reached: with
				// highestTier 3, tier 3 is open and tier 4 is locked.
				entry.SetContent( arenas[i], arenas[i].tierNumber > highestTier );
				_entries.Add( entry );
			}
			arenaScroll_UIScrollView.AfterPopulate( arenaGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D );

			DevicePersistentData device = PlayerManager.persistentDeviceData;
			// The current highest tier is stored as seen and saved before the main screen
			// refreshes its notification flags; the refresh is skipped when no main screen exists.
			device.highestArenaSeen = highestTier;
			device.Save();
			if( ScreenMain.instance != null )
			{
				ScreenMain.instance.RefreshNotifFlags();
			}
		}

		public override void Cleanup()
		{
			TinyCmp.CleanupTinyCmpList( _entries );
			base.Cleanup();
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return FadeInCR( PopupArenaLadder_UIPanel, 1f, 0f );
		}

		public override IEnumerator TransOutCR()
		{
			GAME.ShowOverlayBits( _prevMask );

			// The presentation of a newly reached arena ends with this ladder.
			DevicePersistentData device = PlayerManager.persistentDeviceData;
			// Runs only while the flag is set, so every later closing skips the save and the
			// refreshes.
			if( device.showUnlockedTier )
			{
				device.showUnlockedTier = false;
				device.Save();
				ScreenOverlay.instance.RefreshPlayerDataUI();
				if( ScreenMain.instance != null )
				{
					ScreenMain.instance.SetFocus( true );
				}
			}

			StartCoroutine( FadeOutCR( Dim_UISprite, 0f ) );
			yield return FadeOutCR( PopupArenaLadder_UIPanel, 0f );
		}
	}
}
