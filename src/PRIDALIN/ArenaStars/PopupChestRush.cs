/*
 * Shows one chest with its speed-up gem cost and lets the player confirm a rush of it. Awake first
 * caches child components by name. SetContent stores the chest from a PopupChestRushContent, fills
 * the icon, cost label and ray colors, and clears every button callback. TransInCR then blocks
 * navigation, adds sparkles for Epic or Legendary chests, fades in, and only afterwards wires the
 * buttons, so taps during the fade do nothing. The buy button closes the popup and passes the
 * stored chest instance to PlayerDataMediator.RushChest; close and the dim backdrop only close it,
 * and TransOutCR removes the sparkles, restores HUD and navigation, and fades out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class PopupChestRush : UIBase
	{
		/// <summary>
		/// Child component references, none serialized by Unity, each filled in Awake from the
		/// dictionary under a key identical to the field's own name.
		/// </summary>
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public BoxCollider2D BuyButton_BoxCollider2D;
		[NonSerialized] public PopupChestRush PopupChestRush_PopupChestRush;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public TinyButton BuyButton_TinyButton;
		[NonSerialized] public TinyLabel OpenLabel_TinyLabel;
		[NonSerialized] public TinyLabel CostLabel_TinyLabel;
		[NonSerialized] public Transform PopupChestRush_Transform;
		[NonSerialized] public Transform Dim_Transform;
		[NonSerialized] public Transform RushContainer_Transform;
		[NonSerialized] public Transform RayFront_Transform;
		[NonSerialized] public Transform RayBack_Transform;
		[NonSerialized] public Transform RushContainerBacking_Transform;
		[NonSerialized] public Transform RushContainerBackingInnerLight_Transform;
		[NonSerialized] public Transform RushContainerBackingInner_Transform;
		[NonSerialized] public Transform InfoContainer_Transform;
		[NonSerialized] public Transform OpenLabel_Transform;
		[NonSerialized] public Transform closeButton_Transform;
		[NonSerialized] public Transform closeButtonInner_Transform;
		[NonSerialized] public Transform exitIcon_Transform;
		[NonSerialized] public Transform ChestBacking_Transform;
		[NonSerialized] public Transform ChestIcon_Transform;
		[NonSerialized] public Transform BuyButton_Transform;
		[NonSerialized] public Transform CurrencyIcon_Transform;
		[NonSerialized] public Transform CostLabel_Transform;
		[NonSerialized] public Transform BuyButtonOuter_Transform;
		[NonSerialized] public Transform BuyButtonInner_Transform;
		[NonSerialized] public Transform StarLeft_Transform;
		[NonSerialized] public Transform StarLeftTop_Transform;
		[NonSerialized] public Transform StarRight_Transform;
		[NonSerialized] public Transform StarRightTop_Transform;
		[NonSerialized] public UILabel OpenLabel_UILabel;
		[NonSerialized] public UILabel CostLabel_UILabel;
		[NonSerialized] public UILiveEffect RayFront_UILiveEffect;
		[NonSerialized] public UILiveEffect RayBack_UILiveEffect;
		[NonSerialized] public UIPanel PopupChestRush_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite RayFront_UISprite;
		[NonSerialized] public UISprite RayBack_UISprite;
		[NonSerialized] public UISprite RushContainerBacking_UISprite;
		[NonSerialized] public UISprite RushContainerBackingInnerLight_UISprite;
		[NonSerialized] public UISprite RushContainerBackingInner_UISprite;
		[NonSerialized] public UISprite closeButton_UISprite;
		[NonSerialized] public UISprite closeButtonInner_UISprite;
		[NonSerialized] public UISprite exitIcon_UISprite;
		[NonSerialized] public UISprite ChestBacking_UISprite;
		[NonSerialized] public UISprite ChestIcon_UISprite;
		[NonSerialized] public UISprite BuyButton_UISprite;
		[NonSerialized] public UISprite CurrencyIcon_UISprite;
		[NonSerialized] public UISprite BuyButtonOuter_UISprite;
		[NonSerialized] public UISprite BuyButtonInner_UISprite;
		[NonSerialized] public UISprite StarLeft_UISprite;
		[NonSerialized] public UISprite StarLeftTop_UISprite;
		[NonSerialized] public UISprite StarRight_UISprite;
		[NonSerialized] public UISprite StarRightTop_UISprite;
		[NonSerialized] public UIWidget RushContainer_UIWidget;

		/// <summary>
		/// Content from the last SetContent call that carried a non-null inst; a call with other
		/// content leaves this field and currentChestDef as they were.
		/// </summary>
		public PopupChestRushContent currentContent;
		public ChestDef currentChestDef;

		/// <summary>
		/// Set only in TransInCR and only for Epic or Legendary chests, so for other rarities it
		/// stays null; TransOutCR kills it and clears it.
		/// </summary>
		public CmpParticleEffect glow;
		
		/// <summary>
		/// Builds one name-keyed dictionary of components from this object, then assigns every
		/// cached field through InstaFinderUtils.Set with its matching key, so a new cached field
		/// needs its own Set line here.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> dic;
			this.gameObject.Dic( out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref BuyButton_BoxCollider2D, "BuyButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupChestRush_PopupChestRush, "PopupChestRush_PopupChestRush", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref BuyButton_TinyButton, "BuyButton_TinyButton", dic );
			InstaFinderUtils.Set( ref OpenLabel_TinyLabel, "OpenLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref CostLabel_TinyLabel, "CostLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupChestRush_Transform, "PopupChestRush_Transform", dic );
			InstaFinderUtils.Set( ref Dim_Transform, "Dim_Transform", dic );
			InstaFinderUtils.Set( ref RushContainer_Transform, "RushContainer_Transform", dic );
			InstaFinderUtils.Set( ref RayFront_Transform, "RayFront_Transform", dic );
			InstaFinderUtils.Set( ref RayBack_Transform, "RayBack_Transform", dic );
			InstaFinderUtils.Set( ref RushContainerBacking_Transform, "RushContainerBacking_Transform", dic );
			InstaFinderUtils.Set( ref RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", dic );
			InstaFinderUtils.Set( ref RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", dic );
			InstaFinderUtils.Set( ref InfoContainer_Transform, "InfoContainer_Transform", dic );
			InstaFinderUtils.Set( ref OpenLabel_Transform, "OpenLabel_Transform", dic );
			InstaFinderUtils.Set( ref closeButton_Transform, "closeButton_Transform", dic );
			InstaFinderUtils.Set( ref closeButtonInner_Transform, "closeButtonInner_Transform", dic );
			InstaFinderUtils.Set( ref exitIcon_Transform, "exitIcon_Transform", dic );
			InstaFinderUtils.Set( ref ChestBacking_Transform, "ChestBacking_Transform", dic );
			InstaFinderUtils.Set( ref ChestIcon_Transform, "ChestIcon_Transform", dic );
			InstaFinderUtils.Set( ref BuyButton_Transform, "BuyButton_Transform", dic );
			InstaFinderUtils.Set( ref CurrencyIcon_Transform, "CurrencyIcon_Transform", dic );
			InstaFinderUtils.Set( ref CostLabel_Transform, "CostLabel_Transform", dic );
			InstaFinderUtils.Set( ref BuyButtonOuter_Transform, "BuyButtonOuter_Transform", dic );
			InstaFinderUtils.Set( ref BuyButtonInner_Transform, "BuyButtonInner_Transform", dic );
			InstaFinderUtils.Set( ref StarLeft_Transform, "StarLeft_Transform", dic );
			InstaFinderUtils.Set( ref StarLeftTop_Transform, "StarLeftTop_Transform", dic );
			InstaFinderUtils.Set( ref StarRight_Transform, "StarRight_Transform", dic );
			InstaFinderUtils.Set( ref StarRightTop_Transform, "StarRightTop_Transform", dic );
			InstaFinderUtils.Set( ref OpenLabel_UILabel, "OpenLabel_UILabel", dic );
			InstaFinderUtils.Set( ref CostLabel_UILabel, "CostLabel_UILabel", dic );
			InstaFinderUtils.Set( ref RayFront_UILiveEffect, "RayFront_UILiveEffect", dic );
			InstaFinderUtils.Set( ref RayBack_UILiveEffect, "RayBack_UILiveEffect", dic );
			InstaFinderUtils.Set( ref PopupChestRush_UIPanel, "PopupChestRush_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref RayFront_UISprite, "RayFront_UISprite", dic );
			InstaFinderUtils.Set( ref RayBack_UISprite, "RayBack_UISprite", dic );
			InstaFinderUtils.Set( ref RushContainerBacking_UISprite, "RushContainerBacking_UISprite", dic );
			InstaFinderUtils.Set( ref RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", dic );
			InstaFinderUtils.Set( ref RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", dic );
			InstaFinderUtils.Set( ref closeButton_UISprite, "closeButton_UISprite", dic );
			InstaFinderUtils.Set( ref closeButtonInner_UISprite, "closeButtonInner_UISprite", dic );
			InstaFinderUtils.Set( ref exitIcon_UISprite, "exitIcon_UISprite", dic );
			InstaFinderUtils.Set( ref ChestBacking_UISprite, "ChestBacking_UISprite", dic );
			InstaFinderUtils.Set( ref ChestIcon_UISprite, "ChestIcon_UISprite", dic );
			InstaFinderUtils.Set( ref BuyButton_UISprite, "BuyButton_UISprite", dic );
			InstaFinderUtils.Set( ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", dic );
			InstaFinderUtils.Set( ref BuyButtonOuter_UISprite, "BuyButtonOuter_UISprite", dic );
			InstaFinderUtils.Set( ref BuyButtonInner_UISprite, "BuyButtonInner_UISprite", dic );
			InstaFinderUtils.Set( ref StarLeft_UISprite, "StarLeft_UISprite", dic );
			InstaFinderUtils.Set( ref StarLeftTop_UISprite, "StarLeftTop_UISprite", dic );
			InstaFinderUtils.Set( ref StarRight_UISprite, "StarRight_UISprite", dic );
			InstaFinderUtils.Set( ref StarRightTop_UISprite, "StarRightTop_UISprite", dic );
			InstaFinderUtils.Set( ref RushContainer_UIWidget, "RushContainer_UIWidget", dic );
		}
		
		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Re-applies the backdrop sizing and turns off its press feedback on every call rather
		/// than once, so any other change to either is overwritten on the next tick.
		/// </summary>
		public override void Tick( float dt )
		{
			base.Tick( dt );
			Dim_UISprite.SetMaxDimensions();
			Dim_TinyButton.ignoreOnPressFeedback = true;
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			// All three callbacks are cleared before the content is checked, so the buttons stay
			// inert until TransInCR rewires them after the fade-in, even when the content is
			// rejected.
			BuyButton_TinyButton.clickCallback = null;
			closeButton_TinyButton.clickCallback = null;
			Dim_TinyButton.clickCallback = null;

			PopupChestRushContent c = content as PopupChestRushContent;

			// Null content, content of another type, or a null inst skips the whole block: icon,
			// cost, ray colors and the stored chest keep their previous values.
			if( c != null && c.inst != null )
			{
				currentContent = c;
				currentChestDef = c.inst.Def;

				GameDef g = ArenaStars.GameDefinition;

				ChestIcon_UISprite.spriteName = currentChestDef.icon;
				// The cost shown is the instance's SpeedUpUnlockingGemCost, formatted through
				// ToCommaString.
				CostLabel_UILabel.text = c.inst.SpeedUpUnlockingGemCost.ToCommaString();

				// Both ray sprites share one color, the rarity color with alpha forced to 0.6, so
				// the rays stay partly transparent whatever alpha the rarity color itself carries.
				Color raysColor = g.GetRarityColor( currentChestDef.rarity ).SetAlpha( 0.6f );
				RayFront_UISprite.color = RayBack_UISprite.color = raysColor;

			}
		}
		
		/// <summary>
		/// In this class it is bound to the buy button only in TransInCR and only when
		/// currentContent is set; it closes first, then hands the stored chest instance to
		/// RushChest.
		/// </summary>
		public void PurchaseRush()
		{
			Close();
			PlayerDataMediator.RushChest( currentContent.inst );
		}

		public override IEnumerator TransInCR()
		{
			// Only the currencies part of the overlay is requested, and navigation buttons stay
			// off while the popup is up until TransOutCR turns them back on.
			GAME.ShowOverlayBits( OverlayElementType.currencies );

			// disable btns
			ScreenMain.instance.ToggleNavigationButtons( false );

			// Checked case by case: Epic picks epicChestSparkles, and the other branch of the
			// ternary can only be reached by Legendary, which picks legChestSparkles; the effect
			// spawns at the chest icon's world position.
			if( currentChestDef.rarity == eRarityType.Epic || currentChestDef.rarity == eRarityType.Legendary )
			{
				glow = CmpParticleEffect.Spawn(
					currentChestDef.rarity == eRarityType.Epic ?
						ArenaStars.GameDefinition.epicChestSparkles : ArenaStars.GameDefinition.legChestSparkles,
					ChestIcon_Transform.position );
			}

			// Waits for the panel fade to finish before the icon flashes and before any button
			// gets a callback.
			yield return FadeInCR( panel );
			ChestIcon_UISprite.FlashAndPop();

			// activate btns
			if( currentContent != null )
			{
				// Buy is wired only when content was accepted, while close and the dim backdrop
				// are always wired to Close.
				BuyButton_TinyButton.clickCallback = PurchaseRush;
			}
			closeButton_TinyButton.clickCallback = Close;
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{

			// Killing the effect and dropping the reference means a later transition out will not
			// act on an effect that is already gone.
			if( glow != null )
			{
				glow.FullKill();
				glow = null;
			}

			// enable btns
			ScreenMain.ShowMainHudElements();
			// With the HUD call just above, this undoes the ToggleNavigationButtons(false) from
			// TransInCR before the fade-out starts.
			ScreenMain.instance.ToggleNavigationButtons( true );

			// The transition out ends only when this fade-out coroutine completes.
			yield return FadeOutCR( panel, 0f );
		}
	}

	/// <summary>
	/// The only argument type SetContent accepts, and its inst must be non-null for the popup to
	/// take it.
	/// </summary>
	public class PopupChestRushContent
	{
		public ChestInst inst;
	}

}
