/*
 * Shows one daily-store skin in a popup and lets the player buy it and then equip it. SetContent
 * looks up the skin definition, fills the labels and plays the hero's Spine animation with that
 * skin, and Tick keeps the store countdown current. Buying checks currency, asks for confirmation
 * when the hero card is not owned, then sends the slot index to the server; on success rewards are
 * applied and an equip button may appear. Equipping calls the mediator, then flashes the hero
 * white and closes. The shared _inServerRequest flag blocks closing by button, dim or escape while
 * either request is pending.
 */
namespace PRIDALIN.ArenaStars
{
	using System;
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Identifies the purchase only by the store slot, so the server decides which skin that slot
	/// holds.
	/// </summary>
	[Serializable]
	public class PurchaseDailySkinRequest : AuthenticatedServerRequest
	{
		/// <summary>
		/// Copied from PopupSkinInfoContent.slotIndex in PurchaseSkin.
		/// </summary>
		public int slotIndex;
	}

	[Serializable]
	public class PurchaseDailySkinResponse : BaseServerResponse
	{
		/// <summary>
		/// On success this is wrapped in a one-element array and handed to
		/// PlayerManager.ProcessRewardData.
		/// </summary>
		public RewardData rewardData;
	}

	/// <summary>
	/// Content handed to SetContent: skinDefId picks the SkinDef that drives the labels and
	/// animation, slotIndex is what the purchase sends, and skinCmp is refreshed after a successful
	/// buy.
	/// </summary>
	public class PopupSkinInfoContent
	{
		public int skinDefId;
		public int slotIndex;
		/// <summary>
		/// Refresh is called on this without a null check when a purchase succeeds, so callers that
		/// allow buying must set it.
		/// </summary>
		public CmpIAPSkin skinCmp;
	}

	public class PopupSkinInfo : UIBase 
	{		
		/// <summary>
		/// Set by SetContent with an "as" cast; the lookup right after it reads skinDefId, so
		/// SetContent needs a PopupSkinInfoContent.
		/// </summary>
		private PopupSkinInfoContent _content;

		/// <summary>
		/// Rebuilt on every SetContent; the purchase callback reuses it to play the victory
		/// animation and then return to the looping idle one.
		/// </summary>
		private TinySpineAnimationInst _animation;
		/// <summary>
		/// Spawned once in Awake under SpinnerContainer_Transform; it is shown and hidden by
		/// toggling that container, not the spinner itself.
		/// </summary>
		private CmpSpinner _spinner;
		/// <summary>
		/// True from the moment a buy or equip request is sent until its callback runs; TryClose
		/// and CanCloseWithEscape refuse to close while it is set, and SetContent resets it.
		/// </summary>
		private bool _inServerRequest;
		/// <summary>
		/// Resolved in SetContent from _content.skinDefId and read by Purchase, PurchaseSkin and
		/// Equip for cost, currency type, hero card id and skin id.
		/// </summary>
		private SkinDef _skinDef;

		/// <summary>
		/// Overlay mask in effect before this popup opened; TransInCR hides every overlay element
		/// and TransOutCR puts this mask back.
		/// </summary>
		public OverlayElementType prevMask;

		/// <summary>
		/// Builds a name-to-component dictionary for this object and assigns each widget field from
		/// its key, then wires the buttons and spawns the spinner; SetContent and the transitions
		/// use these fields, so this binding has to happen first.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, Component> found;
			InstaFinderUtils.Dic(this.gameObject, out found);
		
			InstaFinderUtils.Set<BoxCollider2D>(ref this.Dim_BoxCollider2D, "Dim_BoxCollider2D", found);
			InstaFinderUtils.Set<BoxCollider2D>(ref this.closeButton_BoxCollider2D, "closeButton_BoxCollider2D", found);
			InstaFinderUtils.Set<BoxCollider2D>(ref this.BuyButton_BoxCollider2D, "BuyButton_BoxCollider2D", found);
			InstaFinderUtils.Set<BoxCollider2D>(ref this.EquipButton_BoxCollider2D, "EquipButton_BoxCollider2D", found);
			InstaFinderUtils.Set<MeshFilter>(ref this.HeroAnimation_MeshFilter, "HeroAnimation_MeshFilter", found);
			InstaFinderUtils.Set<MeshRenderer>(ref this.HeroAnimation_MeshRenderer, "HeroAnimation_MeshRenderer", found);
			InstaFinderUtils.Set<PopupSkinInfo>(ref this.PopupSkinInfo_PopupSkinInfo, "PopupSkinInfo_PopupSkinInfo", found);
			InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref this.HeroAnimation_SkeletonAnimation, "HeroAnimation_SkeletonAnimation", found);
			InstaFinderUtils.Set<TinyButton>(ref this.Dim_TinyButton, "Dim_TinyButton", found);
			InstaFinderUtils.Set<TinyButton>(ref this.closeButton_TinyButton, "closeButton_TinyButton", found);
			InstaFinderUtils.Set<TinyButton>(ref this.BuyButton_TinyButton, "BuyButton_TinyButton", found);
			InstaFinderUtils.Set<TinyButton>(ref this.EquipButton_TinyButton, "EquipButton_TinyButton", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.TitleLabel_TinyLabel, "TitleLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.TimeLabel_TinyLabel, "TimeLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.SkinLabel_TinyLabel, "SkinLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.DescriptionLabel_TinyLabel, "DescriptionLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.CostLabel_TinyLabel, "CostLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.OpenLabel_TinyLabel, "OpenLabel_TinyLabel", found);
			InstaFinderUtils.Set<TinyLabel>(ref this.EquipButtonLabel_TinyLabel, "EquipButtonLabel_TinyLabel", found);
			InstaFinderUtils.Set<Transform>(ref this.PopupSkinInfo_Transform, "PopupSkinInfo_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.Dim_Transform, "Dim_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.SkinInfoContainer_Transform, "SkinInfoContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.RayFront_Transform, "RayFront_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.RayBack_Transform, "RayBack_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.Backing_Transform, "Backing_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BackingLight_Transform, "BackingLight_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BackingDark_Transform, "BackingDark_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.InfoContainer_Transform, "InfoContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.closeButton_Transform, "closeButton_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.closeButtonInner_Transform, "closeButtonInner_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.exitIcon_Transform, "exitIcon_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TitleContainer_Transform, "TitleContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TitleBackingPurple_Transform, "TitleBackingPurple_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TimeBackingPurple_Transform, "TimeBackingPurple_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TimeBacking_Transform, "TimeBacking_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TitleLabel_Transform, "TitleLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.TimeLabel_Transform, "TimeLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.SkinBacking_Transform, "SkinBacking_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.SkinLabel_Transform, "SkinLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.WhiteDetailLeft_Transform, "WhiteDetailLeft_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.WhiteDetailRight_Transform, "WhiteDetailRight_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.StarLeft_Transform, "StarLeft_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.StarLeftTop_Transform, "StarLeftTop_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.StarRight_Transform, "StarRight_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.StarRightTop_Transform, "StarRightTop_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.DescriptionLabel_Transform, "DescriptionLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BuyButtonContainer_Transform, "BuyButtonContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BuyButton_Transform, "BuyButton_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BuyButtonCostContainer_Transform, "BuyButtonCostContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.CurrencyIcon_Transform, "CurrencyIcon_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.CostLabel_Transform, "CostLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.OpenLabel_Transform, "OpenLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BuyButtonOuter_Transform, "BuyButtonOuter_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.BuyButtonInner_Transform, "BuyButtonInner_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButtonContainer_Transform, "EquipButtonContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButton_Transform, "EquipButton_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButtonLabelContainer_Transform, "EquipButtonLabelContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButtonLabel_Transform, "EquipButtonLabel_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButtonOuter_Transform, "EquipButtonOuter_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.EquipButtonInner_Transform, "EquipButtonInner_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.SpinnerContainer_Transform, "SpinnerContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.HeroContainer_Transform, "HeroContainer_Transform", found);
			InstaFinderUtils.Set<Transform>(ref this.HeroAnimation_Transform, "HeroAnimation_Transform", found);
			InstaFinderUtils.Set<UILabel>(ref this.TitleLabel_UILabel, "TitleLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.TimeLabel_UILabel, "TimeLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.SkinLabel_UILabel, "SkinLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.DescriptionLabel_UILabel, "DescriptionLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.CostLabel_UILabel, "CostLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.OpenLabel_UILabel, "OpenLabel_UILabel", found);
			InstaFinderUtils.Set<UILabel>(ref this.EquipButtonLabel_UILabel, "EquipButtonLabel_UILabel", found);
			InstaFinderUtils.Set<UILiveEffect>(ref this.RayFront_UILiveEffect, "RayFront_UILiveEffect", found);
			InstaFinderUtils.Set<UILiveEffect>(ref this.RayBack_UILiveEffect, "RayBack_UILiveEffect", found);
			InstaFinderUtils.Set<UIPanel>(ref this.PopupSkinInfo_UIPanel, "PopupSkinInfo_UIPanel", found);
			InstaFinderUtils.Set<UISprite>(ref this.Dim_UISprite, "Dim_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.RayFront_UISprite, "RayFront_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.RayBack_UISprite, "RayBack_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.Backing_UISprite, "Backing_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.BackingLight_UISprite, "BackingLight_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.BackingDark_UISprite, "BackingDark_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.closeButton_UISprite, "closeButton_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.closeButtonInner_UISprite, "closeButtonInner_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.exitIcon_UISprite, "exitIcon_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.TitleContainer_UISprite, "TitleContainer_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.TitleBackingPurple_UISprite, "TitleBackingPurple_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.TimeBackingPurple_UISprite, "TimeBackingPurple_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.TimeBacking_UISprite, "TimeBacking_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.SkinBacking_UISprite, "SkinBacking_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.WhiteDetailLeft_UISprite, "WhiteDetailLeft_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.WhiteDetailRight_UISprite, "WhiteDetailRight_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.StarLeft_UISprite, "StarLeft_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.StarLeftTop_UISprite, "StarLeftTop_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.StarRight_UISprite, "StarRight_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.StarRightTop_UISprite, "StarRightTop_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.BuyButton_UISprite, "BuyButton_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.CurrencyIcon_UISprite, "CurrencyIcon_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.BuyButtonOuter_UISprite, "BuyButtonOuter_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.BuyButtonInner_UISprite, "BuyButtonInner_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.EquipButton_UISprite, "EquipButton_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.EquipButtonOuter_UISprite, "EquipButtonOuter_UISprite", found);
			InstaFinderUtils.Set<UISprite>(ref this.EquipButtonInner_UISprite, "EquipButtonInner_UISprite", found);
			InstaFinderUtils.Set<UIWidget>(ref this.SkinInfoContainer_UIWidget, "SkinInfoContainer_UIWidget", found);
			InstaFinderUtils.Set<UIWidget>(ref this.BuyButtonCostContainer_UIWidget, "BuyButtonCostContainer_UIWidget", found);
			InstaFinderUtils.Set<UIWidget>(ref this.EquipButtonLabelContainer_UIWidget, "EquipButtonLabelContainer_UIWidget", found);
			
			// Both the close button and the dim backdrop go through TryClose, so neither can close
			// the popup during a request.
			this.closeButton_TinyButton.clickCallback = TryClose;
			this.Dim_TinyButton.clickCallback = TryClose;
			
			// Buy and equip stay wired for the popup's lifetime; which one can be pressed is
			// decided by toggling their container transforms.
			this.BuyButton_TinyButton.clickCallback = Purchase;
			this.EquipButton_TinyButton.clickCallback = Equip;
			
			// Created once per popup instance rather than per request; Tick advances it every
			// frame whether or not its container is visible.
			this._spinner = CmpSpinner.Spawn(this.SpinnerContainer_Transform);
			this._spinner.SetDepth(100);
		}
		
	    /// <summary>
	    /// Escape is refused while a request is pending, otherwise the base class decides.
	    /// </summary>
	    public override bool CanCloseWithEscape()
	    {
	        if (_inServerRequest)
			{
				return false;
			}
		
			return base.CanCloseWithEscape();
	    }
		
		/// <summary>
		/// Close request from the close button or dim; ignored while a request is outstanding so
		/// the callback still finds the popup open.
		/// </summary>
		private void TryClose() 
		{
			if (!_inServerRequest)
			{
				Close();
			}
		}

		/// <summary>
		/// The mask is read before base.Init runs, and TransOutCR restores exactly this value.
		/// </summary>
		public override void Init()
		{
			prevMask = ScreenOverlay.currentMask;
			base.Init();
		}
		
		/// <summary>
		/// Advances the spinner and refreshes the countdown to the daily store's expiry every
		/// frame.
		/// </summary>
		public override void Tick(float dt)
		{
			base.Tick(dt);
			
			if (_spinner != null)
			{
				_spinner.Tick(dt);
			}
			
			// A zero or positive span shows the remaining time; once expiry has passed, for
			// example 30 seconds ago giving TotalSeconds of -30, the localized next-login text is
			// shown instead.
			var timeSpan = TinyApiServer.GetTimeSpanUntil(PlayerManager.playerData.dailyStoreData.expiresAtUnixTimestamp);
			if (timeSpan.TotalSeconds >= 0)
			{
				TimeLabel_UILabel.text = timeSpan.ToHMSTimeLeftString();
			}
			else
			{
				TimeLabel_UILabel.text = TinyLoc.GetText("ui_daily_items_next_login");
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
		}

		/// <summary>
		/// Fills the popup for one skin and resets it to its pre-purchase state, so a reused popup
		/// never shows a stale spinner or equip button.
		/// </summary>
		public override void SetContent (object content=null)
		{
			base.SetContent(content);
			_content = content as PopupSkinInfoContent;
			_skinDef = TinyDefinition.LookupDefinition<SkinDef>(_content.skinDefId);
			
			TitleLabel_UILabel.text = _skinDef.Name;
			// The title is tinted by the skin's rarity.
			TitleLabel_UILabel.color = GameDefinition.GetRarityColor(_skinDef.rarity);
			DescriptionLabel_UILabel.text = _skinDef.Desc;
			CostLabel_UILabel.text = _skinDef.cost.ToCommaString();
			// The icon beside the price follows the skin's cost currency.
			CurrencyIcon_UISprite.spriteName = _skinDef.costType.IconName();
			
			// Two lookups reach the animation data: the skin names its hero card, and that card's
			// typeDefId names the PrincessDef holding the animation definition.
			var heroDef = TinyDefinition.LookupDefinition<CardDef>(_skinDef.heroCardId);
			var princessDef = TinyDefinition.LookupDefinition<PrincessDef>(heroDef.typeDefId);
			
			// Bound to this popup's SkeletonAnimation, so the hero is drawn by the popup's own
			// mesh renderer.
			_animation = new TinySpineAnimationInst(null, princessDef.animationDef, princessDef, HeroAnimation_SkeletonAnimation);
			
			// The skin is applied by its SkinName at initialization, then the ScreenBundle
			// animation loops (the final true).
			_animation.Initialize(eUnitFacingDirection.Right, _skinDef.SkinName);
			_animation.PlayAnimation(eSpineAnimationType.ScreenBundle, 0f, 1f, true);
			// The localized template's {HERONAME} placeholder is replaced with the hero card's
			// name.
			SkinLabel_UILabel.text = TinyLoc.GetText("ui_skin_popup_skin_name").Replace("{HERONAME}", heroDef.Name);
			
			// Initial state: nothing pending, spinner and equip hidden, only the buy button shown.
			_inServerRequest = false;
			SpinnerContainer_Transform.SetActive(false);
			EquipButtonContainer_Transform.SetActive(false);
			BuyButtonContainer_Transform.SetActive(true);
		}

		/// <summary>
		/// Hides all overlay elements, raises the hero mesh above the panel, fades in the dim and
		/// finishes when the content has moved in.
		/// </summary>
		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits(OverlayElementType.None);

			// The Spine mesh sorts by its renderer's sortingOrder, so it is placed above the popup
			// panel's order to draw over the popup's widgets.
			HeroAnimation_MeshRenderer.sortingOrder = PopupSkinInfo_UIPanel.sortingOrder+100;

			// Started without yielding, so the dim fade to 0.9 runs alongside the move-in instead
			// of before it.
			StartCoroutine(FadeInCR(Dim_UISprite, 0.9f));
			
			yield return MoveInCR(SkinInfoContainer_Transform);
		}

		public override IEnumerator TransOutCR()
		{
			// Restores the overlay mask captured in Init before the popup animates out.
			GAME.ShowOverlayBits(prevMask);

			// As in TransInCR, the fade runs in parallel and only the move-out is awaited.
			StartCoroutine(FadeOutCR(Dim_UISprite, 0f));

			yield return MoveOutCR(SkinInfoContainer_Transform);
		}


		/// <summary>
		/// Sends the equip for this skin's hero, showing the spinner and blocking close until the
		/// mediator calls back, then flashes and closes.
		/// </summary>
		private void Equip()
		{
			SpinnerContainer_Transform.SetActive(true);
			EquipButtonContainer_Transform.SetActive(false);
			_inServerRequest = true;
			
			PlayerDataMediator.EquipSkin(_skinDef.heroCardId, _skinDef.id, delegate() {
				SpinnerContainer_Transform.SetActive(false);
				// The equip button stays hidden after the callback because the popup is about to
				// close.
				EquipButtonContainer_Transform.SetActive(false);
				_inServerRequest = false;
				
				MonoBehaviorUtility.StartCR(FlashAndCloseCR());
			});
		}
		
		/// <summary>
		/// Fades a white overlay on the hero from alpha 1 to 0, with duration argument 0.2, then
		/// closes the popup.
		/// </summary>
		private IEnumerator FlashAndCloseCR()
		{
			MaterialPropertyBlock matPropBlock = new MaterialPropertyBlock();
			// The shader property ID is computed once, outside the per-step callback.
			int overlayColor = Shader.PropertyToID("_OverlayColor");
			
			yield return TinyCR.Fade((float val) => {
				// The renderer's current block is read back each step so that only _OverlayColor
				// is changed on the block that gets set back.
				HeroAnimation_MeshRenderer.GetPropertyBlock(matPropBlock);
				matPropBlock.SetColor(
					overlayColor,
					new Color(1f, 1f, 1f, val)
				);
				
				HeroAnimation_MeshRenderer.SetPropertyBlock(matPropBlock);
			}, 1f, 0f, 0.2f);
			
			Close();
		}
		
		/// <summary>
		/// Validates the purchase locally before anything is sent: currency first, then hero
		/// ownership.
		/// </summary>
		private void Purchase()
		{
			// Example: a soft-currency skin costing 500 with 300 in hand shows the not-enough
			// dialog and returns; no request is sent and nothing changes on the popup.
			if (_skinDef.costType == eCurrencyType.SoftCurrency && PlayerManager.SoftCurrency < _skinDef.cost)
			{
				GAME.ShowNotEnoughSoftCurrency(true);
				return;
			}
			
			if (_skinDef.costType == eCurrencyType.HardCurrency && PlayerManager.HardCurrency < _skinDef.cost)
			{
				GAME.ShowNotEnoughHardCurrency(true);
				return;
			}

			// A null instance means the player does not own this hero, so a confirmation is shown
			// first; only its yes button goes on to PurchaseSkin, while no does nothing.
			var cardInst = PlayerManager.cards.GetInst(_skinDef.heroCardId);
			if (cardInst == null)
			{
				var heroDef = TinyDefinition.LookupDefinition<CardDef>(_skinDef.heroCardId);
				TinyUI.Show<PopupConfirmChoice>(false, true, new YesNoContent()
				{
					yesCallback = PurchaseSkin,
					noCallback = null,
					title = TinyLoc.GetText("ui_skin_popup_dont_own_hero_title"),
					message = TinyLoc.GetText("ui_skin_popup_dont_own_hero_desc").Replace("{HERONAME}", heroDef.Name),
					removeBackButtonMask = true,
		    	   removeProfileMask = true
				});
			}
			else
			{
				PurchaseSkin();
			}
		}
		
		/// <summary>
		/// Sends the purchase of this slot's skin.
		/// </summary>
		private void PurchaseSkin()
		{
			//Send off our request to unlock this skin
			SpinnerContainer_Transform.SetActive(true);
			// The buy button is hidden and the flag set before sending, so the button cannot be
			// pressed again and the popup cannot close while the request is open.
			BuyButtonContainer_Transform.SetActive(false);
			_inServerRequest = true;
			
			var request = new PurchaseDailySkinRequest();
			// The server receives the slot index, not the skin id.
			request.slotIndex = _content.slotIndex;
			
			// The callback parses the JSON into PurchaseDailySkinResponse and branches on its
			// success flag.
			TinyApiServer.SendRequest("store/purchaseDailySkin", request, delegate(string jsonResponse) {
				var response = JsonUtility.FromJson<PurchaseDailySkinResponse>(jsonResponse);
				
				// On failure the spinner is hidden, the buy button returns and the popup can be
				// closed again.
				if (response.success)
				{
					// Rewards are applied before skinCmp is refreshed and before the hero card is
					// looked up again below.
					PlayerManager.ProcessRewardData(new RewardData[] {response.rewardData});

					SpinnerContainer_Transform.SetActive(false);
					_inServerRequest = false;
					
					_content.skinCmp.Refresh();
					
					// Victory plays once (false), and its completion callback goes back to the
					// looping ScreenBundle animation.
					_animation.PlayAnimation(eSpineAnimationType.Victory, 0f, 1f, false, delegate() {
						_animation.PlayAnimation(eSpineAnimationType.ScreenBundle, 0f, 1f, true);
					});

					// Ownership is checked again after the rewards are applied; the equip button
					// appears only when the hero card exists, and the buy button stays hidden
					// either way.
					bool cardInstExists = PlayerManager.cards.GetInst(_skinDef.heroCardId) != null;
					
					EquipButtonContainer_Transform.SetActive(cardInstExists);
				}
				else
				{
					SpinnerContainer_Transform.SetActive(false);
					BuyButtonContainer_Transform.SetActive(true);
					_inServerRequest = false;
				}
			});
		}

		/// <summary>
		/// Widget references assigned in Awake from the name dictionary; NonSerialized keeps Unity
		/// from saving them with the object.
		/// </summary>
		[NonSerialized]
		public BoxCollider2D Dim_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D closeButton_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D BuyButton_BoxCollider2D;

		[NonSerialized]
		public BoxCollider2D EquipButton_BoxCollider2D;

		[NonSerialized]
		public MeshFilter HeroAnimation_MeshFilter;

		/// <summary>
		/// Its sortingOrder is set in TransInCR and its property block is changed by
		/// FlashAndCloseCR.
		/// </summary>
		[NonSerialized]
		public MeshRenderer HeroAnimation_MeshRenderer;

		[NonSerialized]
		public PopupSkinInfo PopupSkinInfo_PopupSkinInfo;

		[NonSerialized]
		public Spine.Unity.SkeletonAnimation HeroAnimation_SkeletonAnimation;

		[NonSerialized]
		public TinyButton Dim_TinyButton;

		[NonSerialized]
		public TinyButton closeButton_TinyButton;

		[NonSerialized]
		public TinyButton BuyButton_TinyButton;

		[NonSerialized]
		public TinyButton EquipButton_TinyButton;

		[NonSerialized]
		public TinyLabel TitleLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel TimeLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel SkinLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel DescriptionLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel CostLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel OpenLabel_TinyLabel;

		[NonSerialized]
		public TinyLabel EquipButtonLabel_TinyLabel;

		[NonSerialized]
		public Transform PopupSkinInfo_Transform;

		[NonSerialized]
		public Transform Dim_Transform;

		[NonSerialized]
		public Transform SkinInfoContainer_Transform;

		[NonSerialized]
		public Transform RayFront_Transform;

		[NonSerialized]
		public Transform RayBack_Transform;

		[NonSerialized]
		public Transform Backing_Transform;

		[NonSerialized]
		public Transform BackingLight_Transform;

		[NonSerialized]
		public Transform BackingDark_Transform;

		[NonSerialized]
		public Transform InfoContainer_Transform;

		[NonSerialized]
		public Transform closeButton_Transform;

		[NonSerialized]
		public Transform closeButtonInner_Transform;

		[NonSerialized]
		public Transform exitIcon_Transform;

		[NonSerialized]
		public Transform TitleContainer_Transform;

		[NonSerialized]
		public Transform TitleBackingPurple_Transform;

		[NonSerialized]
		public Transform TimeBackingPurple_Transform;

		[NonSerialized]
		public Transform TimeBacking_Transform;

		[NonSerialized]
		public Transform TitleLabel_Transform;

		[NonSerialized]
		public Transform TimeLabel_Transform;

		[NonSerialized]
		public Transform SkinBacking_Transform;

		[NonSerialized]
		public Transform SkinLabel_Transform;

		[NonSerialized]
		public Transform WhiteDetailLeft_Transform;

		[NonSerialized]
		public Transform WhiteDetailRight_Transform;

		[NonSerialized]
		public Transform StarLeft_Transform;

		[NonSerialized]
		public Transform StarLeftTop_Transform;

		[NonSerialized]
		public Transform StarRight_Transform;

		[NonSerialized]
		public Transform StarRightTop_Transform;

		[NonSerialized]
		public Transform DescriptionLabel_Transform;

		/// <summary>
		/// Shown in SetContent, hidden while a purchase is pending, and shown again only when the
		/// purchase fails.
		/// </summary>
		[NonSerialized]
		public Transform BuyButtonContainer_Transform;

		[NonSerialized]
		public Transform BuyButton_Transform;

		[NonSerialized]
		public Transform BuyButtonCostContainer_Transform;

		[NonSerialized]
		public Transform CurrencyIcon_Transform;

		[NonSerialized]
		public Transform CostLabel_Transform;

		[NonSerialized]
		public Transform OpenLabel_Transform;

		[NonSerialized]
		public Transform BuyButtonOuter_Transform;

		[NonSerialized]
		public Transform BuyButtonInner_Transform;

		/// <summary>
		/// Hidden in SetContent; shown only after a successful purchase when the hero card is
		/// owned.
		/// </summary>
		[NonSerialized]
		public Transform EquipButtonContainer_Transform;

		[NonSerialized]
		public Transform EquipButton_Transform;

		[NonSerialized]
		public Transform EquipButtonLabelContainer_Transform;

		[NonSerialized]
		public Transform EquipButtonLabel_Transform;

		[NonSerialized]
		public Transform EquipButtonOuter_Transform;

		[NonSerialized]
		public Transform EquipButtonInner_Transform;

		/// <summary>
		/// Toggled on while a buy or equip request is pending and off again in its callback.
		/// </summary>
		[NonSerialized]
		public Transform SpinnerContainer_Transform;

		[NonSerialized]
		public Transform HeroContainer_Transform;

		[NonSerialized]
		public Transform HeroAnimation_Transform;

		[NonSerialized]
		public UILabel TitleLabel_UILabel;

		[NonSerialized]
		public UILabel TimeLabel_UILabel;

		[NonSerialized]
		public UILabel SkinLabel_UILabel;

		[NonSerialized]
		public UILabel DescriptionLabel_UILabel;

		[NonSerialized]
		public UILabel CostLabel_UILabel;

		[NonSerialized]
		public UILabel OpenLabel_UILabel;

		[NonSerialized]
		public UILabel EquipButtonLabel_UILabel;

		[NonSerialized]
		public UILiveEffect RayFront_UILiveEffect;

		[NonSerialized]
		public UILiveEffect RayBack_UILiveEffect;

		/// <summary>
		/// Its sortingOrder is the base from which TransInCR places the hero mesh.
		/// </summary>
		[NonSerialized]
		public UIPanel PopupSkinInfo_UIPanel;

		/// <summary>
		/// Faded in to 0.9 by TransInCR and out to 0 by TransOutCR.
		/// </summary>
		[NonSerialized]
		public UISprite Dim_UISprite;

		[NonSerialized]
		public UISprite RayFront_UISprite;

		[NonSerialized]
		public UISprite RayBack_UISprite;

		[NonSerialized]
		public UISprite Backing_UISprite;

		[NonSerialized]
		public UISprite BackingLight_UISprite;

		[NonSerialized]
		public UISprite BackingDark_UISprite;

		[NonSerialized]
		public UISprite closeButton_UISprite;

		[NonSerialized]
		public UISprite closeButtonInner_UISprite;

		[NonSerialized]
		public UISprite exitIcon_UISprite;

		[NonSerialized]
		public UISprite TitleContainer_UISprite;

		[NonSerialized]
		public UISprite TitleBackingPurple_UISprite;

		[NonSerialized]
		public UISprite TimeBackingPurple_UISprite;

		[NonSerialized]
		public UISprite TimeBacking_UISprite;

		[NonSerialized]
		public UISprite SkinBacking_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailLeft_UISprite;

		[NonSerialized]
		public UISprite WhiteDetailRight_UISprite;

		[NonSerialized]
		public UISprite StarLeft_UISprite;

		[NonSerialized]
		public UISprite StarLeftTop_UISprite;

		[NonSerialized]
		public UISprite StarRight_UISprite;

		[NonSerialized]
		public UISprite StarRightTop_UISprite;

		[NonSerialized]
		public UISprite BuyButton_UISprite;

		[NonSerialized]
		public UISprite CurrencyIcon_UISprite;

		[NonSerialized]
		public UISprite BuyButtonOuter_UISprite;

		[NonSerialized]
		public UISprite BuyButtonInner_UISprite;

		[NonSerialized]
		public UISprite EquipButton_UISprite;

		[NonSerialized]
		public UISprite EquipButtonOuter_UISprite;

		[NonSerialized]
		public UISprite EquipButtonInner_UISprite;

		[NonSerialized]
		public UIWidget SkinInfoContainer_UIWidget;

		[NonSerialized]
		public UIWidget BuyButtonCostContainer_UIWidget;

		[NonSerialized]
		public UIWidget EquipButtonLabelContainer_UIWidget;
	}
}
