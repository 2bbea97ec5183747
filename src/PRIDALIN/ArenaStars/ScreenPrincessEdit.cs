/*
 * Runs the screen for browsing the hero roster and editing one princess: her stats, abilities,
 * lore and skins. Init spawns the roster slots and attribute bars, then
 * SetCurrentPrincessVisualAndStats fills stats, abilities, roster marks and the skin list for
 * whichever card is displayed. SetState fades between the stats panels and the skin and color
 * panels. Skin browsing changes currentSkinIndex through the arrow buttons: LateUpdate feeds the
 * count and index to ScreenMain.cycleGrid, and SetVisibility places and dresses the display props.
 * The state-switch and ability-slide coroutines are kept in fields and stopped before a new one
 * starts. Upgrading goes through PlayerDataMediator, after which this screen hides and reopens
 * when the level-up screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Selects which panel group StateSwitchCR activates.
	/// </summary>
	public enum PrincessEditState { Stats, Skins }

    public partial class ScreenPrincessEdit : UIBase
    {
		/// <summary>
		/// Set by Awake to the component that last ran it.
		/// </summary>
		public static ScreenPrincessEdit instance;
		/// <summary>
		/// Holds the roster slots in the order of the sorted hero card list.
		/// SetCurrentPrincessVisualAndStats updates them by position, so its list and this one must
		/// have the same length and order.
		/// </summary>
		public List<CmpPrincessRoster> cmpRosters = new List<CmpPrincessRoster>();
		public List<CmpAttribProg> cmpAttribs = new List<CmpAttribProg>();
		public List<CmpAbilityPreview> cmpAbilities = new List<CmpAbilityPreview>();
		public List<CmpPrincessSkinSlot> cmpSkins = new List<CmpPrincessSkinSlot>();
		public List<CmpColorSlot> cmpColors = new List<CmpColorSlot>();
		/// <summary>
		/// The overlay mask captured in Init, before the currencies overlay replaces it, and
		/// restored by TransOutCR.
		/// </summary>
		public OverlayElementType prevMask; 
		public Transform[] stats;
		public Transform[] customizables;
		public float currentArrowAlphaGoal = 1f;
		/// <summary>
		/// Velocity that NGUIExtensions.SmoothTo carries between Tick calls. One value serves both
		/// arrow containers because they share one alpha.
		/// </summary>
		public float currentArrowV = 1f;
		/// <summary>
		/// The running state-switch coroutine, or null. SetState stops it before starting another.
		/// </summary>
		public Coroutine stateSwitchCR;
		public UnitLevelRarityProgression progDef;
		public UnitLevelRarityProgression nextProgDef;
		/// <summary>
		/// Written by MaxLevel's out parameter and passed to the level-up screen as the final card
		/// count.
		/// </summary>
		public int finalCountIfUpgraded;
		public int currentCount;
		/// <summary>
		/// SetCurrentPrincessVisualAndStats sets this to false. When TransOutCR finds it true, it
		/// restores the display unit to the current princess.
		/// </summary>
		public bool showingDemoPrincess;
		public PrincessDef currentPrincessDef;
		public CardDef currentCardDef;
		public CardInst currentCardInst;
		public CardInst selectedCardInst;
		public int maxHP;
		public int maxPower;
		public int maxSpeed;
		public int maxDef;
		[NonSerialized]
		public int currentLevel;
		/// <summary>
		/// Stat values at currentLevel; the next* fields below hold the same four stats at
		/// currentLevel + 1. OnHeroUpgraded passes both sets to the level-up screen.
		/// </summary>
		[NonSerialized]
		public float curHP;
		[NonSerialized]
		public float curPower;
		[NonSerialized]
		public float curSpeed;
		[NonSerialized]
		public float curDef;
		[NonSerialized]
		public float nextHP;
		[NonSerialized]
		public float nextPower;
		[NonSerialized]
		public float nextSpeed;
		[NonSerialized]
		public float nextDef;
		/// <summary>
		/// Built in Init from princessBounds' center plus levelUpBoundsOffset, with
		/// levelUpBoundsSize; the level-up screen focuses on it.
		/// </summary>
		[NonSerialized]
		public Bounds levelUpBounds;
		public Vector2 levelUpBoundsOffset;
		public Vector2 levelUpBoundsSize;
		/// <summary>
		/// Set first by MaxLevel and then overwritten by the progression lookup's out value, which
		/// is the one that decides whether nextProgDef is fetched.
		/// </summary>
		public bool currentLevelMaxed;
		public bool nextIsMaxLevel;
		public int currentCardCount;
		public int finalCardCount;
		public float finalAbilitySlideoutX;
		/// <summary>
		/// When this curve is null or has no keys, AbilitiesSlideCR uses the raw progress instead,
		/// giving a linear blend.
		/// </summary>
		public AnimationCurve slideoutCurve;
		[NonSerialized]
		public bool showingAbilities;
		[NonSerialized]
		public bool inAbilitySlideTransition;
		/// <summary>
		/// Slide progress, running from 0 at closed to 1 at open over one second. It is not reset
		/// between toggles, so reversing mid-slide continues from the time already reached.
		/// </summary>
		[NonSerialized]
		public float abilitySlideOutTime;
		public Coroutine abilitySlideoutCR;
		/// <summary>
		/// Invoked once, on the next OnGainFocus, and then cleared.
		/// </summary>
		public Action onShown;
		public const float ARROW_SMOOTH_IN_TIME = 0.15f;

		#region Skin Page
		/// <summary>
		/// Skins of the displayed hero sorted by sortOrder, with a placeholder default skin (id -1)
		/// inserted at index 0.
		/// </summary>
		public List<SkinDef> currentSkinDefs;
		public string currentEquippedSkin;
		public int currentSkinCount;
		/// <summary>
		/// ClickedLeft wraps this index to currentSkinCount - 1 below zero. ClickedRight only
		/// increments it, so it can exceed the count; centeredSkinDef reduces it with modulo.
		/// </summary>
		public int currentSkinIndex;

		public SkinDef centeredSkinDef
		{
			get
			{
				// Requires currentSkinCount above 0, which the placeholder insert guarantees after
				// the first refresh. Example: 4 skins and index 5 give 5 % 4 = 1, the first real
				// skin.
				var counter = Mathf.Abs(currentSkinIndex) % currentSkinCount;
				var result = currentSkinDefs.ClampedElement(counter);
				return result;
			}
		}
		#endregion Skin Page

		public override void Init()
		{
			base.Init();

			// Resetting the index here means LateUpdate, if it runs before the refresh below,
			// feeds the grid index 0.
			currentSkinIndex = 0;
			BackPanel_UIPanel.sortingOrder = 99;

			// Cleanup existing stuffs
			TinyCmp.CleanupTinyCmpList(cmpRosters);
			// Destroys the slots and bars from any earlier Init before new ones are spawned below,
			// so repeated opens do not stack duplicates.
			TinyCmp.CleanupTinyCmpList(cmpAttribs);

			#region Roster

			// Keeps only enabled hero cards and sorts them by their princess's sortOrder.
			// Subtracting gives ascending order: sortOrder 2 against 5 returns -3, so the first
			// card goes first.
			var cardDefs = TinyDefinition.GetDefs<CardDef>().Where((c) => c.cardType == eCardType.Hero && c.enabled).ToList();
			cardDefs.Sort((a, b) =>
			{
				var aPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(a.typeDefId);
				var bPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(b.typeDefId);
				return aPrincessDef.sortOrder - bPrincessDef.sortOrder;
			});

			// Go through each princess and show whether you have it or not
			int numAcquired = 0;
			// BeforePopulate and AfterPopulate must bracket the spawning so the scroll view can
			// size its collider around the finished grid.
			rosterScroll_UIScrollView.BeforePopulate(scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
			for (int i = 0; i < cardDefs.Count; i++)
			{
				var cmp = CmpPrincessRoster.Spawn(rosterGrid_Transform);
				var cDef = cardDefs[i];
				// A null instance means the player does not own this card; numAcquired counts only
				// owned cards.
				var cardInst = PlayerManager.cards.GetInst(cDef.id);
				if (cardInst != null)
				{
					numAcquired++;
				}
				cmp.SetContent(cDef, cardInst, OnClickPrincessRoster);
				// The first flag marks ownership and the second marks the card that is currently
				// equipped as the princess.
				cmp.SetSelected(cardInst != null, PlayerManager.CurrentPrincessCardInst == cardInst);
				cmpRosters.Add(cmp);
			}
			rosterScroll_UIScrollView.AfterPopulate(rosterGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D);

			int numTotal = cardDefs.Count;
			var totalStr = TinyLoc.GetText("generic_collected");
			var finalStr = totalStr.Replace("{VALUE}", numAcquired.ToString() + "/" + numTotal.ToString());
			totalLabel_UILabel.text = finalStr;

			#endregion Roster

			// Exactly four bars are spawned, matching indexes 0 to 3 used by
			// SetCurrentPrincessVisualAndStats.
			for (int i = 0; i < 4; i++)
			{
				var cmpAttrib = CmpAttribProg.Spawn(attributesGrid_Transform);
				cmpAttribs.Add(cmpAttrib);
			}
			attributesGrid_UIGrid.enabled = false;
			attributesGrid_UIGrid.Reposition();

			// Starts the right-hand panels hidden so the first SetState fades them in from 0.
			MidRight_UIWidget.alpha = 0f;
			// Set Roster Visuals based on current character selected
			SetCurrentPrincessVisualAndStats();
			// The call above, made without an override, displays the player's current princess;
			// this call then rebuilds the placeholder skin and color slots.
			SetCurrentSkinsAndColors();
			SetState(PrincessEditState.Stats);

			// **************************************  Abilities ************************************** 

			prevMask = ScreenOverlay.currentMask;
			// The back button of the overlay calls Close.
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_princess"), Close);

			showingAbilities = false;
			// Starts each open with the ability panel closed.
			AbilityContainer_Transform.SetLocalX(0f);
			AbilityBackingPurple1_TinyButton.clickCallback = ToggleShowingAbilities;
			AbilityIcon_TinyButton.clickCallback = ToggleShowingAbilities;

			// ***************************************** 3D Roster Stuffs *****************************************

			ScreenMain.princessBounds = new Bounds(ScreenMain.currentPrincessDisplayUnit.transform.position, ScreenMain.instance.princessBoundsSize);
			// Centers the management camera on the current princess display and plays her attack
			// animation once it arrives.
			ScreenMain.princessBounds = ScreenMain.princessBounds.AddCenterOffset(ScreenMain.instance.princessBoundsOffset);
			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.princessBounds, () => ScreenMain.currentPrincessDisplayUnit.PlayAnimationThenIdle(eSpineAnimationType.Attack));

			levelUpBounds = new Bounds(ScreenMain.princessBounds.center.AddOffset(levelUpBoundsOffset), levelUpBoundsSize);
			for (int i = 0; i < cmpRosters.Count; i++)
			{
				// Every roster slot's upgrade button reopens this screen through Show.
				cmpRosters[i].SetUpgradeButton(() => Show());
			}
		}


		public void ToggleShowingAbilities()
		{
			// Stops a slide still in progress so that two coroutines never move the container at
			// the same time.
			if (abilitySlideoutCR != null)
			{
				GAME.StopCR(ref abilitySlideoutCR);
			}
			inAbilitySlideTransition = true;
			showingAbilities = !showingAbilities;
			// Passes +1 to open or -1 to close, according to the newly flipped flag.
			abilitySlideoutCR = GAME.RunCR(AbilitiesSlideCR(showingAbilities ? 1 : -1));
		}


		public IEnumerator AbilitiesSlideCR(int dir)
		{
			var slidingOut = dir == 1;
			var goalTime = slidingOut ? 1f : 0f;
			var goalX = slidingOut ? finalAbilitySlideoutX : 0f;
			// Moves abilitySlideOutTime toward 1 when opening or 0 when closing, and exits at once
			// if it is already there.
			while (slidingOut ? abilitySlideOutTime < goalTime : abilitySlideOutTime > goalTime)
			{
				{
					abilitySlideOutTime += Time.deltaTime * dir;
					var progress = Mathf.Clamp01(abilitySlideOutTime / 1f);
					var animVal = slideoutCurve != null && slideoutCurve.length > 0 ? slideoutCurve.Evaluate(progress) : progress;
					// When opening, the blend runs from the container's current x toward goalX;
					// when closing, from 0 toward the current x with a falling animVal. Because
					// one end is re-read each frame, the container covers part of the remaining
					// gap on every frame.
					var x1 = slidingOut ? AbilityContainer_Transform.localPosition.x : goalX;
					var x2 = slidingOut ? goalX : AbilityContainer_Transform.localPosition.x;
					var finalFloat = Mathf.LerpUnclamped(x1, x2, animVal);
					AbilityContainer_Transform.SetLocalX(finalFloat);

					// Repeats the loop test so the coroutine skips an extra idle frame after the
					// final step.
					if (slidingOut ? abilitySlideOutTime < goalTime : abilitySlideOutTime > goalTime)
					{
						yield return null;
					}
				}
			}
			// Snaps to the exact goal, removing any overshoot from the last time step.
			AbilityContainer_Transform.SetLocalX(goalX);
			inAbilitySlideTransition = false;
			abilitySlideoutCR = null;
		}


		public void SetCurrentSkinsAndColors()
		{
			// Cleanup existing stuffs
			TinyCmp.CleanupTinyCmpList(cmpSkins);
			TinyCmp.CleanupTinyCmpList(cmpColors);

			// Six skin slots, labelled "0" to "5", and four color slots are fixed counts,
			// independent of the hero's real skins.
			int numSkins = 6;
			SkinsScroll_UIScrollView.BeforePopulate(SkinsScrollCollider_UIWidget, SkinsScrollCollider_BoxCollider2D);
			for (int i = 0; i < numSkins; i++)
			{
				var cmpSkinSlot = CmpPrincessSkinSlot.Spawn(SkinsGrid_Transform);
				cmpSkinSlot.SetContent(string.Empty, i.ToString(), OnClickSkin);
				cmpSkinSlot.SetSelected(false);
				cmpSkins.Add(cmpSkinSlot);
			}
			SkinsScroll_UIScrollView.AfterPopulate(SkinsGrid_UIGrid, SkinsScrollCollider_UIWidget, SkinsScrollCollider_BoxCollider2D);
			// Attached after populating, so centering a slot selects it the same way a click does.
			SkinsGrid_UICenterOnChild.onCenter = OnSkinCentered;

			int numColors = 4;
			ColorScroll_UIScrollView.BeforePopulate(ColorScrollCollider_UIWidget, ColorScrollCollider_BoxCollider2D);
			for (int i = 0; i < numColors; i++)
			{
				var cmpColorSlot = CmpColorSlot.Spawn(ColorGrid_Transform);
				cmpColorSlot.SetContent(OnClickColor);
				cmpColorSlot.SetSelected(false);
				cmpColors.Add(cmpColorSlot);
			}
			ColorScroll_UIScrollView.AfterPopulate(ColorGrid_UIGrid, ColorScrollCollider_UIWidget, ColorScrollCollider_BoxCollider2D);
			ColorGrid_UICenterOnChild.onCenter = OnColorCentered;
		}


		public void OnClickPrincessRoster(CmpPrincessRoster slotClicked)
		{
			// Other slots are deselected only when the clicked card is owned. The roster refresh
			// inside SetCurrentPrincessVisualAndStats then re-marks every slot by card id either
			// way.
			if (slotClicked.cardInst != null)
			{
				cmpRosters.RunFuncOnAll((x) => x.SetSelected(false, PlayerManager.CurrentPrincessCardInst == x.cardInst));
			}
			selectedCardInst = slotClicked.cardInst;
			slotClicked.SetSelected(true, PlayerManager.CurrentPrincessCardInst == slotClicked.cardInst);

			// Passing the clicked card's id makes the refresh show that card instead of the
			// equipped princess.
			SetCurrentPrincessVisualAndStats(slotClicked.princessCardDef.id);
		}


		public void SetCurrentPrincessVisualAndStats(int cardDefIdOverride = -1)
		{
			// Set card and princess defs
			var showingDemo = cardDefIdOverride > -1;
			// An override id of -1 or lower means "show the player's current princess".
			if (showingDemo)
			{
				currentCardDef = TinyDefinition.LookupDefinition<CardDef>(cardDefIdOverride);
				currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(currentCardDef.typeDefId);
			}
			else
			{
				currentCardDef = PlayerManager.CurrentPrincessCardDef;
				currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
			}
			// Without an override this looks up id -1; the result is used only in the override
			// case.
			var demoCardInst = PlayerManager.cards.GetInst(cardDefIdOverride);
			currentCardInst = PlayerManager.CurrentPrincessCardInst;
			// An override for a card the player owns is not a demo: the owned instance is shown
			// with its real level and counts. For an unowned card, currentCardInst stays the
			// current princess's instance while level 1 and zero progress are shown.
			if (showingDemo && demoCardInst != null)
			{
				showingDemo = false;
				currentCardInst = demoCardInst;
			}
			selectedCardInst = currentCardInst;
			showingDemoPrincess = false;

			// Attribs
			finalCountIfUpgraded = 0;
			// Read from currentCardInst even in the demo case, and later handed to the level-up
			// screen.
			currentCardCount = currentCardInst.progress;
			currentLevelMaxed = showingDemo ? false : currentCardInst.MaxLevel(out finalCountIfUpgraded);
			nextIsMaxLevel = showingDemo ? false : currentCardInst.NextLevelIsMax();
			currentLevel = showingDemo ? 1 : currentCardInst.level;
			// The out argument replaces the MaxLevel result. Rarity comes from currentCardInst's
			// card.
			progDef = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(currentLevel, currentCardInst.CardDef.rarity, out currentLevelMaxed);
			currentCount = showingDemo ? 0 : currentCardInst.progress;
			// Skipped when the level is maxed, leaving nextProgDef null and nextIsMaxLevel with
			// its earlier value.
			nextProgDef = currentLevelMaxed ? null : DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(currentLevel + 1, currentCardInst.CardDef.rarity, out nextIsMaxLevel);
			curHP = currentPrincessDef.GetAttribVal(Attrib.Health, currentLevel);
			curPower = currentPrincessDef.GetAttribVal(Attrib.Power, currentLevel);
			curSpeed = currentPrincessDef.GetAttribVal(Attrib.Speed, currentLevel);
			// The defense bar takes its values from the SpeedRandomOffset attribute.
			curDef = currentPrincessDef.GetAttribVal(Attrib.SpeedRandomOffset, currentLevel);
			nextHP = currentPrincessDef.GetAttribVal(Attrib.Health, currentLevel + 1);
			nextPower = currentPrincessDef.GetAttribVal(Attrib.Power, currentLevel + 1);
			nextSpeed = currentPrincessDef.GetAttribVal(Attrib.Speed, currentLevel + 1);
			nextDef = currentPrincessDef.GetAttribVal(Attrib.SpeedRandomOffset, currentLevel + 1);
			float currentHP = PlayerManager.GetPrincessAttribVal(Attrib.Health, currentPrincessDef.id, currentLevel);
			float currentMaxHP = showingDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Health, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Health);
			float currentMaxPower = showingDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Power, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Power);
			float currentMaxSpeed = showingDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.Speed, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.Speed);
			float currentMaxDef = showingDemo ? PlayerManager.GetPrincessMaxAttribVal(Attrib.SpeedRandomOffset, cardDefIdOverride) : PlayerManager.GetCurrentPrincessMaxAttribVal(Attrib.SpeedRandomOffset);
			cmpAttribs[0].SetContent(TinyLoc.GetText("ui_attribute_name_0"), "UnitInfo_Health_Icon", 0, curHP, 0, currentMaxHP);
			cmpAttribs[1].SetContent(TinyLoc.GetText("ui_attribute_name_2"), "UnitInfo_Power_Icon", 0, curPower, 0, currentMaxPower);
			// Speed is the only bar given 1 in this argument position, just as it is the only stat
			// given one decimal point in OnHeroUpgraded.
			cmpAttribs[2].SetContent(TinyLoc.GetText("ui_attribute_name_1"), "UnitInfo_Speed_Icon", 0, curSpeed, 1, currentMaxSpeed);
			cmpAttribs[3].SetContent(TinyLoc.GetText("ui_attribute_name_13"), "UnitInfo_Defense_Icon", 0, curDef, 0, currentMaxDef);
			// Starts all four bars filling over 0.5 seconds on the reallyFastToSlow curve.
			AttribFillJuice();

			// Abilities
			TinyCmp.CleanupTinyCmpList(cmpAbilities);
			// Keeps abilities that exist and are activated from the UI, skipping null lookups,
			// then orders them by uiSortOrder.
			List<AbilityDef> abilityDefs = new List<AbilityDef>();
			for (int i = 0; i < currentPrincessDef.abilityDefIds.Length; i++)
			{
				var id = currentPrincessDef.abilityDefIds[i];
				var abilityDef = TinyDefinition.LookupDefinition<AbilityDef>(id);
				if (abilityDef != null && abilityDef.activatedFromUi)
				{
					abilityDefs.Add(abilityDef);
				}
			}
			abilityDefs = abilityDefs.OrderBy(x => x.uiSortOrder).ToList();
			for (int i = 0; i < abilityDefs.Count; i++)
			{
				var abilityDef = abilityDefs[i];
				var cmp = CmpAbilityPreview.Spawn(abilitiesGrid_Transform);
				// The third ability in sort order is the one passed true.
				cmp.SetContent(abilityDef, OnClickAbility, i == 2);
				cmpAbilities.Add(cmp);
				// Staggers the preview effects by 0.05 seconds each, so the fourth one starts at
				// 0.15 seconds.
				MonoBehaviorUtility.DelayedFunction(() => cmp.ShowEffect(), 0.05f * i);
			}

			// Set the strings for the lore tabs
			loreTitle_UILabel.text = TinyLoc.GetText("princess_title_" + currentPrincessDef.id);
			// The keys are built from the princess id; for example, id 7 reads princess_title_7
			// and princess_description_7.
			loreDesc_UILabel.text = TinyLoc.GetText("princess_description_" + currentPrincessDef.id);

			// Set the roster status
			var allCardDefs = TinyDefinition.GetDefs<CardDef>().Where((c) => c.enabled && c.cardType == eCardType.Hero).ToList();
			// Must filter and sort exactly as Init does, because each card is paired with
			// cmpRosters[i] by position. A card list longer than the spawned slots would index
			// past the end.
			allCardDefs.Sort((a, b) =>
			{
				var aPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(a.typeDefId);
				var bPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(b.typeDefId);
				return aPrincessDef.sortOrder - bPrincessDef.sortOrder;
			});
			int numAcquired = 0;
			for (int i = 0; i < allCardDefs.Count; i++)
			{
				var cmp = cmpRosters[i];
				var cDef = allCardDefs[i];
				var cardInst = PlayerManager.cards.GetInst(cDef.id);
				if (cardInst != null)
				{
					numAcquired++;
				}
				cmp.SetContent(cDef, cardInst, OnClickPrincessRoster);
				cmp.SetUpgradeButton(() => Show());
				// Selection follows the displayed card's id, and the second flag follows the
				// equipped princess's card.
				cmp.SetSelected(currentCardDef.id == cDef.id, PlayerManager.CurrentPrincessCardInst.cardDefId == cDef.id);
			}
			int numTotal = allCardDefs.Count;
			var totalStr = TinyLoc.GetText("generic_collected");
			var finalStr = totalStr.Replace("{VALUE}", numAcquired.ToString() + "/" + numTotal.ToString());
			totalLabel_UILabel.text = finalStr;
			CurPrincessFancyName_UILabel.text = PlayerManager.CurrentPrincessCardDef.Name;

			// Lore is hidden on every refresh.
			loreDescBG_Transform.SetActive(false);

			// Skins
			currentEquippedSkin = PlayerManager.GetEquippedSkinNameForHeroCardDefId(currentCardDef.id);
			// The list is re-sorted and then gets the default placeholder at index 0, so
			// currentSkinCount is always at least 1.
			currentSkinDefs = DefManager.skinDataFile.GetSkinDefsForHeroId(currentCardDef.id);
			currentSkinDefs = currentSkinDefs.OrderBy(x => x.sortOrder).ToList();
			// Add default skin placeholder
			currentSkinDefs.Insert(0, new SkinDef() { id = -1, heroCardId = currentCardDef.id });
			currentSkinCount = currentSkinDefs.Count;
			currentSkinIndex = 0;
			// Starts at the placeholder and moves to the skin whose name matches the equipped one;
			// if no name matches, the index stays 0.
			var equipedSkin = PlayerManager.GetEquippedSkinNameForHeroCardDefId(currentCardDef.id);
			for (int i = 0; i < currentSkinDefs.Count; i++)
			{
				var skin = currentSkinDefs[i];
				if (skin.SkinName == equipedSkin)
				{
					currentSkinIndex = i;
				}
			}
			ScreenMain.SetCurrentPrincessStack(currentSkinCount);
			// Three skins or fewer give 2, exactly four give 3, and larger counts give half the
			// count rounded down: 7 gives 3 and 8 gives 4.
			ScreenMain.cycleGrid.wrapAroundCount = currentSkinCount <= 3 ? 2 : currentSkinCount == 4 ? 3 : currentSkinCount / 2;
			// Called directly so the cycle grid receives the new count and index before the
			// display props are iterated below.
			LateUpdate();
			// Visible props get their skin by index and start at alpha 0, then Show fades them in
			// over 0.3 seconds.
			ScreenMain.princessDisplays.RunFuncOnVisible((prop, index) =>
			{
				var skin = currentSkinDefs.ClampedElement(index);
				prop.PlayAnimation(eSpineAnimationType.Idle, skin);
				if (prop.SpineRenderer_SkeletonAnimation != null && prop.SpineRenderer_SkeletonAnimation.skeleton != null)
				{
					prop.SpineRenderer_SkeletonAnimation.skeleton.A = 0f;
				}
				prop.showing = false;
				prop.Show(true, 0.3f);
			});
			ScreenMain.princessDisplays.RunFuncOnHidden((prop) =>
			{
				prop.gameObject.SetActive(false);
			});
			// Refreshes the name, lock and equip state for the skin now centered.
			SetSkinContent(centeredSkinDef);
		}


        public void TryUpgrade()
        {
            // OnHeroUpgraded runs when the mediator reports the upgrade result.
            PlayerDataMediator.UpgradeCard(currentCardInst, OnHeroUpgraded);
        }


        public void OnHeroUpgraded(UpgradeCardResponse response)
        {
            // Hides this screen before the level-up screen opens; onClose = Show reopens it
            // afterwards.
            Hide();
            var doesnt = false;
            // Local lookups for level and level + 1; a null next progression gives a next card
            // count of 0.
            var progDef = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(currentLevel, currentCardInst.CardDef.rarity, out doesnt);
            var nextProg = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(currentLevel + 1, currentCardInst.CardDef.rarity, out doesnt);
            TinyUI.Show<ScreenLevelUp>(false, true, new LevelUpContent()
            {
                cardInst = currentCardInst,
                cheerAnimSequence = new eSpineAnimationType[] { eSpineAnimationType.Victory, eSpineAnimationType.Attack },
                currentLevel = currentLevel,
                finalLevel = currentLevel + 1,
                xpAmountToSpawn = progDef.xp,
                autoShowDontFocus = false,
                boundsToFocusOn = levelUpBounds,
                currentCardCount = currentCardCount,
                finalCardCount = finalCountIfUpgraded,
                maxCardCount = progDef.amount,
                nextCardCount = nextProg != null ? nextProg.amount : 0,
                maxed = nextIsMaxLevel,
                propToFocusOn = ScreenMain.currentPrincessDisplayUnit,
                statsIncreased = new StatIncreaseContent[]
                {
                    new StatIncreaseContent()
                    {
                        statName = TinyLoc.GetText("ui_attribute_name_0"),
                        statIcon = "UnitInfo_Health_Icon",
                        currentAmount = curHP,
                        finalValue = nextHP,
                        positive = true,
                        decimalPoints = 0
                    },
                    new StatIncreaseContent()
                    {
                        statName = TinyLoc.GetText("ui_attribute_name_2"),
                        statIcon = "UnitInfo_Power_Icon",
                        currentAmount = curPower,
                        finalValue = nextPower,
                        positive = true,
                        decimalPoints = 0
                    },
                    new StatIncreaseContent()
                    {
                        statName = TinyLoc.GetText("ui_attribute_name_1"),
                        statIcon = "UnitInfo_Speed_Icon",
                        currentAmount = curSpeed,
                        finalValue = nextSpeed,
                        positive = true,
                        decimalPoints = 1
                    },
                    new StatIncreaseContent()
                    {
                        statName = TinyLoc.GetText("ui_attribute_name_13"),
                        statIcon = "UnitInfo_Defense_Icon",
                        currentAmount = curDef,
                        finalValue = nextDef,
                        positive = true,
                        decimalPoints = 0
                    },
                },
                onClose = Show
            });
        }

		// **************************************  Buttons ************************************** 
		public void SetState(PrincessEditState state)
		{
			// Stops an unfinished switch first so that two fades never write alpha at the same
			// time.
			if (stateSwitchCR != null)
			{
				GAME.StopCR(ref stateSwitchCR);
			}
			stateSwitchCR = GAME.RunCR(StateSwitchCR(state));
		}


		public IEnumerator StateSwitchCR(PrincessEditState state)
		{
			float fadeTime = 0.2f;

			// Cleared so the button cannot start a second switch in the middle of this one.
			SkinsButton_TinyButton.clickCallback = null;
			// Fades out from the current alpha, not from 1, so an interrupted switch does not
			// flash.
			yield return TinyCR.Fade((alpha) =>
			{
				MidRight_UIWidget.alpha = alpha;
				BottomCenter_UIWidget.alpha = alpha;
			}, MidRight_UIWidget.alpha, 0f, fadeTime);

			// Hides both panel groups, then enables only the one for the requested state.
			stats.RunFuncOnAll((x) => x.SetActive(false));
			customizables.RunFuncOnAll((x) => x.SetActive(false));
			switch (state)
			{
				case PrincessEditState.Stats:
					{
						stats.RunFuncOnAll((x) => x.SetActive(true));
						SkinsButtonText_UILabel.text = TinyLoc.GetText("generic_edit");
					}
					break;
				case PrincessEditState.Skins:
					{
						customizables.RunFuncOnAll((x) => x.SetActive(true));
						SkinsButtonText_UILabel.text = TinyLoc.GetText("generic_stats");
					}
					break;
			}
			yield return TinyCR.Fade((alpha) =>
			{
				MidRight_UIWidget.alpha = alpha;
				BottomCenter_UIWidget.alpha = alpha;
			}, MidRight_UIWidget.alpha, 1f, fadeTime);

			// The callback set here always switches to the opposite state.
			switch (state)
			{
				case PrincessEditState.Stats:
					{
						SkinsButton_TinyButton.clickCallback = () => SetState(PrincessEditState.Skins);
					}
					yield break;
				case PrincessEditState.Skins:
					{
						SkinsButton_TinyButton.clickCallback = () => SetState(PrincessEditState.Stats);
					}
					break;
			}
		}

		public void OnClickAbility(AbilityDef ability, bool isUltimate)
		{
			var smallInfoContent = new SmallInfoContent()
			{
				title = ability.Name,
				body = ability.Desc,
				iconName = ability.uiAbilityIcon,
				rechargeLabel = ability.CoolDownString,
				isUltimate = isUltimate,
			};
			// Opens a small information popup built from the ability's name, description, icon,
			// cooldown text and the ultimate flag.
			TinyUI.Show<PopupSmallInfo>(false, true, smallInfoContent);
		}

		// **************************************  Customization Screen ************************************** 
		public void OnSkinCentered(GameObject obj)
		{
			// Only a centered object that belongs to one of this screen's skin slots triggers a
			// selection.
			var result = cmpSkins.FindElement(x => x.transform == obj.transform);
			if (result != null)
			{
				OnClickSkin(result);
			}
		}


		public void OnClickSkin(CmpPrincessSkinSlot slot)
		{
			// Deselects every slot first, so at most one skin slot is selected.
			cmpSkins.RunFuncOnAll((x) => x.SetSelected(false));
			slot.SetSelected(true);
			SkinSelectedLabel_UILabel.text = slot.selectedString;
		}


		public void OnColorCentered(GameObject obj)
		{
			// Centered objects that are not one of the color slots are ignored.
			var result = cmpColors.FindElement(x => x.transform == obj.transform);
			if (result != null)
			{
				OnClickColor(result);
			}
		}


		public void OnClickColor(CmpColorSlot slot)
		{
			// Keeps a single selected color slot, in the same way as the skin slots.
			cmpColors.RunFuncOnAll((x) => x.SetSelected(false));
			slot.SetSelected(true);
		}


		public override void SetContent(object content = null)
		{
			base.SetContent(content);
		}


		public override void Tick(float dt)
		{
			base.Tick(dt);

			for (int i = 0; i < cmpRosters.Count; i++)
			{
				cmpRosters[i].Tick(dt);
			}

			// Runs every tick, so fighters stay hidden for as long as this screen is ticking.
			ScreenMain.ShowFighters(false);

			// Clearing these every tick means the arrows stay dead whenever the branch below does
			// not re-enable them.
			ArrowLeft_TinyButton.clickCallback = null;
			ArrowRight_TinyButton.clickCallback = null;
			if (inAbilitySlideTransition || showingAbilities)
			{
				var goalAlpha = 0f;
				var alpha = LeftArrowContainer_UIWidget.alpha;
				alpha = NGUIExtensions.SmoothTo(alpha, goalAlpha, ref currentArrowV, ARROW_SMOOTH_IN_TIME);
				LeftArrowContainer_UIWidget.alpha = alpha;
				RightArrowContainer_UIWidget.alpha = alpha;
			}
			else
			{
				var goalAlpha = 1f;
				var alpha = LeftArrowContainer_UIWidget.alpha;
				alpha = NGUIExtensions.SmoothTo(alpha, goalAlpha, ref currentArrowV, ARROW_SMOOTH_IN_TIME);
				LeftArrowContainer_UIWidget.alpha = alpha;
				RightArrowContainer_UIWidget.alpha = alpha;
				// Arrows accept clicks only when nearly fully visible, which blocks browsing skins
				// while the ability panel is open or sliding.
				if (alpha >= 0.99f)
				{
					ArrowLeft_TinyButton.clickCallback = ClickedLeft;
					ArrowRight_TinyButton.clickCallback = ClickedRight;
				}
			}
		}


		void LateUpdate()
		{
			// Keep the cycle grid updated on how many skins there are
			ScreenMain.cycleGrid.divisions = currentSkinCount;
			// Pushes the current count and index to the cycle grid; the grid then works out which
			// props are visible.
			ScreenMain.cycleGrid.selectedIndex = currentSkinIndex;
			ScreenMain.cycleGrid.UpdateDivisions();
			// SetVisibility is invoked for each display prop with its index and target bounds.
			ScreenMain.princessDisplays.UpdateVisibility(ScreenMain.cycleGrid.isVisible, ScreenMain.cycleGrid.finalDivisions, SetVisibility);
		}


		public void SetVisibility(int index, bool isVisible, bool justBecameVisible, Bounds finalBounds, SceneProp prop)
		{
			if (prop != null && prop.gameObject != null)
			{
				var skinDef = currentSkinDefs.ClampedElement(index);
				// A prop that has just become visible is dressed in its skin at alpha 0 before
				// Show reveals it.
				if (justBecameVisible)
				{
					prop.SetContent(currentCardDef);
					prop.PlayAnimation(eSpineAnimationType.Idle, skinDef);
					if (prop.SpineRenderer_SkeletonAnimation != null && prop.SpineRenderer_SkeletonAnimation.skeleton != null)
					{
						prop.SpineRenderer_SkeletonAnimation.skeleton.A = 0f;
					}
					prop.Show(isVisible);
				}

				// Each prop follows its grid slot's center every time this is called.
				prop.transform.position = finalBounds.center;
				if (skinDef != null)
				{
					var equipped = PlayerManager.GetEquippedSkinNameForHeroCardDefId(skinDef.heroCardId);
					// The marker appears on the equipped skin, or on the placeholder when the
					// equipped name is "Standard".
					var beingShown = equipped == skinDef.SkinName || (skinDef.id == -1 && equipped == "Standard");
					prop.SkinSelection_Transform.SetActive(beingShown);
				}

				// A visible prop whose object is inactive is reactivated with its skeleton at full
				// alpha.
				if (isVisible && !prop.gameObject.activeInHierarchy)
				{
					prop.gameObject.SetActive(true);
					if (prop.spineSkeleton != null && prop.spineSkeleton.skeleton != null)
					{
						prop.spineSkeleton.skeleton.A = 1f;
					}
				}
				if (prop.spineSkeleton != null && prop.spineSkeleton.skeleton != null && !isVisible)
				{
					prop.Show(isVisible);
				}
			}
		}
		public void ClickedLeft()
		{
			if (!ScreenMain.cycleGrid.inTransition)
			{
				// Decrements and wraps to the end: with 3 skins, index 0 becomes 2.
				currentSkinIndex--;
				if (currentSkinIndex < 0)
				{
					currentSkinIndex = currentSkinCount - 1;
				}
				ScreenMain.cycleGrid.selectedIndex = currentSkinIndex;
				Game.PlaySound(eSoundFXType.UI_SwipeQuick);

				GAME.RunCR(ScreenMain.cycleGrid.TransitionCR(currentSkinIndex, OnFinishedSkinCentering));
			}
		}
		public void ClickedRight()
		{
			if (!ScreenMain.cycleGrid.inTransition)
			{
				Game.PlaySound(eSoundFXType.UI_SwipeQuick);
				// There is no wrap here; with 3 skins, index 2 becomes 3, which centeredSkinDef
				// reads as 3 % 3 = 0, the placeholder.
				currentSkinIndex++;
				ScreenMain.cycleGrid.selectedIndex = currentSkinIndex;
				GAME.RunCR(ScreenMain.cycleGrid.TransitionCR(currentSkinIndex, OnFinishedSkinCentering));
			}
		}


		private void SetSkinContent(SkinDef def, bool playEffect = false)
		{
			var skinInst = PlayerManager.skins.GetInst(def.id);
			var cardInst = PlayerManager.cards.GetInst(currentCardDef.id);

			// Only real skins (id 0 or above) can be locked, when the player lacks either the card
			// or the skin; the placeholder is never locked.
			var locked = def.id >= 0 && (cardInst == null || skinInst == null);
			var equipped = !locked ? def.SkinName == currentEquippedSkin : false;
			var equippable = !locked && !equipped;
			// The placeholder cannot be equipped while "Standard" is equipped. For example, an
			// owned, unequipped skin with id 3 is equippable and shows the button.
			if (def.id == -1 && PlayerManager.GetEquippedSkinNameForHeroCardDefId(currentCardDef.id) == "Standard")
			{
				equippable = false;
			}
			SkinName_UILabel.text = def.id > -1 ? def.Name : TinyLoc.GetText("ui_common_default");
			SkinName_UILabel.color = ArenaStars.GameDefinition.GetRarityColor(def.rarity);
			CurPrincessFancyName_UILabel.text = currentCardDef.Name;
			CurPrincessLockLeft_Transform.SetActive(locked);
			CurPrincessLockRight_Transform.SetActive(locked);

			// The callback and the button's visibility follow the same flag, so a hidden button
			// has no callback.
			EquipButton_TinyButton.clickCallback = equippable ? TryEquipSkin : (Action)null;
			EquipButton_Transform.SetActive(equippable);

			// The locked sound plays only when the call comes from finished centering, not from a
			// refresh.
			if (playEffect && locked)
			{
				Game.PlaySound(eSoundFXType.UIUnitLocked);
			}
		}


		public void TryEquipSkin()
		{
			// Shows a click shield until the equip callback arrives.
			ScreenOverlay.instance.ShowPurchasingClickShield(true);
			PlayerDataMediator.EquipSkin(currentCardDef.id, centeredSkinDef.id, OnEquipedSkin);
		}


		private void OnEquipedSkin()
		{
			ScreenOverlay.instance.ShowPurchasingClickShield(false);
			// Re-reads the equipped name so that SetSkinContent marks the newly equipped skin and
			// hides its equip button.
			currentEquippedSkin = PlayerManager.GetEquippedSkinNameForHeroCardDefId(centeredSkinDef.heroCardId);
			SetSkinContent(centeredSkinDef);
			var prop = ScreenMain.currentPrincessDisplayUnit;
			prop.PlayAnimationThenIdle(eSpineAnimationType.Attack);
			prop.Highlight(ArenaStars.GameDefinition.onEquipSkinFlash);
			Game.PlaySound(eSoundFXType.UI_MenuTroopSelect);
		}


		private void OnFinishedSkinCentering()
		{
			var prop = ScreenMain.currentPrincessDisplayUnit;
			if (centeredSkinDef != null)
			{
				// Passes true so that landing on a locked skin plays the locked sound.
				SetSkinContent(centeredSkinDef, true);
			}
		}


		public override void Cleanup()
		{
			base.Cleanup();
		}

		public void AttribFillJuice()
		{
			cmpAttribs.RunFuncOnAll(x => x.FillStats(0.5f, TinyUI.curves.reallyFastToSlow));
		}

		public void Hide()
		{
			// Runs HideCR as a coroutine: it drops focus, then fades the main panel to 0.
			GAME.RunCR(HideCR());
		}


		public override void OnGainFocus()
		{
			base.OnGainFocus();
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_princess"), Close);
			ScreenMain.instance.SetFocus(true);
			ScreenMain.ShowPrincessSkins(true);
			// Runs the pending onShown action once and clears it, so a later focus does not repeat
			// it.
			TinyDelegateExtensions.SafeInvoke(onShown);
			onShown = null;
		}


		public void Show()
		{
			GAME.RunCR(ShowCR());
			// Starts the fade-in and also notifies the team screen.
			InnerScreenTeam.instance.EditPrincess();
		}


		public IEnumerator HideCR()
		{
			SetFocus(false);
			yield return FadeOutCR(ScreenPrincessEdit_UIPanel, 0f);
		}


		public IEnumerator ShowCR()
		{
			SetFocus(true);
			// Passing currentCardDef.id takes the override path; for a card the player owns, it
			// shows the owned instance.
			SetCurrentPrincessVisualAndStats(currentCardDef.id);

			// Update camera on the managed princesses
			ScreenMain.princessBounds = new Bounds(ScreenMain.currentPrincessDisplayUnit.transform.position, ScreenMain.instance.princessBoundsSize);
			ScreenMain.princessBounds = ScreenMain.princessBounds.AddCenterOffset(ScreenMain.instance.princessBoundsOffset);
			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.princessBounds, () => ScreenMain.currentPrincessDisplayUnit.PlayAnimationThenIdle(eSpineAnimationType.Attack));

			yield return FadeInCR(ScreenPrincessEdit_UIPanel, 1f, 0f);
		}


		public override IEnumerator TransInCR()
		{
			// Hides navigation buttons and shows every princess scene prop before the panel fades
			// in.
			ScreenMain.ShowNavButtons(false);
			ScreenMain.princessSceneProps.RunFuncOnAll((prop) => prop.Show(true));

			yield return FadeInCR(ScreenPrincessEdit_UIPanel, 1f, 0f);
		}


		public override IEnumerator TransOutCR()
		{
			// Restores the overlay mask saved in Init.
			GAME.ShowOverlayBits(prevMask);
			InnerScreenTeam.instance.CenterOnEntire();
			ScreenMain.princessSceneProps.RunFuncOnAll((prop) => prop.Show(false));
			// While the demo flag is set, the display unit is reset to the player's current
			// princess before fading out.
			if (showingDemoPrincess)
			{
				var cDef = PlayerManager.CurrentPrincessCardDef;
				currentPrincessDef = TinyDefinition.LookupDefinition<PrincessDef>(cDef.typeDefId);
				var cInst = PlayerManager.CurrentPrincessCardInst;
				ScreenMain.currentPrincessDisplayUnit.SetContent(cDef);
				showingDemoPrincess = false;
			}
			yield return FadeOutCR(ScreenPrincessEdit_UIPanel, 0f);
			ScreenMain.ShowPrincessSkins(false);
		}
	}
}
