/*
 * Fills a scroll list with one entry per news item from
 * DefManager.newsDataFile.GetSortedAvailableNews and shows an empty label when there are none. It
 * then marks every item seen on the device and asks the overlay to recheck its notifications.
 * Entries are rebuilt on each Init, ticked by this popup's Tick and released in Cleanup. The
 * overlay mask in force at Init is hidden while the popup is open and restored as it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The studio's news, newest first, one entry per available item. Opening it marks every
	/// item as seen, which clears the news badge.
	/// </summary>
	public class PopupDevNews : UIBase
	{
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D scrollCollider_BoxCollider2D;
		[NonSerialized] public PopupDevNews PopupDevNews_PopupDevNews;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform PopupDevNews_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform newsGrid_Transform;
		[NonSerialized] public Transform emptyLabel_Transform;
		[NonSerialized] public UIGrid newsGrid_UIGrid;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel emptyLabel_UILabel;
		[NonSerialized] public UIPanel PopupDevNews_UIPanel;
		[NonSerialized] public UIScrollView newsScroll_UIScrollView;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UIWidget scrollCollider_UIWidget;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupDevNews_PopupDevNews, "PopupDevNews_PopupDevNews", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupDevNews_Transform, "PopupDevNews_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref newsGrid_Transform, "newsGrid_Transform", dic );
			InstaFinderUtils.Set( ref emptyLabel_Transform, "emptyLabel_Transform", dic );
			InstaFinderUtils.Set( ref newsGrid_UIGrid, "newsGrid_UIGrid", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref emptyLabel_UILabel, "emptyLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupDevNews_UIPanel, "PopupDevNews_UIPanel", dic );
			InstaFinderUtils.Set( ref newsScroll_UIScrollView, "newsScroll_UIScrollView", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref scrollCollider_UIWidget, "scrollCollider_UIWidget", dic );
		}

		List<CmpDevNewsEntry> _entries = new List<CmpDevNewsEntry>();
		/// <summary>
		/// Mask captured in Init, before TransInCR hides all overlay bits.
		/// </summary>
		OverlayElementType _prevMask;


		public override void Init()
		{
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			titleLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_news_title" );
			emptyLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_news_empty" );
			closeButton_TinyButton.clickCallback = Close;

			// Releases entries from any earlier opening, so the grid holds only the current list.
			TinyCmp.CleanupTinyCmpList( _entries );
			List<NewsDef> news = DefManager.newsDataFile.GetSortedAvailableNews();
			// Entries are spawned between BeforePopulate and AfterPopulate, which both receive the
			// same collider widget and box collider.
			newsScroll_UIScrollView.BeforePopulate( scrollCollider_UIWidget, scrollCollider_BoxCollider2D );
			for( int i = 0; i < news.Count; i++ )
			{
				CmpDevNewsEntry entry = CmpDevNewsEntry.Spawn( newsGrid_Transform );
				entry.SetContent( news[i] );
				_entries.Add( entry );
			}
			newsScroll_UIScrollView.AfterPopulate( newsGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D );
			// Shown only when the count is zero; one or more items hide it.
			emptyLabel_Transform.SetActive( news.Count == 0 );

			// Items are marked seen before CheckNewNotifs runs, so the recheck happens after the
			// device data has changed.
			PlayerManager.persistentDeviceData.SeenNewsItems();
			ScreenOverlay.instance.CheckNewNotifs();
		}

		public override void Tick( float dt )
		{
			base.Tick( dt );
			// Each entry gets the same frame delta, and entries are ticked only while this popup
			// ticks.
			for( int i = 0; i < _entries.Count; i++ )
			{
				_entries[i].Tick( dt );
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
			yield return MoveInCR( Window_Transform );
			// The dim closes the popup only after the window has moved in.
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			// Removed first, so a tap during the move-out cannot call Close again.
			Dim_TinyButton.clickCallback = null;
			GAME.ShowOverlayBits( _prevMask );
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
