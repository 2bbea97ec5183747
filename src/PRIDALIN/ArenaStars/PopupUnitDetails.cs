/*
 * Shows one card's details in a popup: name, description, rarity, archetype, faction, a grid of
 * attribute rows with next-level gains, and an upgrade button priced from the level and rarity
 * progression table. Awake binds the sub-component fields and the close buttons. Init saves the
 * overlay mask. SetContent fills every view from a PopupUnitDetailsRequest and caches current and
 * next-level stats in fields. OnUpgradeClick sends the upgrade, using inServerRequest to block
 * closing while the request is pending. After closing, OnClosed takes one of three paths: it
 * forwards a hero upgrade, opens the level-up screen for a troop upgrade, or restores the saved
 * overlay mask.
 */
namespace PRIDALIN.ArenaStars
{
	using UnityEngine;

	/// <summary>Component of the PopupUnitDetails screen.</summary>
	public class PopupUnitDetails : UIBase
	{
		/// <summary>
		/// Awake fills these references by name. Because they are marked NonSerialized, Unity does
		/// not save them with the scene or prefab, so they are empty until Awake runs.
		/// </summary>
		[System.NonSerialized]
		public BoxCollider2D shadowBox_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D exitButton_BoxCollider2D;
		[System.NonSerialized]
		public BoxCollider2D InfoButton_BoxCollider2D;
		[System.NonSerialized]
		public PopupUnitDetails PopupUnitDetails_PopupUnitDetails; //PopupUnitDetails
		[System.NonSerialized]
		public TinyButton shadowBox_TinyButton;
		[System.NonSerialized]
		public TinyButton exitButton_TinyButton;
		[System.NonSerialized]
		public TinyButton InfoButton_TinyButton;
		[System.NonSerialized]
		public TinyLabel XPLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel XPAmount_TinyLabel;
		[System.NonSerialized]
		public TinyLabel maxLevelLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel familyLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel unitNameLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel descriptionLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel rarityLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel rarityTypeLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel archetypeLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel archetypeTypeLabel_TinyLabel;
		[System.NonSerialized]
		public TinyLabel InfoText_TinyLabel;
		[System.NonSerialized]
		public Transform PopupUnitDetails_Transform; //PopupUnitDetails
		[System.NonSerialized]
		public Transform shadowBox_Transform;
		[System.NonSerialized]
		public Transform popupContainer_Transform;
		[System.NonSerialized]
		public Transform backingOutline_Transform;
		[System.NonSerialized]
		public Transform backingShadow_Transform;
		[System.NonSerialized]
		public Transform backing_Transform;
		[System.NonSerialized]
		public Transform exitButtonBacking_Transform;
		[System.NonSerialized]
		public Transform exitButton_Transform;
		[System.NonSerialized]
		public Transform exitIcon_Transform;
		[System.NonSerialized]
		public Transform XPIcon_Transform;
		[System.NonSerialized]
		public Transform XPLabel_Transform;
		[System.NonSerialized]
		public Transform XPAmount_Transform;
		[System.NonSerialized]
		public Transform maxLevelLabel_Transform;
		[System.NonSerialized]
		public Transform maxBacking_Transform;
		[System.NonSerialized]
		public Transform maxDetailLeft_Transform;
		[System.NonSerialized]
		public Transform maxDetailRight_Transform;
		[System.NonSerialized]
		public Transform maxStarLeft1_Transform;
		[System.NonSerialized]
		public Transform maxStarLeft2_Transform;
		[System.NonSerialized]
		public Transform maxStarRight1_Transform;
		[System.NonSerialized]
		public Transform maxStarRight2_Transform;
		[System.NonSerialized]
		public Transform maxDetailRight1_Transform;
		[System.NonSerialized]
		public Transform topSection_Transform;
		[System.NonSerialized]
		public Transform blackBackingBar_Transform;
		[System.NonSerialized]
		public Transform familyLabel_Transform;
		[System.NonSerialized]
		public Transform unitNameLabel_Transform;
		[System.NonSerialized]
		public Transform descriptionLabel_Transform;
		[System.NonSerialized]
		public Transform rarityLabel_Transform;
		[System.NonSerialized]
		public Transform rarityTypeLabel_Transform;
		[System.NonSerialized]
		public Transform archetypeLabel_Transform;
		[System.NonSerialized]
		public Transform archetypeTypeLabel_Transform;
		[System.NonSerialized]
		public Transform rosterDock_Transform;
		[System.NonSerialized]
		public Transform upgradeButtonDock_Transform;
		[System.NonSerialized]
		public Transform attributeGrid_Transform;
		[System.NonSerialized]
		public Transform InfoButton_Transform;
		[System.NonSerialized]
		public Transform InfoText_Transform;
		[System.NonSerialized]
		public Transform InfoInnerInner_Transform;
		[System.NonSerialized]
		public Transform InfoInner_Transform;
		[System.NonSerialized]
		public UIGrid attributeGrid_UIGrid;
		[System.NonSerialized]
		public UILabel XPLabel_UILabel;
		[System.NonSerialized]
		public UILabel XPAmount_UILabel;
		[System.NonSerialized]
		public UILabel maxLevelLabel_UILabel;
		[System.NonSerialized]
		public UILabel familyLabel_UILabel;
		[System.NonSerialized]
		public UILabel unitNameLabel_UILabel;
		[System.NonSerialized]
		public UILabel descriptionLabel_UILabel;
		[System.NonSerialized]
		public UILabel rarityLabel_UILabel;
		[System.NonSerialized]
		public UILabel rarityTypeLabel_UILabel;
		[System.NonSerialized]
		public UILabel archetypeLabel_UILabel;
		[System.NonSerialized]
		public UILabel archetypeTypeLabel_UILabel;
		[System.NonSerialized]
		public UILabel InfoText_UILabel;
		[System.NonSerialized]
		public UIPanel PopupUnitDetails_UIPanel; //PopupUnitDetails
		[System.NonSerialized]
		public UISprite shadowBox_UISprite;
		[System.NonSerialized]
		public UISprite backingOutline_UISprite;
		[System.NonSerialized]
		public UISprite backingShadow_UISprite;
		[System.NonSerialized]
		public UISprite backing_UISprite;
		[System.NonSerialized]
		public UISprite exitButtonBacking_UISprite;
		[System.NonSerialized]
		public UISprite exitButton_UISprite;
		[System.NonSerialized]
		public UISprite exitIcon_UISprite;
		[System.NonSerialized]
		public UISprite XPIcon_UISprite;
		[System.NonSerialized]
		public UISprite maxBacking_UISprite;
		[System.NonSerialized]
		public UISprite maxDetailLeft_UISprite;
		[System.NonSerialized]
		public UISprite maxDetailRight_UISprite;
		[System.NonSerialized]
		public UISprite maxStarLeft1_UISprite;
		[System.NonSerialized]
		public UISprite maxStarLeft2_UISprite;
		[System.NonSerialized]
		public UISprite maxStarRight1_UISprite;
		[System.NonSerialized]
		public UISprite maxStarRight2_UISprite;
		[System.NonSerialized]
		public UISprite maxDetailRight1_UISprite;
		[System.NonSerialized]
		public UISprite blackBackingBar_UISprite;
		[System.NonSerialized]
		public UISprite InfoButton_UISprite;
		[System.NonSerialized]
		public UISprite InfoInnerInner_UISprite;
		[System.NonSerialized]
		public UISprite InfoInner_UISprite;
		[System.NonSerialized]
		public UIWidget popupContainer_UIWidget;

		//There can be only one.
		public static PopupUnitDetails instance;

		/// <summary>
		/// Spawned once under rosterDock_Transform on the first SetContent and reused by later
		/// calls. Cleanup destroys it and sets it to null, so the next SetContent spawns a new one.
		/// </summary>
		private CmpUnitRosterPortrait _roster;

		/// <summary>
		/// Spawned lazily under upgradeButtonDock_Transform. Its click handler is OnUpgradeClick
		/// only when the progress requirement is met; otherwise it gets no handler.
		/// </summary>
		public CmpCurrencyButton currencyButton;
		/// <summary>
		/// May be null when the request carries only a cardDef. SetContent then uses level 1,
		/// progress 0 and not-max, and the upgrade path is never offered.
		/// </summary>
		public CardInst cardInst;
		private UnitType _unitType;
		/// <summary>
		/// Taken from the request and handed to the level-up screen as its onClose.
		/// </summary>
		public System.Action onLevelUpCallback;
		public SceneProp sceneProp;
		/// <summary>
		/// Chosen by card type in SetContent: a TeamFighterDef for troops, a PrincessDef for
		/// heroes.
		/// </summary>
		private UnitDef _unitDef;
		/// <summary>
		/// Progression entry for curLevel and the card's rarity. amount is the progress needed to
		/// upgrade, cost is the soft-currency price, and xp is the XP shown and later spawned on
		/// level up.
		/// </summary>
		[System.NonSerialized]
		public UnitLevelRarityProgression progDefRarity;
		/// <summary>
		/// Entry for curLevel + 1. It can be null, and ShowLevelUpScreen checks for that before
		/// reading amount.
		/// </summary>
		[System.NonSerialized]
		public UnitLevelRarityProgression nextProgDefRarity;

		/// <summary>
		/// Filled only through cardInst.MaxLevel's out parameter. When there is no instance it
		/// keeps whatever value an earlier SetContent left.
		/// </summary>
		[System.NonSerialized]
		public int finalCountIfUpgraded;
		[System.NonSerialized]
		public int currentProgress;
		[System.NonSerialized]
		public int defId;
		[System.NonSerialized]
		public int curLevel;
		/// <summary>
		/// Attribute values at curLevel and curLevel + 1, captured in SetContent before any
		/// upgrade. The health, power, speed and def pairs become the level-up screen's stat rows.
		/// </summary>
		[System.NonSerialized]
		public float curHP;
		[System.NonSerialized]
		public float curAutoAttackRate;
		[System.NonSerialized]
		public float curPower;
		[System.NonSerialized]
		public float curSpeed;
		[System.NonSerialized]
		public float curDef;
		[System.NonSerialized]
		public float nextHP;
		[System.NonSerialized]
		public float nextPower;
		[System.NonSerialized]
		public float nextSpeed;
		[System.NonSerialized]
		public float nextDef;
		[System.NonSerialized]
		public float nextDps;
		[System.NonSerialized]
		public float nextAutoAttackRate;

		/// <summary>
		/// First set from cardInst.MaxLevel, then overwritten by the out parameter of
		/// GetProgressionForLevelAndRarity, so the progression file has the final say.
		/// </summary>
		[System.NonSerialized]
		public bool currentlyMaxLevel;
		/// <summary>
		/// Overwritten the same way by the progression lookup for curLevel + 1, and passed to the
		/// level-up screen as maxed.
		/// </summary>
		[System.NonSerialized]
		public bool nextLevelIsMax;
		/// <summary>
		/// True only when an instance exists, the card is not at max level, and currentProgress
		/// &gt;= progDefRarity.amount. For example, progress 12 against amount 10 gives true.
		/// </summary>
		[System.NonSerialized]
		public bool canUpgrade;
		/// <summary>
		/// The negation of currentlyMaxLevel. It controls whether the XP row and the "+N" deltas
		/// appear.
		/// </summary>
		[System.NonSerialized]
		public bool canShowNext;

		/// <summary>
		/// Saved in Init before currencies are forced on. OnClosed restores it only on a plain
		/// close, with no upgrade.
		/// </summary>
		public OverlayElementType prevMask;

		/// <summary>
		/// Set after a successful troop upgrade. OnClosed then opens ScreenLevelUp instead of
		/// restoring prevMask, and clears the flag.
		/// </summary>
		public bool levelUpScreenOnClose;

		/// <summary>
		/// Set by the hero upgrade callback so that OnClosed hands upgradeCardResponse to
		/// ScreenPrincessEdit. Init resets it for each showing.
		/// </summary>
		public bool handlePrincessLevelup;
		public UpgradeCardResponse upgradeCardResponse;
		public PopupUnitDetailsRequest request;
		/// <summary>
		/// Spawned twice in TransInCR, at the two outer star positions, when the card is at max
		/// level.
		/// </summary>
		public ParticleEffectArgs maxedEffect;

		/// <summary>
		/// Rows in display order. They are cleared at the start of each SetContent and in Cleanup,
		/// which also sets the list to null.
		/// </summary>
		public System.Collections.Generic.List<CmpUnitAttributeDisplay> attributes = new System.Collections.Generic.List<CmpUnitAttributeDisplay>();

		//===============================================================
		/// <summary>Called as the screen is being created.</summary>
		//===============================================================
		public void Awake()
		{
			//Dictionary to hold locally named sub-components
			System.Collections.Generic.Dictionary<string, Component> dic;
			// Collects components under this object into a dictionary keyed by strings of the form
			// "objectName_ComponentType". Each Set call below fills the field whose key it names.
			InstaFinderUtils.Dic(gameObject, out dic);
			//Setup locally named sub-component references.
			InstaFinderUtils.Set(ref shadowBox_BoxCollider2D, "shadowBox_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref exitButton_BoxCollider2D, "exitButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref InfoButton_BoxCollider2D, "InfoButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref PopupUnitDetails_PopupUnitDetails, "PopupUnitDetails_PopupUnitDetails", dic);
			InstaFinderUtils.Set(ref shadowBox_TinyButton, "shadowBox_TinyButton", dic);
			InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", dic);
			InstaFinderUtils.Set(ref InfoButton_TinyButton, "InfoButton_TinyButton", dic);
			InstaFinderUtils.Set(ref XPLabel_TinyLabel, "XPLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref XPAmount_TinyLabel, "XPAmount_TinyLabel", dic);
			InstaFinderUtils.Set(ref maxLevelLabel_TinyLabel, "maxLevelLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref familyLabel_TinyLabel, "familyLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref unitNameLabel_TinyLabel, "unitNameLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref descriptionLabel_TinyLabel, "descriptionLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref rarityLabel_TinyLabel, "rarityLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref rarityTypeLabel_TinyLabel, "rarityTypeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref archetypeLabel_TinyLabel, "archetypeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref archetypeTypeLabel_TinyLabel, "archetypeTypeLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref InfoText_TinyLabel, "InfoText_TinyLabel", dic);
			InstaFinderUtils.Set(ref PopupUnitDetails_Transform, "PopupUnitDetails_Transform", dic);
			InstaFinderUtils.Set(ref shadowBox_Transform, "shadowBox_Transform", dic);
			InstaFinderUtils.Set(ref popupContainer_Transform, "popupContainer_Transform", dic);
			InstaFinderUtils.Set(ref backingOutline_Transform, "backingOutline_Transform", dic);
			InstaFinderUtils.Set(ref backingShadow_Transform, "backingShadow_Transform", dic);
			InstaFinderUtils.Set(ref backing_Transform, "backing_Transform", dic);
			InstaFinderUtils.Set(ref exitButtonBacking_Transform, "exitButtonBacking_Transform", dic);
			InstaFinderUtils.Set(ref exitButton_Transform, "exitButton_Transform", dic);
			InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", dic);
			InstaFinderUtils.Set(ref XPIcon_Transform, "XPIcon_Transform", dic);
			InstaFinderUtils.Set(ref XPLabel_Transform, "XPLabel_Transform", dic);
			InstaFinderUtils.Set(ref XPAmount_Transform, "XPAmount_Transform", dic);
			InstaFinderUtils.Set(ref maxLevelLabel_Transform, "maxLevelLabel_Transform", dic);
			InstaFinderUtils.Set(ref maxBacking_Transform, "maxBacking_Transform", dic);
			InstaFinderUtils.Set(ref maxDetailLeft_Transform, "maxDetailLeft_Transform", dic);
			InstaFinderUtils.Set(ref maxDetailRight_Transform, "maxDetailRight_Transform", dic);
			InstaFinderUtils.Set(ref maxStarLeft1_Transform, "maxStarLeft1_Transform", dic);
			InstaFinderUtils.Set(ref maxStarLeft2_Transform, "maxStarLeft2_Transform", dic);
			InstaFinderUtils.Set(ref maxStarRight1_Transform, "maxStarRight1_Transform", dic);
			InstaFinderUtils.Set(ref maxStarRight2_Transform, "maxStarRight2_Transform", dic);
			InstaFinderUtils.Set(ref maxDetailRight1_Transform, "maxDetailRight1_Transform", dic);
			InstaFinderUtils.Set(ref topSection_Transform, "topSection_Transform", dic);
			InstaFinderUtils.Set(ref blackBackingBar_Transform, "blackBackingBar_Transform", dic);
			InstaFinderUtils.Set(ref familyLabel_Transform, "familyLabel_Transform", dic);
			InstaFinderUtils.Set(ref unitNameLabel_Transform, "unitNameLabel_Transform", dic);
			InstaFinderUtils.Set(ref descriptionLabel_Transform, "descriptionLabel_Transform", dic);
			InstaFinderUtils.Set(ref rarityLabel_Transform, "rarityLabel_Transform", dic);
			InstaFinderUtils.Set(ref rarityTypeLabel_Transform, "rarityTypeLabel_Transform", dic);
			InstaFinderUtils.Set(ref archetypeLabel_Transform, "archetypeLabel_Transform", dic);
			InstaFinderUtils.Set(ref archetypeTypeLabel_Transform, "archetypeTypeLabel_Transform", dic);
			InstaFinderUtils.Set(ref rosterDock_Transform, "rosterDock_Transform", dic);
			InstaFinderUtils.Set(ref upgradeButtonDock_Transform, "upgradeButtonDock_Transform", dic);
			InstaFinderUtils.Set(ref attributeGrid_Transform, "attributeGrid_Transform", dic);
			InstaFinderUtils.Set(ref InfoButton_Transform, "InfoButton_Transform", dic);
			InstaFinderUtils.Set(ref InfoText_Transform, "InfoText_Transform", dic);
			InstaFinderUtils.Set(ref InfoInnerInner_Transform, "InfoInnerInner_Transform", dic);
			InstaFinderUtils.Set(ref InfoInner_Transform, "InfoInner_Transform", dic);
			InstaFinderUtils.Set(ref attributeGrid_UIGrid, "attributeGrid_UIGrid", dic);
			InstaFinderUtils.Set(ref XPLabel_UILabel, "XPLabel_UILabel", dic);
			InstaFinderUtils.Set(ref XPAmount_UILabel, "XPAmount_UILabel", dic);
			InstaFinderUtils.Set(ref maxLevelLabel_UILabel, "maxLevelLabel_UILabel", dic);
			InstaFinderUtils.Set(ref familyLabel_UILabel, "familyLabel_UILabel", dic);
			InstaFinderUtils.Set(ref unitNameLabel_UILabel, "unitNameLabel_UILabel", dic);
			InstaFinderUtils.Set(ref descriptionLabel_UILabel, "descriptionLabel_UILabel", dic);
			InstaFinderUtils.Set(ref rarityLabel_UILabel, "rarityLabel_UILabel", dic);
			InstaFinderUtils.Set(ref rarityTypeLabel_UILabel, "rarityTypeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref archetypeLabel_UILabel, "archetypeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref archetypeTypeLabel_UILabel, "archetypeTypeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref InfoText_UILabel, "InfoText_UILabel", dic);
			InstaFinderUtils.Set(ref PopupUnitDetails_UIPanel, "PopupUnitDetails_UIPanel", dic);
			InstaFinderUtils.Set(ref shadowBox_UISprite, "shadowBox_UISprite", dic);
			InstaFinderUtils.Set(ref backingOutline_UISprite, "backingOutline_UISprite", dic);
			InstaFinderUtils.Set(ref backingShadow_UISprite, "backingShadow_UISprite", dic);
			InstaFinderUtils.Set(ref backing_UISprite, "backing_UISprite", dic);
			InstaFinderUtils.Set(ref exitButtonBacking_UISprite, "exitButtonBacking_UISprite", dic);
			InstaFinderUtils.Set(ref exitButton_UISprite, "exitButton_UISprite", dic);
			InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", dic);
			InstaFinderUtils.Set(ref XPIcon_UISprite, "XPIcon_UISprite", dic);
			InstaFinderUtils.Set(ref maxBacking_UISprite, "maxBacking_UISprite", dic);
			InstaFinderUtils.Set(ref maxDetailLeft_UISprite, "maxDetailLeft_UISprite", dic);
			InstaFinderUtils.Set(ref maxDetailRight_UISprite, "maxDetailRight_UISprite", dic);
			InstaFinderUtils.Set(ref maxStarLeft1_UISprite, "maxStarLeft1_UISprite", dic);
			InstaFinderUtils.Set(ref maxStarLeft2_UISprite, "maxStarLeft2_UISprite", dic);
			InstaFinderUtils.Set(ref maxStarRight1_UISprite, "maxStarRight1_UISprite", dic);
			InstaFinderUtils.Set(ref maxStarRight2_UISprite, "maxStarRight2_UISprite", dic);
			InstaFinderUtils.Set(ref maxDetailRight1_UISprite, "maxDetailRight1_UISprite", dic);
			InstaFinderUtils.Set(ref blackBackingBar_UISprite, "blackBackingBar_UISprite", dic);
			InstaFinderUtils.Set(ref InfoButton_UISprite, "InfoButton_UISprite", dic);
			InstaFinderUtils.Set(ref InfoInnerInner_UISprite, "InfoInnerInner_UISprite", dic);
			InstaFinderUtils.Set(ref InfoInner_UISprite, "InfoInner_UISprite", dic);
			InstaFinderUtils.Set(ref popupContainer_UIWidget, "popupContainer_UIWidget", dic);
			//Basic setup
			closeWithEscape = true;
			// The exit button and the full-screen shadow box both go through TryClose, so neither
			// can close the popup while an upgrade request is pending.
			exitButton_TinyButton.clickCallback = TryClose;
			// A click sound id of 0 is treated as unset, so a sound configured on the prefab is
			// kept.
			if(exitButton_TinyButton.clickSoundId == 0)
			{
				exitButton_TinyButton.clickSoundId = (int)GameDefinition.closeWindowSoundEffect;
			}
			shadowBox_TinyButton.clickCallback = TryClose;
			// The static instance points at the most recently awakened popup.
			instance = this;
		}
		//===============================================================
		/// <summary>This is called after Awake() to inform the code
		/// what object instance and obj lineage it will handle.</summary>
		//===============================================================
		public override void Init()
		{
			base.Init();
			// Cleared here so a flag left over from an earlier hero upgrade cannot send a later
			// plain close into the princess-upgrade path.
			handlePrincessLevelup = false;
			OnScreenSizeChange();
			// The mask must be saved before ShowOverlayBits replaces it; otherwise OnClosed would
			// restore the currencies-only mask.
			prevMask = ScreenOverlay.currentMask;
			GAME.ShowOverlayBits(OverlayElementType.currencies);
			// Snaps the overlay's level bar when its displayed XP differs from the player's XP, so
			// it starts in sync before an upgrade changes XP.
			if(ScreenOverlay.instance.currentVisualXP != PlayerManager.XP)
			{
				ScreenOverlay.instance.ForceSnapLevelAndProgress();
			}
		}
		//===============================================================
		/// <summary>Called when the screen size is changed/altered.</summary>
		//===============================================================
		public override void OnScreenSizeChange()
		{
			base.OnScreenSizeChange();
			// Stretches the shadow sprite to the maximum screen size so the backdrop button behind
			// the popup covers the screen after a resize.
			TinyUI.SetMaxDimensions(shadowBox_UISprite);
			shadowBox_TinyButton.ignoreOnPressFeedback = true;
		}
		//=============================================================
		/// <summary>This is called when the UI object is first opened.
		///	Use it to fill its content with the data from the server.
		/// </summary>
		//=============================================================
		public override void SetContent(System.Object request)
		{
			// Shows the exit button again, because OnUpgradeClick hides it and a successful
			// upgrade closes the popup without showing it.
			exitButton_Transform.SetActive(true);
			levelUpScreenOnClose = false;
			// The request must be a PopupUnitDetailsRequest; any other type throws
			// InvalidCastException at this cast.
			PopupUnitDetailsRequest r = (PopupUnitDetailsRequest)request;
			this.request = r;
			cardInst = r.card;
			sceneProp = r.sceneProp;
			onLevelUpCallback = r.onLevelUpCallback;
			// The XP row and the max label start hidden; they are switched on below once
			// canShowNext and currentlyMaxLevel are known.
			XPLabel_Transform.SetActive(false);
			XPIcon_Transform.SetActive(false);
			XPAmount_Transform.SetActive(false);
			maxLevelLabel_Transform.SetActive(false);

			if(_roster == null)
			{
				_roster = CmpUnitRosterPortrait.Spawn(rosterDock_Transform);
				_roster.transform.localPosition = Vector2.zero;
			}
			// Without an instance the card comes from the request's cardDef and is shown at level
			// 1.
			bool instNotNull = (cardInst != null);
			CardDef cardDef = instNotNull ? cardInst.CardDef : r.cardDef;
			curLevel = instNotNull ? cardInst.level : 1;

			_roster.SetContent(cardDef, cardInst, null, null, null, false);
			_roster.NotClickable();
			_roster.ManaCostDock_Transform.SetActive(false);

			if(currencyButton == null)
			{
				currencyButton = CmpCurrencyButton.Spawn(upgradeButtonDock_Transform);
			}
			// Removes the rows from any earlier showing before new ones are added.
			TinyCmp.CleanupTinyCmpList(attributes);

			// These values are provisional; the progression lookups below replace both flags.
			currentlyMaxLevel = instNotNull ? cardInst.MaxLevel(out finalCountIfUpgraded) : false;
			nextLevelIsMax = instNotNull ? cardInst.NextLevelIsMax() : false;

			unitNameLabel_UILabel.text = cardDef.Name;
			descriptionLabel_UILabel.text = cardDef.Desc;
			if(cardDef.cardType == eCardType.Troop)
			{
				_roster.ManaCostDock_Transform.SetActive(true);
				_unitDef = TinyDefinition.LookupDefinition<TeamFighterDef>(cardDef.typeDefId);
			}
			else if(cardDef.cardType == eCardType.Hero)
			{
				_unitDef = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);
			}
			else{}

			// Looks up the current and next entries. Their out parameters set the max-level flags
			// that decide the button, the XP row and the deltas.
			progDefRarity = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(curLevel, cardDef.rarity, out currentlyMaxLevel);
			currentProgress = instNotNull ? cardInst.progress : 0;
			nextProgDefRarity = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(curLevel + 1, cardDef.rarity, out nextLevelIsMax);
			// Sets up the button without a click handler; the branch near the end sets its final
			// content and visibility.
			if(!currentlyMaxLevel)
			{
				currencyButton.SetContent(eCurrencyType.SoftCurrency, progDefRarity.cost, null, TinyLoc.GetText("ui_common_upgrade"));
			}

			canUpgrade = currentlyMaxLevel ? false : false;
			// Without an instance canUpgrade stays false, because the line above yields false in
			// every case.
			if(instNotNull)
			{
				canUpgrade = currentlyMaxLevel ? false : currentProgress >= progDefRarity.amount;
			}
			canShowNext = currentlyMaxLevel ? false : true;

			rarityTypeLabel_UILabel.text = cardDef.rarity.LocalizedName();
			archetypeTypeLabel_TinyLabel.Token = _unitDef.archetype.Token();
			rarityTypeLabel_UILabel.color = GameDefinition.GetRarityColor(cardDef.rarity);
			familyLabel_UILabel.text = _unitDef.faction.LocalizedName();

			XPLabel_Transform.SetActive(canShowNext);
			XPIcon_Transform.SetActive(canShowNext);
			XPAmount_Transform.SetActive(canShowNext);
			// When progDefRarity is null the amount label is empty rather than "+0".
			XPAmount_UILabel.text = progDefRarity != null ? "+" + progDefRarity.xp.ToCommaString() : string.Empty;

			curHP = _unitDef.GetAttribVal(Attrib.Health, curLevel);
			curPower = _unitDef.GetAttribVal(Attrib.Power, curLevel);
			curSpeed = _unitDef.GetAttribVal(Attrib.Speed, curLevel);
			curDef = _unitDef.GetAttribVal(Attrib.SpeedRandomOffset, curLevel);
			curAutoAttackRate = _unitDef.GetAttribVal(Attrib.AutoAttackRate, curLevel);
			nextHP = _unitDef.GetAttribVal(Attrib.Health, curLevel + 1);
			nextPower = _unitDef.GetAttribVal(Attrib.Power, curLevel + 1);
			nextSpeed = _unitDef.GetAttribVal(Attrib.Speed, curLevel + 1);
			nextDef = _unitDef.GetAttribVal(Attrib.SpeedRandomOffset, curLevel + 1);
			nextAutoAttackRate = _unitDef.GetAttribVal(Attrib.AutoAttackRate, curLevel + 1);

			AddAttributeFromAttrib(Attrib.Health, "UnitInfo_Health_Icon");
			// DPS grows linearly with the Power growth per level. For example, dps 100, growth 8
			// at level 3 gives 100 + 8*2 = 116 now and 100 + 8*3 = 124 next, shown as "116" with
			// "+8".
			float curdps = _unitDef.dps + _unitDef.GetAttribGrowth(Attrib.Power) * (curLevel - 1);
			nextDps = _unitDef.dps + _unitDef.GetAttribGrowth(Attrib.Power) * curLevel;
			// The delta is rounded to a whole number. A zero or negative delta, or a card at max
			// level, shows no delta text.
			float deltadps = canShowNext ? Mathf.RoundToInt(nextDps - curdps) : 0;
			string deltadps_Str = canShowNext && deltadps > 0 ? "+" + deltadps.ToString("0") : string.Empty;
			AddAttribute("UnitInfo_DPS_Icon", TinyLoc.GetText("ui_common_dps"), Mathf.RoundToInt(curdps).ToString("0"), deltadps_Str, UILabel.Overflow.ResizeFreely);

			AddAttributeFromAttrib(Attrib.Power, "UnitInfo_Power_Icon");
			// The attack rate is shown through a localized seconds template by replacing {TIME}.
			// Modifier None keeps the template's own casing instead of uppercasing it.
			AddAttributeFromAttrib(Attrib.AutoAttackRate, "UnitInfo_DPS_Icon", delegate(float val)
			{
				return TinyLoc.GetText("date_time_seconds").Replace("{TIME}", val.ToString());
			}, UILabel.Modifier.None);

			// No armor row is shown for None or Hero armor types. The attack-type row below is
			// also skipped for Hero armor, whatever the attack type.
			if(_unitDef.armorType != eArmorTypes.None && _unitDef.armorType != eArmorTypes.Hero)
			{
				AddAttribute("UnitInfo_Defense_Icon", TinyLoc.GetText("ui_common_defence_type"), _unitDef.armorType.LocalizedName(), string.Empty, UILabel.Overflow.ShrinkContent);
			}
			if(_unitDef.autoAttackType != eAutoAttackTypes.None && _unitDef.armorType != eArmorTypes.Hero)
			{
				AddAttribute("UnitInfo_Power_Icon", TinyLoc.GetText("ui_common_attack_type"), _unitDef.autoAttackType.LocalizedName(), string.Empty, UILabel.Overflow.ShrinkContent);
			}

			// Princess definitions get no targets row; every unit gets the range row.
			if(!(_unitDef is PrincessDef))
			{
				AddAttribute("UnitInfo_Targets_Icon", TinyLoc.GetText("ui_common_targets"), _unitDef.targetType.LocalizedName(), string.Empty, UILabel.Overflow.ShrinkContent);
			}
			AddAttribute("UnitInfo_Range_Icon", TinyLoc.GetText("ui_common_range"), _unitDef.rangeType.LocalizedName(), string.Empty, UILabel.Overflow.ShrinkContent);

			// Speed is shown as a token text from speedValueTokens instead of a number; the
			// numeric delta is still shown.
			AddAttributeFromAttrib(Attrib.Speed, "UnitInfo_Speed_Icon", speedVal => ValueToken.GetText(GameDefinition.speedValueTokens, speedVal));

			// Adds one row per specialism, with its name and its description as the second line
			// and no delta.
			for(int i = 0; i < _unitDef.specialisms.Count; i++)
			{
				SpecialismDef current = _unitDef.specialisms[i];
				AddAttribute(current.icon, TinyLoc.GetText(current.nameToken), TinyLoc.GetText(current.descToken));
			}
			// The button shows only when progress covers the requirement. Otherwise it is hidden,
			// and its price is set so that it stays unaffordable even if shown.
			if(currentlyMaxLevel)
			{
				TinyTransformExtensions.SetActive(currencyButton.transform, false);
				maxLevelLabel_Transform.SetActive(true);
			}
			else
			{
				if(currentProgress >= progDefRarity.amount)
				{
					TinyTransformExtensions.SetActive(currencyButton.transform, true);
					currencyButton.SetContent(eCurrencyType.SoftCurrency, progDefRarity.cost, OnUpgradeClick, TinyLoc.GetText("ui_common_upgrade"));
				}
				else
				{
					TinyTransformExtensions.SetActive(currencyButton.transform, false);
					currencyButton.SetContent(eCurrencyType.SoftCurrency, 9999, null, TinyLoc.GetText("ui_common_upgrade")); //Spoofed so that player cannot upgrade
				}
			}

			// The request can hide the button in every case, even when an upgrade is possible.
			if(r.hideUpgradeButton)
			{
				TinyTransformExtensions.SetActive(currencyButton.transform, false);
			}
			// Runs after every row is added so the grid lays them out in sibling order.
			attributeGrid_UIGrid.Reposition();
		}
		/// <summary>
		/// Builds a row from a unit attribute at curLevel, with a "+N" delta toward curLevel + 1.
		/// For example, Health 520 now and 560 next shows "520" with "+40". A customFinalVal
		/// formats only the current value; the delta stays numeric.
		/// </summary>
		private void AddAttributeFromAttrib(Attrib attrib, string iconName, System.Func<float, string> customFinalVal = null, UILabel.Modifier modifier = UILabel.Modifier.ToUppercase)
		{
			float curVal = _unitDef.GetAttribVal(attrib, curLevel);
			float nextVal = _unitDef.GetAttribVal(attrib, curLevel + 1);
			float deltaVal = canShowNext ? Mathf.RoundToInt(nextVal - curVal) : 0;
			string deltaVal_Str = canShowNext && deltaVal > 0 ? "+" + deltaVal.ToString("0") : string.Empty;
			string finalVal = curVal.ToString("0");
			if(customFinalVal != null)
			{
				finalVal = customFinalVal(curVal);
			}
			AddAttribute(iconName, attrib.LocalizedName(), finalVal, deltaVal_Str, UILabel.Overflow.ResizeFreely, modifier);
		}
		private void AddAttribute(string iconName, string lineOne, string lineTwo, string lineThree = "", UILabel.Overflow overFlow = UILabel.Overflow.ShrinkContent, UILabel.Modifier modifier = UILabel.Modifier.ToUppercase)
		{
			// Each row gets its sibling index from the current count, so rows appear in the order
			// AddAttribute is called.
			CmpUnitAttributeDisplay cmp = CmpUnitAttributeDisplay.Spawn(attributeGrid_Transform);
			cmp.SetContent(iconName, lineOne, lineTwo, lineThree);
			cmp.amountLabel_UILabel.overflowMethod = overFlow;
			// Recreates the list after Cleanup has set it to null.
			if(attributes == null)
			{
				attributes = new System.Collections.Generic.List<CmpUnitAttributeDisplay>();
			}
			cmp.amountLabel_UILabel.modifier = modifier;
			cmp.transform.SetSiblingIndex(attributes.Count);
			attributes.Add(cmp);
		}
		private void TryClose()
		{
			// Ignores close requests while an upgrade is pending, so callback state is not lost.
			if(inServerRequest == false)
			{
				Close();
			}
		}

		public override bool CanCloseWithEscape()
		{
			// Escape never closes the popup during the tutorial's first chest opening.
			if(TutorialManager.InFirstChestOpen)
				return false;
			return base.CanCloseWithEscape();
		}

		private void OnUpgradeClick()
		{
			// The inServerRequest guard stops a second click from sending a duplicate upgrade.
			if(_roster != null && inServerRequest == false)
			{
				// Freezes the overlay's level fill and hides the exit and upgrade controls for the
				// duration of the request. Each failure path below restores them.
				ScreenOverlay.canUpdateLevelFill = false;
				closeWithEscape = false;
				exitButton_Transform.SetActive(false);
				currencyButton.transform.SetActive(false);
				inServerRequest = true;
				if(_roster.cardInst.CardDef.cardType == eCardType.Troop)
				{
					// The troop path upgrades through the roster portrait. Failure restores the
					// controls and keeps the popup open. Success flags the level-up screen, hides
					// team-edit UI and closes, and OnClosed takes it from there.
					_roster.UpgradeClick(delegate(UpgradeCardResponse response)
					{
						closeWithEscape = true;
						inServerRequest = false;
						if(!response.success)
						{
							exitButton_Transform.SetActive(true);
							currencyButton.transform.SetActive(true);
							ScreenOverlay.canUpdateLevelFill = true;
						}
						else
						{
							levelUpScreenOnClose = true;
							if(TinyUI.IsShowingUI<ScreenTeamEdit>())
							{
								ScreenTeamEdit.instance.Hide();
							}
							ScreenMain.ShowNavButtons(false);
							InnerScreenTeam.selections.Toggle(false, .2f);
							Close();
						}
					});
				}
				else if(_roster.cardInst.CardDef.cardType == eCardType.Hero)
				{
					inServerRequest = true;
					// The hero path needs ScreenPrincessEdit to be showing with a selected card.
					// It upgrades that card rather than _roster.cardInst, after first setting the
					// edit screen's visuals to it.
					if(TinyUI.IsShowingUI<ScreenPrincessEdit>() && ScreenPrincessEdit.instance != null && ScreenPrincessEdit.instance.selectedCardInst != null)
					{
						ScreenPrincessEdit.instance.SetCurrentPrincessVisualAndStats(ScreenPrincessEdit.instance.selectedCardInst.cardDefId);
						PlayerDataMediator.UpgradeCard(ScreenPrincessEdit.instance.selectedCardInst, delegate(UpgradeCardResponse response)
						{
							handlePrincessLevelup = true;
							inServerRequest = false;
							Close();
							// Stored for OnClosed, which passes it to
							// ScreenPrincessEdit.OnHeroUpgraded.
							upgradeCardResponse = response;
						});
					}
					else
					{
						// No princess edit context is available, so the controls are restored and
						// no request is sent.
						closeWithEscape = true;
						inServerRequest = false;
						exitButton_Transform.SetActive(true);
						currencyButton.transform.SetActive(true);
						ScreenOverlay.canUpdateLevelFill = true;
					}
				}
			}
		}

		//===============================================================
		/// <summary>This is called every frame by the GAME.</summary>
		//===============================================================
		public override void Tick(float dt)
		{
			base.Tick(dt);
		}
		//===============================================================
		/// <summary>Called to clean up any memory that will not be removed
		///	by typical garbage collection methods.</summary>
		//===============================================================
		public override void Cleanup()
		{
			// Destroys the spawned rows, portrait and button and sets the references to null, so
			// the next SetContent or AddAttribute creates fresh ones.
			TinyCmp.CleanupTinyCmpList(attributes);
			attributes = null;
			_roster.Destroy();
			_roster = null;

			currencyButton.Destroy();
			currencyButton = null;

			base.Cleanup();
		}
		//===============================================================
		/// <summary>Called after the transition completes.</summary>
		//===============================================================
		public override void OnClosed()
		{
			base.OnClosed();
			// The three paths are exclusive, and only a close without an upgrade restores the
			// overlay mask saved in Init.
			if(handlePrincessLevelup)
			{
				ScreenPrincessEdit.instance.OnHeroUpgraded(upgradeCardResponse);
			}
			else if(levelUpScreenOnClose)
			{
				ShowLevelUpScreen();
				levelUpScreenOnClose = false;
			}
			else
			{
				GAME.ShowOverlayBits(prevMask);
			}
		}
		//===============================================================
		/// <summary>Opens the level up screen</summary>
		//===============================================================
		private void ShowLevelUpScreen()
		{
			// Fires the request's start hook, then opens ScreenLevelUp from the values SetContent
			// captured before the upgrade: the level goes from curLevel to curLevel + 1, the XP
			// comes from the current entry, and the card counts come from the current and next
			// entries.
			TinyDelegateExtensions.SafeInvoke(request.onLevelUpStart);
			TinyUI.Show<ScreenLevelUp>(false, true, new LevelUpContent
			{
				cardInst = cardInst,
				cheerAnimSequence = new eSpineAnimationType[]{eSpineAnimationType.Victory, eSpineAnimationType.Attack },
				currentLevel = curLevel,
				finalLevel = curLevel + 1,
				xpAmountToSpawn = progDefRarity.xp,
				currentCardCount = currentProgress,
				maxCardCount = progDefRarity.amount,
				nextCardCount = nextProgDefRarity != null ? nextProgDefRarity.amount : 0,
				maxed = nextLevelIsMax,
				finalCardCount = finalCountIfUpgraded,
				propToFocusOn = sceneProp,
				onClose = onLevelUpCallback,
				statsIncreased = new StatIncreaseContent[]
				{
					new StatIncreaseContent()
					{
						statName = TinyLoc.GetText("ui_attribute_name_0"),//Health
						statIcon = "UnitInfo_Health_Icon",
						currentAmount = curHP,
						finalValue = nextHP,
						positive = true,
						decimalPoints = 0
					},
					new StatIncreaseContent()
					{
						statName = TinyLoc.GetText("ui_attribute_name_2"),//Power
						statIcon = "UnitInfo_Power_Icon",
						currentAmount = curPower,
						finalValue = nextPower,
						positive = true,
						decimalPoints = 0
					},
					new StatIncreaseContent()
					{
						statName = TinyLoc.GetText("ui_attribute_name_1"),//Speed
						statIcon = "UnitInfo_Speed_Icon",
						currentAmount = curSpeed,
						finalValue = nextSpeed,
						positive = true,
						decimalPoints = 1
					},
					new StatIncreaseContent()
					{
						statName = TinyLoc.GetText("ui_attribute_name_13"),//Defense
						statIcon = "UnitInfo_Defense_Icon",
						currentAmount = curDef,
						finalValue = nextDef,
						positive = true,
						decimalPoints = 0
					},
				}
			});
		}
		//==============================================================
		/// <summary>This class allows us to transition in an object.
		///	Anything else that happens in sequence must be handled in the
		///	coroutine. This is only called at the initial status of the UI.
		/// </summary>
		//==============================================================
		public override System.Collections.IEnumerator TransInCR()
		{
			// Fades the panel in first. Only then, for a card at max level, does it flash the max
			// label and spawn the maxed effect at both outer stars.
			yield return FadeInCR(PopupUnitDetails_UIPanel, 1f);
			if(currentlyMaxLevel)
			{
				FullFlash(maxLevelLabel_Transform);
				CmpParticleEffect.Spawn(maxedEffect, maxStarLeft2_Transform.position);
				CmpParticleEffect.Spawn(maxedEffect, maxStarRight2_Transform.position);
			}
		}
		//==============================================================
		/// <summary>This class allows us to transition out an object.
		///	Anything else that happens in sequence must be handled in the
		///	coroutine. Call if there is anything that needs to happen at the
		///	end of the closing process such as destory or level change.</summary>
		//==============================================================
		public override System.Collections.IEnumerator TransOutCR()
		{
			// Fades the panel out; the close steps in OnClosed follow this transition.
			yield return FadeOutCR(PopupUnitDetails_UIPanel);
		}
	}
}
