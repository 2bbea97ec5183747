/*
 * Shows a bundle offer and turns the packages of the player's spend tier into buyable rows.
 * SetContent stores the offer definition and the player's offer data. Init sets the title and the
 * background, then builds the rows by cloning a hidden template row into the grid. It runs one
 * Tick so the countdown is filled at once. A row's button starts a store purchase; _purchasing and
 * a click shield stop a second purchase until the store reports back. Every rebuild, and Cleanup,
 * destroys the clones the popup tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// An offer of bundles: its title and art, the time it stays, and one row per package of the
	/// player's current spend tier with its store price, saving and purchases left. Buying goes
	/// through the store; rows with no purchases left cannot be bought.
	/// </summary>
	public class PopupNewTierBundle : UIBase
	{
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D packageRow_BoxCollider2D;
		[NonSerialized] public PopupNewTierBundle PopupNewTierBundle_PopupNewTierBundle;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyButton packageRow_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform PopupNewTierBundle_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform timeLeftLabel_Transform;
		[NonSerialized] public Transform packageGrid_Transform;
		[NonSerialized] public Transform packageRow_Transform;
		[NonSerialized] public UIGrid packageGrid_UIGrid;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel timeLeftLabel_UILabel;
		[NonSerialized] public UILabel packageRow_UILabel;
		[NonSerialized] public UIPanel PopupNewTierBundle_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite bgImage_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref packageRow_BoxCollider2D, "packageRow_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_PopupNewTierBundle, "PopupNewTierBundle_PopupNewTierBundle", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref packageRow_TinyButton, "packageRow_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_Transform, "PopupNewTierBundle_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref timeLeftLabel_Transform, "timeLeftLabel_Transform", dic );
			InstaFinderUtils.Set( ref packageGrid_Transform, "packageGrid_Transform", dic );
			InstaFinderUtils.Set( ref packageRow_Transform, "packageRow_Transform", dic );
			InstaFinderUtils.Set( ref packageGrid_UIGrid, "packageGrid_UIGrid", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref timeLeftLabel_UILabel, "timeLeftLabel_UILabel", dic );
			InstaFinderUtils.Set( ref packageRow_UILabel, "packageRow_UILabel", dic );
			InstaFinderUtils.Set( ref PopupNewTierBundle_UIPanel, "PopupNewTierBundle_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref bgImage_UISprite, "bgImage_UISprite", dic );
		}

		PopupNewTierBundleContent _content;
		/// <summary>
		/// Only the clones made by BuildRows are kept here, so ClearRows never destroys the
		/// template row.
		/// </summary>
		List<GameObject> _rows = new List<GameObject>();
		OverlayElementType _prevMask;
		/// <summary>
		/// True while a store purchase is pending; only the store's last callback resets it.
		/// </summary>
		bool _purchasing;


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			_content = content as PopupNewTierBundleContent;
		}

		public override void Init()
		{
			_prevMask = ScreenOverlay.currentMask;
			base.Init();
			_purchasing = false;
			closeButton_TinyButton.clickCallback = Close;

			IAPOfferDef offer = _content.offerDef;
			titleLabel_UILabel.localizer = () => TinyLoc.GetText( offer.titleToken );
			bgImage_UISprite.spriteName = offer.bgName;
			// Offers with availableForMinutes of 0 or less have no countdown, and Tick skips them
			// as well.
			timeLeftLabel_Transform.SetActive( offer.availableForMinutes > 0 );
			BuildRows();
			Tick( 0f );
		}

		/// <summary>
		/// One copy of the template row per package of the player's spend tier.
		/// </summary>
		void BuildRows()
		{
			ClearRows();
			// The template stays hidden; only its clones are shown.
			packageRow_Transform.SetActive( false );

			PlayerOfferData playerOffer = _content.playerOfferData;
			IAPOfferDef offer = _content.offerDef;
			// With no player offer data or no spend tiers, the grid stays empty.
			if( playerOffer == null || offer.packageSpendTiers == null || offer.packageSpendTiers.Length == 0 )
				return;

			// An out-of-range tier is clamped to the nearest one. E.g. with 3 tiers, packageTier 5
			// uses tier 2 and -1 uses tier 0.
			int tierIndex = Mathf.Clamp( playerOffer.packageTier, 0, offer.packageSpendTiers.Length - 1 );
			int[] packageIds = offer.packageSpendTiers[tierIndex].packageIds;
			for( int i = 0; i < packageIds.Length; i++ )
			{
				IAPPackageDef package = TinyDefinition.LookupDefinition<IAPPackageDef>( packageIds[i] );
				// An id with no package definition is skipped, and no row is made for it.
				if( package == null )
					continue;

				PlayerPackageData playerPackage = PlayerManager.packageData.GetInst( package.id );
				// When the player has no record for the package, the purchase limit itself counts
				// as the purchases left.
				bool canBuy = CanBuyPackage( package.purchaseLimit, playerPackage != null ? playerPackage.purchasesLeft : package.purchaseLimit );

				GameObject row = Instantiate( packageRow_Transform.gameObject, packageGrid_Transform );
				row.name = "package_" + package.id;
				row.SetActive( true );

				UILabel label = row.GetComponent<UILabel>();
				if( label != null )
				{
					// The price text comes from the store's product metadata, already localized.
					string price = TinyIAP.GetProduct( package.identifier ).metadata.localizedPriceString;
					// The saving is appended only for a positive percent, with the number put in
					// place of {PERCENT}; e.g. 20 fills the token with "20".
					string saving = package.savingPercent > 0 ? " " + TinyLoc.GetText( "ui_bundle_component_savings" ).Replace( "{PERCENT}", package.savingPercent.ToString() ) : string.Empty;
					label.text = canBuy ? price + saving : TinyLoc.GetText( "ui_store_out_of_stock" );
				}

				TinyButton button = row.GetComponent<TinyButton>();
				IAPPackageDef bought = package;
				// A row that cannot be bought gets no callback, so tapping it does nothing.
				button.clickCallback = canBuy ? (Action)( () => Buy( bought ) ) : null;
				_rows.Add( row );
			}
			// Lays out the grid once all clones have been added.
			packageGrid_UIGrid.Reposition();
		}

		/// <summary>
		/// A package can be bought while it has no purchase limit or purchases remain.
		/// </summary>
		public static bool CanBuyPackage( int purchaseLimit, int purchasesLeft )
		{
			// A limit of zero or less means unlimited. E.g. limit 3 with 0 left returns false;
			// limit 0 returns true whatever is left.
			return purchaseLimit <= 0 || purchasesLeft > 0;
		}

		void Buy( IAPPackageDef package )
		{
			if( _purchasing )
				return;

			_purchasing = true;
			// Escape is blocked while the store flow is pending; the last callback enables it
			// again.
			closeWithEscape = false;
			ScreenOverlay.instance.ShowPurchasingClickShield( true );
			// On success the overlay is refreshed and the popup closes. The third callback clears
			// the flag, the escape block and the click shield.
			TinyIAP.PurchaseIdentifier( package.identifier, true, ( rewardData ) =>
			{
				ScreenOverlay.instance.RefreshPlayerDataUI();
				Close();
			}, null, () =>
			{
				_purchasing = false;
				closeWithEscape = true;
				ScreenOverlay.instance.ShowPurchasingClickShield( false );
			} );
		}

		void ClearRows()
		{
			for( int i = 0; i < _rows.Count; i++ )
			{
				Destroy( _rows[i] );
			}
			_rows.Clear();
		}

		public override void Tick( float dt )
		{
			base.Tick( dt );
			if( _content == null || _content.playerOfferData == null || _content.offerDef.availableForMinutes <= 0 )
				return;

			TimeSpan left = TinyApiServer.GetTimeSpanUntil( _content.playerOfferData.visibleUntilUnixTimestamp );
			// Once the visible-until time has passed, the label is emptied rather than showing a
			// negative time.
			timeLeftLabel_UILabel.text = left.TotalSeconds >= 0 ? left.ToHMSTimeLeftString() : string.Empty;
		}

		public override void Cleanup()
		{
			ClearRows();
			base.Cleanup();
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			Dim_TinyButton.clickCallback = null;
			GAME.ShowOverlayBits( _prevMask );
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
